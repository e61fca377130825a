// Stand-in for the Android ads plugin (Tapjoy, PlayHaven, ChartBoost, custom buttons and Amazon
// banners): no ad network is here; each call is recorded in Calls and printed, nothing is shown.
// Tapjoy points earned on the offer wall are a setting (Tapjoy.Points, host option --tapjoy-points),
// answered to the game a second after it asks, as from the offer server.
using System.Collections.Generic;

public static class AAds
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static void Init() { Record("AAds.Init"); }

	public static class Tapjoy
	{
		static string listener;

		/// <summary>Points earned on the offer wall and not yet cleared; set by the host or a test.</summary>
		public static int Points;

		public static void Init(string gameObjectName, string bannerSize)
		{
			listener = gameObjectName;
			Record("Tapjoy.Init " + gameObjectName + " " + bannerSize);
		}
		public static void SetPadding(int left, int top, int right, int bottom) { Record("Tapjoy.SetPadding " + left + "," + top + "," + right + "," + bottom); }
		/// <summary>Asks for the points earned: when there are any, onTapjoyPointsReceived(points)
		/// follows on the Init object a second later.</summary>
		public static void GetPoints()
		{
			Record("Tapjoy.GetPoints");
			string points = Points.ToString();
			if (Points > 0) StandInQueue.After(1f, delegate { StandInQueue.SendLater(listener, "onTapjoyPointsReceived", points); });
		}

		public static void ClearPoints()
		{
			Points = 0;
			Record("Tapjoy.ClearPoints");
		}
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
