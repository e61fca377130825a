// Stand-in for the GWallet helper: the wallet server is not here, so the wallet is kept on this
// machine. Its hard and soft currency balances are real and kept in PlayerPrefs (they outlive a
// restart, as a wallet account does); a change is answered with onGWalletBalanceChanged on the
// object the helper was added to. There are no recommendations (they come from the server);
// the ad, notification and display calls are recorded and printed, and nothing is displayed.
using System.Collections.Generic;
using UnityEngine;

public class GWalletHelper : MonoBehaviour
{
	const string HARD_KEY = "GWalletHelper.HardCurrency";
	const string SOFT_KEY = "GWalletHelper.SoftCurrency";

	public class IapRecommendation
	{
		public string m_itemName, m_storeSkuCode, m_displayUrl, m_currencyType, m_currencyValue;
	}

	public class SubscriptionRecommendation
	{
		public string m_planName, m_storeSkuCode;
	}

	public class Recommendation
	{
		public bool isSubscription;
		public IapRecommendation iap;
		public SubscriptionRecommendation sub;
	}

	public static readonly List<string> Calls = new List<string>();
	public static Recommendation[] combined_recommendations = new Recommendation[0];

	static GWalletHelper instance;

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	void Awake()
	{
		instance = this;
	}

	/// <summary>The hard currency balance of the wallet on this machine.</summary>
	public static int LocalHardCurrency
	{
		get { return PlayerPrefs.GetInt(HARD_KEY, 0); }
		set { SetBalance(HARD_KEY, value); }
	}

	static int LocalSoftCurrency
	{
		get { return PlayerPrefs.GetInt(SOFT_KEY, 0); }
	}

	static void SetBalance(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		if (instance != null) StandInQueue.Later(delegate
		{
			if (instance != null) instance.gameObject.SendMessage("onGWalletBalanceChanged", SendMessageOptions.DontRequireReceiver);
		});
	}

	/// <summary>Credits hard currency.</summary>
	public static void AddCurrency(int amount, string activityType, string transactionTag)
	{
		Record("GWalletHelper.AddCurrency " + amount + " " + activityType + " " + transactionTag);
		SetBalance(HARD_KEY, LocalHardCurrency + amount);
	}

	/// <summary>Debits hard currency; a debit larger than the balance is refused.</summary>
	public static void SubtractCurrency(int amount, string activityType, string transactionTag)
	{
		Record("GWalletHelper.SubtractCurrency " + amount + " " + activityType + " " + transactionTag);
		if (amount <= LocalHardCurrency) SetBalance(HARD_KEY, LocalHardCurrency - amount);
		else Debug.LogWarning("GWalletHelper: balance " + LocalHardCurrency + " too low to debit " + amount);
	}

	public static void AddSoftCurrency(int amount, string activityType, string transactionTag)
	{
		Record("GWalletHelper.AddSoftCurrency " + amount + " " + activityType + " " + transactionTag);
		SetBalance(SOFT_KEY, LocalSoftCurrency + amount);
	}

	public static void SubtractSoftCurrency(int amount, string activityType, string transactionTag)
	{
		Record("GWalletHelper.SubtractSoftCurrency " + amount + " " + activityType + " " + transactionTag);
		if (amount <= LocalSoftCurrency) SetBalance(SOFT_KEY, LocalSoftCurrency - amount);
		else Debug.LogWarning("GWalletHelper: soft balance " + LocalSoftCurrency + " too low to debit " + amount);
	}

	public static bool IsIAPRecommendationAvailable() { return false; }

	/// <summary>Nothing of the wallet is ever on screen.</summary>
	public static bool IsGWalletDisplayActive() { return false; }

	public static void SetupPrestitial(string prestitial, string benefits, string bronze, string silver, string gold, string platinum) { Record("GWalletHelper.SetupPrestitial"); }
	public static void SetupGGN(string buttonOff, string badge, string button) { Record("GWalletHelper.SetupGGN"); }
	public static void SetupGGNButton(int width, int height, int gravity) { Record("GWalletHelper.SetupGGNButton " + width + "," + height + "," + gravity); }
	public static void SetupGGNBadge(int width, int height, int gravity) { Record("GWalletHelper.SetupGGNBadge " + width + "," + height + "," + gravity); }
	public static void ShowAd(string placement, int x, int y, int gravity) { Record("GWalletHelper.ShowAd " + placement + " " + x + "," + y + "," + gravity); }
	public static void HideAd() { Record("GWalletHelper.HideAd"); }
	public static void ShowNotification(string placement) { Record("GWalletHelper.ShowNotification " + placement); }
	public static void LaunchGGNBenefits() { Record("GWalletHelper.LaunchGGNBenefits"); }
	public static void GoVIP() { Record("GWalletHelper.GoVIP"); }
	public static void Log(string message) { Debug.Log("[GWH] " + message); }
}
