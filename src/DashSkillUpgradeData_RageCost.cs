/*
 * One rage level of the dash skill: the rage cost of each clip.
 */
using System;

[Serializable]
public class DashSkillUpgradeData_RageCost
{
    public float[] _clipRage;
}
