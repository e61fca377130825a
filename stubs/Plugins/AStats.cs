// Stand-in for the Android analytics plugin (Flurry, Kontagent, MobileAppTracking): nothing is
// sent anywhere; each call is recorded in Calls and printed.
using System.Collections.Generic;

public static class AStats
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static class Flurry
	{
		public static void StartSession() { Record("Flurry.StartSession"); }
		public static void EndSession() { Record("Flurry.EndSession"); }
		public static void LogEvent(string eventName, string value) { Record("Flurry.LogEvent " + eventName + " " + value); }
		/// <summary>Parameters as key, value, key, value...</summary>
		public static void LogEvent(string eventName, string[] parameters) { Record("Flurry.LogEvent " + eventName + " " + string.Join(",", parameters)); }
	}

	public static class Kontagent
	{
		public static void StartSession() { Record("Kontagent.StartSession"); }
		public static void EndSession() { Record("Kontagent.EndSession"); }
	}

	public static class MobileAppTracking
	{
		public static void Init() { Record("MobileAppTracking.Init"); }
		public static void TrackAction(string action) { Record("MobileAppTracking.TrackAction " + action); }
	}
}
