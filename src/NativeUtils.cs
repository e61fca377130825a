/*
 * Network and memory queries: NetworkStatus always reports NetNone, so IsNetworkAvailable always
 * returns false, ReportMemory does nothing, and the memory query returns -1.
 */
using UnityEngine;

public static class NativeUtils
{
	#region Network Status
	// Currently not supporting NetEthernet
	public enum NetworkType
	{
		NetNone = 0,
		NetWiFi = 1,
		Net3G   = 2
	}
	#endregion
	
	public static bool IsNetworkAvailable()
	{
		int networkStatus = NetworkStatus();
		Debug.Log("NetworkStatus = " + networkStatus);
		// Any status other than NetNone, meaning WiFi or 3G, counts as available.
		return networkStatus != (int)NativeUtils.NetworkType.NetNone;
	}
	
	
	static int NetworkStatus()
	{
		return (int)NetworkType.NetNone;
	}
	
	
	public static void ReportMemory(string eventName)
	{
	}
	
	public static int GetCurrentMemoryBytes() { return MT_GetCurrentMemoryBytes(); }

	static int MT_GetCurrentMemoryBytes() { return -1; }
}
