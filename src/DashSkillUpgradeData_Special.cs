/*
 * One special level of the dash skill: the order of its clips and the damage over time it
 * leaves (type, time, share of the hit and flat value).
 */
using System;

[Serializable]
public class DashSkillUpgradeData_Special
{
    public int[] _clipSeq;
    public EW_HIT_DOT_TYPE_SET _dotType;
    public float _dot_time;
    public float _dot_percent;
    public float _dot_value;
}
