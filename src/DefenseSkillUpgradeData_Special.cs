/*
 * One special level of the defence skill: the parry clips for close and far attacks, the
 * bullets they fire and the bullets' damage scale.
 */
using System;

[Serializable]
public class DefenseSkillUpgradeData_Special
{
    public int _clipParryClose;
    public int _clipParryProjectile;
    public int _bt_idx_close;
    public int _bt_idx_far;
    public float _bullet_damage;
}
