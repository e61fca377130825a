/*
 * One damage level of the dash skill: the damage scale and the area damage of each clip.
 */
using System;

[Serializable]
public class DashSkillUpgradeData_Damage
{
    public float[] _clipDamage;
    public float[] _aspDamage;
}
