/*
 * Damage element of a bullet as an index into EW_CONST.EW_HIT_DAMAGE_SET and EW_HIT_DEFENCE_SET
 * (the damage slot and the matching resistance slot).
 */
public enum EW_HIT_DAMAGE_TYPE_INDEX_TABLE
{
    PHYSICAL = 0,
    ICE,
    FIRE,
    THUNDER,
    POISON,
}
