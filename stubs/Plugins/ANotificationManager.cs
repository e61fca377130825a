// Stand-in for the Android local notification plugin: no notification is ever shown; the enabled
// switch and what was scheduled are kept (Scheduled) and each call is recorded and printed.
using System.Collections.Generic;

public static class ANotificationManager
{
	public class Notification
	{
		public int secondsFromNow;
		public string message;
		public string extra;
	}

	public static readonly List<string> Calls = new List<string>();
	public static readonly List<Notification> Scheduled = new List<Notification>();
	public static bool Enabled;

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static void Init(string gameObjectName) { Record("ANotificationManager.Init " + gameObjectName); }

	public static void SetEnabled(bool enabled)
	{
		Enabled = enabled;
		Record("ANotificationManager.SetEnabled " + enabled);
	}

	public static void ScheduleNotificationSecFromNow(int seconds, string message, string extra)
	{
		Scheduled.Add(new Notification { secondsFromNow = seconds, message = message, extra = extra });
		Record("ANotificationManager.ScheduleNotificationSecFromNow " + seconds + " " + message);
	}

	public static void ClearScheduledNotifications()
	{
		Scheduled.Clear();
		Record("ANotificationManager.ClearScheduledNotifications");
	}

	public static void ClearActiveNotifications() { Record("ANotificationManager.ClearActiveNotifications"); }
}
