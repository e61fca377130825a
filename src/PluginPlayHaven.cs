/*
 * Stores a PlayHaven token and secret key in static fields; ShowWindow returns at once when the
 * device has no network.
 */
using UnityEngine;

[System.Serializable]
public class PluginPlayHaven
{
	public static string _token;
	public static string _secretKey;
	
	public static void Init(string token, string secretKey)
	{
		_token		= token;
		_secretKey	= secretKey;
	}
	
	public static void ShowWindow(string placement)
	{
		// Exits before any display when there is no network reachability.
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			return;
		}

	}

	public static int GetBadgeNumber()
	{
		return 0;
	}
	
}
