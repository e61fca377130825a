// Stand-in for the push notification plugin: no push service is here. As on Android, where the
// plugin registers the device by itself, this machine has a plain local device token from the
// start; tags, badge number and calls are kept and printed, and nothing is ever delivered.
using System.Collections.Generic;

public class PushNotifications
{
	static readonly PushNotifications instance = new PushNotifications();

	public readonly List<string> Calls = new List<string>();
	public readonly List<string> Tags = new List<string>();
	public int BadgeNumber;

	public static PushNotifications GetInstance() { return instance; }

	public void SetUrbanAirshipCredentials(string key, string secret) { StandInQueue.Record(Calls, "PushNotifications.SetCredentials " + key); }

	public void RegisterForRemoteNotificationTypes(int types) { StandInQueue.Record(Calls, "PushNotifications.RegisterForRemoteNotificationTypes " + types); }

	public string GetDeviceToken() { return "local-device-token"; }

	public void ClearRemoteNotifications() { StandInQueue.Record(Calls, "PushNotifications.ClearRemoteNotifications"); }

	public void SetBadgeNumber(int number)
	{
		BadgeNumber = number;
		StandInQueue.Record(Calls, "PushNotifications.SetBadgeNumber " + number);
	}

	public void CancelAllLocalNotifications() { StandInQueue.Record(Calls, "PushNotifications.CancelAllLocalNotifications"); }
}
