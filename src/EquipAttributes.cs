/*
 * One attribute of an equipment: the stat it raises (HitParames), by how much (HitValues), and
 * whether the item was made with it (IsNature) or a forge added it.
 */
using System;

[Serializable]
public class EquipAttributes
{
    public EW_HIT_PARAMS _hitParames;
    public float _hitValues;
    public bool _isNature;

    public EW_HIT_PARAMS HitParames
    {
        get { return _hitParames; }
        set { _hitParames = value; }
    }

    public float HitValues
    {
        get { return _hitValues; }
        set { _hitValues = value; }
    }

    public bool IsNature
    {
        get { return _isNature; }
        set { _isNature = value; }
    }
}
