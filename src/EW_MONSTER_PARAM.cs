/*
 * Older names of stat slots still used by the mechanism and simple player code: HP, HEAT (rage),
 * DOUBLE_DAMAGE_RATE (the damage scale of the current move) and two cross values that only get
 * cleared, kept in slots nothing else reads.
 */
public enum EW_MONSTER_PARAM
{
    HP = EW_HIT_PARAM.P_HP,
    DOUBLE_DAMAGE_RATE = EW_HIT_PARAM.P_DAMAGE_SCALE,
    HEAT = EW_HIT_PARAM.P_RAGE,
    CROSSATTACK = 19,
    CROSSDEFANCE = 20,
}
