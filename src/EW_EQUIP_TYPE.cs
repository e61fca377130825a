/*
 * The equipment slots of the player, in the order of the saved equipment array: five armour
 * slots, the weapon slots (one-handed pairs, two-handed pair, special) and the slot count.
 */
public enum EW_EQUIP_TYPE
{
    HELM = 0,
    SHOUDER,
    BREAST,
    ARM,
    LEG,
    WEAPON_1_1,
    WEAPON_1_2,
    WEAPON_2_1,
    WEAPON_2_2,
    WEAPON_SP,
    EW_EQUIP_MAX,
    MAX = EW_EQUIP_MAX,
}
