/*
 * One damage level of the defence skill: the damage scale of the parry attack.
 */
using System;

[Serializable]
public class DefenseSkillUpgradeData_Damage
{
    public float _damageScale;
}
