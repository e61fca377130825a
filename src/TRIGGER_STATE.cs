/*
 * Whether a trigger zone reports something entering or leaving it.
 */
public enum TRIGGER_STATE
{
    ENTER = 0,
    EXIT,
}
