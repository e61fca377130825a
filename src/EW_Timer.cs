/*
 * Timers the combat scene runs.
 */
public enum EW_Timer
{
    WAVE_LIMITED = 0,
}
