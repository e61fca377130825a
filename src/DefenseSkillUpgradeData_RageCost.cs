/*
 * One rage level of the defence skill: the rage a block costs and the rage a parry gives back.
 */
using System;

[Serializable]
public class DefenseSkillUpgradeData_RageCost
{
    public float _rage;
    public float _rage_recover;
}
