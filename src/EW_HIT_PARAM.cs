/*
 * Slots of a unit's stat array (ActionController._hit_params, 39 floats copied from its attribute
 * list): maximum HP at 0, element damage and resistance pairs, critical rate and damage, move
 * speed, poise, experience, the parry damage factor, the damage scale of the current move and the
 * rage maximum at 18.
 */
public enum EW_HIT_PARAM
{
    P_HP = 0,
    P_PHYSICAL_DAMAGE = 1,
    P_ICE_DAMAGE = 2,
    P_FIRE_DAMAGE = 3,
    P_THUNDER_DAMAGE = 4,
    P_POISON_DAMAGE = 5,
    P_PHYSICAL_RESIST = 6,
    P_ICE_RESIST = 7,
    P_FIRE_RESIST = 8,
    P_THUNDER_RESIST = 9,
    P_POISON_RESIST = 10,
    P_CRITICAL = 11,
    P_CRITICAL_DAMAGE = 12,
    P_SPEED = 13,
    P_HIT_BACK_RANK = 14,
    P_EXP = 15,
    P_ATT_DAMAGE = 16,
    P_DAMAGE_SCALE = 17,
    P_RAGE = 18,
}
