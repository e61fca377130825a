/*
 * One enemy of the enemy tables: id, name string id, kind (_type, e.g. "normal", "elite",
 * with "_N" for the normal-texture variant), its base stats, and its loot (rate, rolls and loot
 * table kind).
 */
using System;

[Serializable]
public class EnemyData
{
    public string _id;
    public string _name;
    public string _type = string.Empty;
    public float _hp;
    public float _physicalDamage;
    public float _iceDamage;
    public float _fireDamage;
    public float _thunderDamage;
    public float _poisonDamage;
    public float _physicalResist;
    public float _iceResist;
    public float _fireResist;
    public float _thunderResist;
    public float _poisonResist;
    public float _critical;
    public float _criticalDamage;
    public float _speed;
    public float _hitBackRank;
    public float _exp;
    public float _rage;
    public float _monsterLootRate;
    public int _monsterLootTime;
    public int _lootType;
}
