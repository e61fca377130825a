/*
 * Static device-info getters called by the debug screen. Each one returns a fixed string equal to
 * its own method name.
 */
using UnityEngine;
using LitJson;

public class GetUserInfo : MonoBehaviour {

	/// <summary>
	/// The getters below are static, so they can be called without an instance or an attached
	/// component.
	/// </summary>
	public GetUserInfo ()
	{
	}
	
	#region Static methods
	public static string GetMacaddress ()
	{
		return "GetMacaddress";
	}
	
	public static string GetUDID()
	{
		return "GetUDID";
	}

	public static string GetOpenUDID()
	{
		return "GetOpenUDID";
	}
	
	public static string GetSecureUDID ()
	{
		return "GetSecureUDID";
	}
	
	public static string GetCurrentVersionString()
	{
		return "GetCurrentVersionString";
	}
	
	public static string GetCurrentBuildString()
	{
		return "GetCurrentBuildString";
	}
	
	public static string GetIOSVersionString()
	{
		return "GetIOSVersionString";
	}
	
	public static string GetCurrentPlatformName()
	{
		return "GetCurrentPlatformName";
	}
	#endregion
}
