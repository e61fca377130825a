// Stand-in for the GWallet SDK: the wallet service is not here, so the device is not supported
// and nobody is a subscriber; Subscribe is recorded and printed.
using System.Collections.Generic;

public static class GWallet
{
	public static readonly List<string> Calls = new List<string>();

	public static bool IsDeviceSupported() { return false; }

	public static bool IsSubscriber() { return false; }

	public static void Subscribe(string purchaseToken, string userId) { StandInQueue.Record(Calls, "GWallet.Subscribe " + userId); }
}
