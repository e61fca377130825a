/*
 * Kind of damage-over-time a hit or bullet leaves; UNVALID means none. A unit has one slot per
 * kind in EW_CONST.EW_HIT_DOT_SET.
 */
public enum EW_HIT_DOT_TYPE_SET
{
    UNVALID = 0,
    FREEZE,
    FIRE,
    POISON,
    BLOOD,
}
