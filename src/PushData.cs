/*
 * The device data registered with the push server: the push token, the platform, the device
 * language and time zone, and the player's level, as JSON text.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class PushData
{
    public string GenPushData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["token"] = PushNotifications.GetInstance() == null ? string.Empty : PushNotifications.GetInstance().GetDeviceToken();
        data["platform"] = "android";
        data["lang"] = LanguageTextManager.CurSystemLang;
        data["timezone"] = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        data["level"] = GameManager.Instance == null || GameManager.Instance.PlayerProfile == null ? 0 : GameManager.Instance.PlayerProfile.CurrentLevel;
        return JsonMapper.ToJson(data);
    }
}
