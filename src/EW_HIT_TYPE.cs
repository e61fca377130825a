/*
 * How a hit moves its target, ranked from weakest to strongest: a reaction in progress can only be
 * replaced by a hit of at least the same rank (ActionController.CountNewHitType).
 */
public enum EW_HIT_TYPE
{
    NORMAL = 0,
    FORCE_HURT,
    FORCE_BACK,
    FORCE_KNOCK,
    FORCE_DOWN,
    FORCE_DIZZY,
    FORCE_UP,
    PARRYATT,
}
