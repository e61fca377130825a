// Stand-in for the Tapjoy SDK (TapjoyInterface, TapjoyEventHandler): no offer wall is here; calls
// are recorded and printed, the server point balance stays at what was earned (none) and no video
// ever plays, so the registered video handler is never called.
using System.Collections.Generic;

public static class TapjoyEventHandler
{
	public delegate void VideoStateHandler(int state);
}

public static class TapjoyInterface
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static void Initialize(string appKey, string secretKey, bool showVideo) { Record("TapjoyInterface.Initialize " + appKey + " " + showVideo); }
	public static uint GetServerTapjoyPoints() { return 0; }
	public static void RegisterVideoCallback(TapjoyEventHandler.VideoStateHandler handler) { Record("TapjoyInterface.RegisterVideoCallback"); }
	public static void Update() { }
	public static void OnResume() { Record("TapjoyInterface.OnResume"); }
	public static void Destroy() { Record("TapjoyInterface.Destroy"); }
	public static void OpenTapjoyInterface() { Record("TapjoyInterface.OpenTapjoyInterface"); }
}
