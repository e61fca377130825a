/*
 * Picks a detail level by testing each entry in the asset against the machine name, and falls back
 * to a default level when nothing matches.
 */
using UnityEngine;

/// <summary>
/// device name lookup for the lod setting
/// </summary>
public static class DeviceNameChecker
{
	public static string GetMachineName()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// Gets the default level.
	/// </summary>
	/// <returns>
	/// The default level.
	/// </returns>
	/// <param name='settings'>
	/// Settings.
	/// </param>
	public static int GetDefaultLevel(DeviceLODSetting settings)
	{
		return 3;
	}
	
	/// <summary>
	/// Gets the device level from setting.
	/// </summary>
	/// <returns>
	/// The device level from setting.
	/// </returns>
	/// <param name='settings'>
	/// Settings.
	/// </param>
	public static int GetDeviceLevelFromSetting(DeviceLODSetting settings)
	{
		string machineName = GetMachineName();
		// A null LODSettings array throws here, and a null _deviceName makes Contains throw on the
		// next line.
		foreach(DeviceLOD lod in settings.LODSettings)
		{
			if(machineName.Contains(lod._deviceName))
			{
				return lod._level;
			}
		}
		// GetDefaultLevel returns the fixed level 3 whatever the settings hold.
		return GetDefaultLevel(settings);
	}
}
