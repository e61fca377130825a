/*
 * Phases of the dragon's flight: take off, hover, land, landed.
 */
public enum EW_FLY_STATE
{
    TAKE_OFF = 0,
    FLY_IDLE,
    LANDING,
    LANDED,
}
