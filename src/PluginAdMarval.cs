/*
 * A static ad plugin surface holding site and partner ID fields; its four methods have empty
 * bodies, so calling them has no effect.
 */
using UnityEngine;

[System.Serializable]
public class PluginAdMarval
{
	public static string _SiteID_iPhone;
	public static string _SiteID_iPad;
	public static string _ParnterID;
	
	public static void Init(string idForIphone, string idForIpad,string partnerID)
	{
	}
	
	public static void Update()
	{
	}
		
	public static void HideAd()
	{
	}
	
	public static void Destroy()
	{
	}
}
