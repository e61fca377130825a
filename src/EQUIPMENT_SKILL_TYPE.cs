/*
 * The special ability of an equipment in the special-equipment table: none, one free revive,
 * extra rage from cure mechanisms, from critical hits or a higher rage cap, and the dance.
 */
public enum EQUIPMENT_SKILL_TYPE
{
    NORMAL = 0,
    AUTO_REVIVE_ONCE,
    EXTRA_RECOVER_MP_BY_CURE_MECHANISM,
    EXTRA_RECOVER_MP_CRITIAL,
    EXTRA_RECOVER_MP_MAX,
    GANGNUM_STYLE_DANCE,
}
