// Stand-in for the Flurry analytics binding: nothing is sent; calls are recorded and printed.
using System.Collections.Generic;

public static class CFlurry
{
	public static readonly List<string> Calls = new List<string>();

	public static void StopSession() { StandInQueue.Record(Calls, "CFlurry.StopSession"); }
}
