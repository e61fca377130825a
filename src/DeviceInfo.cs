/*
 * Tells a tablet from a phone by the screen's shape: tablets are squarer (4:3, 16:10) than
 * phones (16:9 and longer). Used to tag purchase events.
 */
using UnityEngine;

public class DeviceInfo
{
	public const float PHONE_MIN_ASPECT = 1.7f;

	public static bool IsTablet()
	{
		float longSide = Mathf.Max(Screen.width, Screen.height);
		float shortSide = Mathf.Min(Screen.width, Screen.height);
		if (shortSide <= 0.0f)
		{
			return false;
		}
		return longSide / shortSide < PHONE_MIN_ASPECT;
	}
}
