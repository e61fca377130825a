// Stand-in for the Android in-app billing plugin: no store is here, so nothing can be bought.
// Answers come through the game's own callbacks on the object given to Init, at the end of the
// next frame, as the store would send them: billing is reported supported, a purchase request is
// refused (onRequestPurchaseResponse "RESULT_ERROR": unpaid), restoring finds no purchases and
// nothing is pending. No call here can make a purchase succeed.
using System.Collections.Generic;

public static class AInAppPurchase
{
	public static readonly List<string> Calls = new List<string>();

	/// <summary>Set by the game from onBillingSupported / onSubscriptionSupported /
	/// onGetUserIdResponse.</summary>
	public static bool BillingSupported;
	public static bool SubscriptionSupported;
	public static string UserID = string.Empty;
	/// <summary>True from a purchase request until the game handles its answer.</summary>
	public static bool RequestedIAP;

	static string listener;

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	public static void Init(string gameObjectName)
	{
		listener = gameObjectName;
		Record("AInAppPurchase.Init " + gameObjectName);
		StandInQueue.SendLater(listener, "onBillingSupported", "true");
		StandInQueue.SendLater(listener, "onSubscriptionSupported", "true");
	}

	public static void RequestPurchase(string productId, string type)
	{
		RequestedIAP = true;
		Record("AInAppPurchase.RequestPurchase " + productId + " " + type + " -> RESULT_ERROR");
		StandInQueue.SendLater(listener, "onRequestPurchaseResponse", "RESULT_ERROR");
	}

	public static void RestoreTransactions()
	{
		Record("AInAppPurchase.RestoreTransactions");
		StandInQueue.SendLater(listener, "onRestoreTransactionsResponse", "RESULT_OK");
	}

	/// <summary>Nothing was bought, so no purchase is pending.</summary>
	public static void RequestPendingPurchases() { Record("AInAppPurchase.RequestPendingPurchases"); }

	public static void ConfirmPurchase(string transactionId) { Record("AInAppPurchase.ConfirmPurchase " + transactionId); }

	public static void Destroy()
	{
		Record("AInAppPurchase.Destroy");
		listener = null;
	}
}
