/*
 * Extra event a state change hands to the animation viewer, delivered with the clip's FireBullet
 * event (a bullet index as parameter).
 */
public enum EW_ANI_EVENT_TYPE
{
    NONE = 0,
    FIRE_BULLET,
}
