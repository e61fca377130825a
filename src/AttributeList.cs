/*
 * The stat array of a spawned enemy (one float a EW_HIT_PARAM slot, as ActionController copies
 * it), filled from its EnemyData by setData; Data keeps that row for loot and experience.
 */
using UnityEngine;

/// <summary>
/// Holds stats as one float array indexed by EW_HIT_PARAM, with the EnemyData row kept beside it.
/// </summary>
public class AttributeList : ScriptableObject
{
    /// <summary>
    /// setData writes each slot by its EW_HIT_PARAM value, so every such value it uses must stay
    /// below this count, or the write throws IndexOutOfRangeException.
    /// </summary>
    public const int ATTRIBUTE_COUNT = 39;

    public float[] _attribute = new float[ATTRIBUTE_COUNT];
    private EnemyData _data;

    public EnemyData Data
    {
        get { return _data; }
    }

    /// <summary>
    /// Sets _data before reading data, so with a null row _data becomes null and the first field
    /// read throws.
    /// </summary>
    public void setData(EnemyData data)
    {
        _data = data;
        // Each call starts a fresh zeroed array, so a slot this method does not write reads 0
        // rather than a value left from an earlier row.
        _attribute = new float[ATTRIBUTE_COUNT];
        _attribute[(int)EW_HIT_PARAM.P_HP] = data._hp;
        _attribute[(int)EW_HIT_PARAM.P_PHYSICAL_DAMAGE] = data._physicalDamage;
        _attribute[(int)EW_HIT_PARAM.P_ICE_DAMAGE] = data._iceDamage;
        _attribute[(int)EW_HIT_PARAM.P_FIRE_DAMAGE] = data._fireDamage;
        _attribute[(int)EW_HIT_PARAM.P_THUNDER_DAMAGE] = data._thunderDamage;
        _attribute[(int)EW_HIT_PARAM.P_POISON_DAMAGE] = data._poisonDamage;
        _attribute[(int)EW_HIT_PARAM.P_PHYSICAL_RESIST] = data._physicalResist;
        _attribute[(int)EW_HIT_PARAM.P_ICE_RESIST] = data._iceResist;
        _attribute[(int)EW_HIT_PARAM.P_FIRE_RESIST] = data._fireResist;
        _attribute[(int)EW_HIT_PARAM.P_THUNDER_RESIST] = data._thunderResist;
        _attribute[(int)EW_HIT_PARAM.P_POISON_RESIST] = data._poisonResist;
        _attribute[(int)EW_HIT_PARAM.P_CRITICAL] = data._critical;
        _attribute[(int)EW_HIT_PARAM.P_CRITICAL_DAMAGE] = data._criticalDamage;
        _attribute[(int)EW_HIT_PARAM.P_SPEED] = data._speed;
        _attribute[(int)EW_HIT_PARAM.P_HIT_BACK_RANK] = data._hitBackRank;
        _attribute[(int)EW_HIT_PARAM.P_EXP] = data._exp;
        _attribute[(int)EW_HIT_PARAM.P_RAGE] = data._rage;
    }
}
