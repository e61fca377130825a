/*
 * Registers the device for Urban Airship remote pushes, tags it with the system language and
 * schedules a daily local reminder. PluginManager calls AddLocalPushNotication when the app
 * pauses. Init stores the keys and clears old local notifications.
 */
using UnityEngine;

[System.Serializable]
public class PluginPushNotifications
{
	public static string _PushKey;
	public static string _SecretKey;
	
	public static void Init(string pushKey, string secretKey)
	{
		_PushKey	= pushKey;
		_SecretKey	= secretKey;

		// Credentials must be set before registering, which is why they come first; the remote
		// notifications and the badge are then reset to zero.
		PushNotifications.GetInstance().SetUrbanAirshipCredentials(_PushKey, _SecretKey);
		PushNotifications.GetInstance().RegisterForRemoteNotificationTypes(7);
		PushNotifications.GetInstance().ClearRemoteNotifications();
		PushNotifications.GetInstance().SetBadgeNumber(0);

		// push notification association
		string language = LanguageTextManager.CurSystemLang;
		// The tag is the current system language, so pushes can be targeted by language.
		PushNotifications.GetInstance().Tags.Add(language);
		Debug.Log("Push Notification: Add tag " + language);
		
		ClearLocalPushNotification();
	}
	
	// Local Push Notication
	public static void AddLocalPushNotication() 
	{
		// Targets the next 20:00 hour, keeping the current minutes. At 15:30 it adds 5 hours,
		// giving 20:30 and a delay of 18000 s. At 22:10 it adds 22 hours, giving 20:10 the next
		// day. At exactly 20:xx it adds 24 hours.
		System.DateTime now = System.DateTime.Now;
		int time = now.Hour;
		if(time < 20)
		{
			now = now.AddHours(20-time);
		}else
		{
			now = now.AddHours(44-time);
		}
		
		// DateTime.Now is read a second time, and the cast drops the fractional seconds, so the
		// delay is a fraction of a second short.
		ANotificationManager.ScheduleNotificationSecFromNow((int)(now - System.DateTime.Now).TotalSeconds,LanguageTextManager.GetString("IDS_WARRIOR_CALL_YOU"),string.Empty);	
	}
		
	public static void ClearLocalPushNotification()
	{
		PushNotifications.GetInstance().CancelAllLocalNotifications();// clear Local
	}
	
	public static void ClearBadge()
	{
	}
}
