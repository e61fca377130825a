/*
 * Resistance element; the value is the stat slot holding that resistance.
 */
public enum EW_HIT_DEFENCE_TYPE
{
    PHYSICAL = EW_HIT_PARAM.P_PHYSICAL_RESIST,
    ICE = EW_HIT_PARAM.P_ICE_RESIST,
    FIRE = EW_HIT_PARAM.P_FIRE_RESIST,
    THUNDER = EW_HIT_PARAM.P_THUNDER_RESIST,
    POISON = EW_HIT_PARAM.P_POISON_RESIST,
}
