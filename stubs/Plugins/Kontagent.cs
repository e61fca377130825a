// Stand-in for the Kontagent analytics wrapper: nothing is sent anywhere; each event is recorded
// in Calls and printed.
using System.Collections.Generic;

namespace Zenmetor.Kontagent
{
	public static class Kontagent
	{
		public static readonly List<string> Calls = new List<string>();

		public static void LogEvent(string eventName, string level1, string level2, string level3, int playerLevel, int value,
			Dictionary<string, string> parameters = null)
		{
			string extra = string.Empty;
			if (parameters != null)
				foreach (KeyValuePair<string, string> p in parameters) extra += " " + p.Key + "=" + p.Value;
			StandInQueue.Record(Calls, "Kontagent.LogEvent " + eventName + "|" + level1 + "|" + level2 + "|" + level3
				+ "|" + playerLevel + "|" + value + extra);
		}

		public static void RevenueTracking(int value)
		{
			StandInQueue.Record(Calls, "Kontagent.RevenueTracking " + value);
		}
	}
}
