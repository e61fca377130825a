/*
 * Where an equipment model is attached on a character: the weapon hands, the head and the
 * shoulders.
 */
public enum EW_WEAPON_TYPE
{
    WEAPON_MAIN = 0,
    WEAPON_PRIMARY,
    WEAPON_SECONDARY,
    HEAD,
    SHOULDER_LEFT,
    SHOULDER_RIGHT,
}
