/*
 * App-level settings and the version check. _isStageBuild marks a build that talks to the stage
 * servers and logs more. BundlesEnabled says whether content comes from downloaded bundles at
 * UpdateUrl; this build ships its content, so it is off and the version check, asked for by the
 * lobby buttons, finishes at once with success and no update needed. CountdownTimer is the stall
 * timer of the downloads, and UpdateErrorType their outcome.
 */
using System;
using UnityEngine;

public class AppManager : MonoBehaviour
{
	public enum UpdateErrorType
	{
		// NoError is the default: the gift download reads a field it never set as success.
		NoError,
		None,
		NetworkError,
		TimeOutError,
		ConnectionError,
		ConnectionTimeout,
	}

	/// <summary>
	/// Counts down from its duration in real time; Reset starts it again.
	/// </summary>
	public class CountdownTimer
	{
		private float _duration;
		private float _startTime;

		public CountdownTimer(float duration)
		{
			_duration = duration;
			Reset();
		}

		public void Reset()
		{
			_startTime = Time.realtimeSinceStartup;
		}

		public bool Finished()
		{
			return Time.realtimeSinceStartup - _startTime >= _duration;
		}
	}

	public class AppBuildInfo
	{
		public string AppVersion;
	}

	public static bool _isStageBuild = false;

	private static AppManager _instance = null;

	public bool _bundlesEnabled = false;
	public string _updateUrl = string.Empty;

	private AppBuildInfo _buildInfo = null;
	private bool _downloadVersionInfoFinish = false;
	private bool _versionDownloadSuccess = false;
	private bool _restartNeeded = false;

	public static AppManager Instance
	{
		get { return _instance; }
	}

	public bool BundlesEnabled
	{
		get { return _bundlesEnabled; }
	}

	public string UpdateUrl
	{
		get { return _updateUrl; }
	}

	/// <summary>
	/// Null until a version has been read from a version file.
	/// </summary>
	public AppBuildInfo BuildInfo
	{
		get { return _buildInfo; }
	}

	public bool DownloadVersionInfoFinish
	{
		get { return _downloadVersionInfoFinish; }
	}

	public bool RestartNeeded
	{
		get { return _restartNeeded; }
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public bool IsVersionDownloadSuccess()
	{
		return _versionDownloadSuccess;
	}

	/// <summary>
	/// There is no version server: the check ends at once, successful, with nothing newer.
	/// </summary>
	public void ForceDownloadVersionInfo()
	{
		_downloadVersionInfoFinish = true;
		_versionDownloadSuccess = true;
		_restartNeeded = false;
	}

	/// <summary>
	/// Quits so that the next start runs the new version.
	/// </summary>
	public void Restart()
	{
		Application.Quit();
	}
}
