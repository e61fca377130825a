/*
 * Bit positions of the element mask a move deals (DamageSetEnabled._damageSet, a unit's
 * _damageSet), in the element order of EW_CONST.EW_HIT_DAMAGE_SET starting at bit 1: the default
 * mask 2 of a move without settings is physical, and a mask of all ones lets every element
 * through.
 */
public enum HIT_DAMAGE_SET
{
    PHYSICAL = 1,
    ICE,
    FIRE,
    THUNDER,
    POISON,
}
