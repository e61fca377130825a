/*
 * Debug switches for testing. _disableHitInfo silences the damage printout that combat writes
 * to the log for each damage-over-time tick; it starts on, so the log stays readable.
 */
public class CheatManager
{
	public static bool _disableHitInfo = true;
}
