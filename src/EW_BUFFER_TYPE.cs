/*
 * Kinds of timed buff a unit can carry.
 */
public enum EW_BUFFER_TYPE
{
    ATTACK = 0,
    DEFENSE,
}
