// Stand-in for the Android ads plugin (Tapjoy, PlayHaven, ChartBoost, custom buttons and Amazon
// banners): no ad network is here; each call is recorded in Calls and printed, nothing is shown.
// Tapjoy points stay at what was earned: none, so no points callback is ever sent.
using System.Collections.Generic;

public static class AAds
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static void Init() { Record("AAds.Init"); }

	public static class Tapjoy
	{
		public static void Init(string gameObjectName, string bannerSize) { Record("Tapjoy.Init " + gameObjectName + " " + bannerSize); }
		public static void SetPadding(int left, int top, int right, int bottom) { Record("Tapjoy.SetPadding " + left + "," + top + "," + right + "," + bottom); }
		/// <summary>Asks for the points earned; none were, so no onTapjoyPointsReceived follows.</summary>
		public static void GetPoints() { Record("Tapjoy.GetPoints"); }
		public static void ClearPoints() { Record("Tapjoy.ClearPoints"); }
		public static void Launch(bool showOffers) { Record("Tapjoy.Launch " + showOffers); }
		public static void ShowFullScreenAd() { Record("Tapjoy.ShowFullScreenAd"); }
		public static void ActionComplete(string actionId) { Record("Tapjoy.ActionComplete " + actionId); }
	}

	public static class PlayHaven
	{
		public static void Init(string gameObjectName) { Record("PlayHaven.Init " + gameObjectName); }
		public static void Show(string placement) { Record("PlayHaven.Show " + placement); }
		public static void ReportResolution(string productId, int quantity, string resolution) { Record("PlayHaven.ReportResolution " + productId + " " + quantity + " " + resolution); }
	}

	public static class ChartBoost
	{
		public static void Init() { Record("ChartBoost.Init"); }
	}

	public static class Custom
	{
		public static void Init(string key, string gameObjectName, string offImage, string onImage) { Record("Custom.Init " + key + " " + gameObjectName + " " + offImage + " " + onImage); }
		public static void Hide(string key) { Record("Custom.Hide " + key); }
		public static void HideAll() { Record("Custom.HideAll"); }
	}

	public static class Amazon
	{
		public static void Init(string bannerSize) { Record("Amazon.Init " + bannerSize); }
		public static void SetPadding(int left, int top, int right, int bottom) { Record("Amazon.SetPadding " + left + "," + top + "," + right + "," + bottom); }
		public static void Show(int x, int y, int gravity) { Record("Amazon.Show " + x + "," + y + "," + gravity); }
		public static void Hide() { Record("Amazon.Hide"); }
	}
}
