/*
 * Damage element of a weapon or hit. The value is the stat slot holding that element's damage, so
 * a weapon's base value is read as Hit_Params[(int)type].
 */
public enum EW_HIT_DAMAGE_TYPE
{
    PHYSICAL = EW_HIT_PARAM.P_PHYSICAL_DAMAGE,
    ICE = EW_HIT_PARAM.P_ICE_DAMAGE,
    FIRE = EW_HIT_PARAM.P_FIRE_DAMAGE,
    THUNDER = EW_HIT_PARAM.P_THUNDER_DAMAGE,
    POISON = EW_HIT_PARAM.P_POISON_DAMAGE,
}
