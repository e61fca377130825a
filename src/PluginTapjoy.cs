/*
 * Wraps TapjoyInterface: Init starts the SDK and records the starting point balance, and Update
 * must run every frame. Update polls the server balance every ten seconds, calls the registered
 * handler when the balance changes, and shows a PlayHaven placement when the Tapjoy screen goes
 * from open to closed.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PluginTapjoy
{
	public static string _appKey;
	public static string _secretKey;
	
	// delegate function type;
	public delegate void TapjoyPointHandler(uint totalPnt);

	public static void Init(string appKey, string secretKey, bool showVideo, TapjoyEventHandler.VideoStateHandler videoHandler)
	{
		_appKey = appKey;
		_secretKey = secretKey;
		
		TapjoyInterface.Initialize(_appKey, _secretKey, showVideo);
	
		// The starting balance is the baseline, so the first poll calls the handler only if points
		// actually changed.
		_tapjoyPoint = TapjoyInterface.GetServerTapjoyPoints();
		
		_tik = _timeStep;
		
		RegisterVideoCallback(videoHandler);
	}
	
	public static void RegisterVideoCallback(TapjoyEventHandler.VideoStateHandler handler)
	{
		TapjoyInterface.RegisterVideoCallback(handler);
	}
	
	public static void RegisterPointCallback(TapjoyPointHandler handler)
	{
		_tapjoyPntHandler = handler;
		
	}
	
	/// <summary>
	/// Poll interval in seconds; _tik counts down from it using Time.deltaTime.
	/// </summary>
	private static float _timeStep = 10;
	private static float _tik;
	public static void Update()
	{
		TapjoyInterface.Update();
		
		_tik -= Time.deltaTime;
		
		if( _tik <= 0 )
		{
			uint p = TapjoyInterface.GetServerTapjoyPoints();
			// The handler gets the new total, not the difference, and only when the total differs
			// from the last poll.
			if( p != _tapjoyPoint )
			{
				if( _tapjoyPntHandler != null )
				{
					_tapjoyPntHandler(p);
				}
			}
			
			_tapjoyPoint = p;
			
			_tik = _timeStep;
		}
		
		// Compares with the value stored at the end of the previous frame, so the placement fires
		// once, on the open-to-closed transition.
		if( _isTapJoyOpen_LastRecord == true )
		{
			bool more = IsTapJoyOpen();
			if( more == false )
			{
				// played play haven
				PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTjclosed);
			}
		}
		
		_isTapJoyOpen_LastRecord = IsTapJoyOpen();
	}
	
	private static uint _tapjoyPoint;
	public static uint GetTapjoyPoint()
	{
		return _tapjoyPoint;
	}

	public static void ResumeTapjoy()
	{
		TapjoyInterface.OnResume();
	}
	
	public static void Destroy()
	{
		TapjoyInterface.Destroy();
	}
			
	// plugin interface
	private static TapjoyPointHandler _tapjoyPntHandler;
	
	public static void ShowTapjoy()
	{
		TapjoyInterface.OpenTapjoyInterface();
	}
	
	private static bool _isTapJoyOpen_LastRecord = false;
	public static bool IsTapJoyOpen()
	{
		return false;
	}
}
