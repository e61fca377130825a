/*
 * Serializable data for the LOD settings asset: a list of device-name entries, each mapped to a
 * detail level, plus per-platform default levels for when no entry matches.
 */
using UnityEngine;

/// <summary>
/// lod setting class.  used for the lod setting .asset
/// </summary>
[System.Serializable]
public class DeviceLOD
{
	/// <summary>
	/// The device name, the resource will apply the lod if the result of DeviceNameChecker.GetMachineName() 
	/// contains the device name.   
	/// 
	/// </summary>
	public string _deviceName;
	/// <summary>
	/// The level of the lod.  -1 -> apply the lod system,  0,1,2,3...  the lowest res 
	/// </summary>
	public int _level;
}
public class DeviceLODSetting : ScriptableObject
{
	/// <summary>
	/// DeviceNameChecker.GetDeviceLevelFromSetting checks these entries in array order and uses the
	/// first one whose name is contained in the machine name, so more specific names must come
	/// first.
	/// </summary>
	public DeviceLOD[] LODSettings;
	/// <summary>
	/// The standalone default level. applied if device detection is failed
	/// </summary>
	public int _standaloneDefaultLevel;
	/// <summary>
	/// The iphone default level. applied if device detection is failed
	/// </summary>
	public int _iphoneDefaultLevel;
	/// <summary>
	/// The android default level. applied if device detection is failed
	/// </summary>
	public int _androidDefaultLevel;
}
