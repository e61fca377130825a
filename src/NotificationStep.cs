/*
 * Steps of the notification banner: idle and ready for the next notification, showing one, or
 * waiting out the gap before the next.
 */
public enum NotificationStep
{
	E_IDLE_NS,
	E_SHOW_NS,
	E_WAIT_NS,
}
