// Stand-in for the in-app purchase interface and its product type: the store, which would
// describe the products, is not here, so no product is ever described (the game's list of valid
// products stays empty).
public class ICInAppPurchase
{
	public enum TRANSACTION_STATE
	{
		SUCCESS,
		FAILED,
		CANCELLED
	}

	static readonly ICInAppPurchase instance = new ICInAppPurchase();

	public static ICInAppPurchase GetInstance() { return instance; }

	public void Init(string[] productIdentifiers)
	{
		UnityEngine.Debug.Log("[stand-in] ICInAppPurchase.Init " + (productIdentifiers == null ? 0 : productIdentifiers.Length) + " products");
	}

	/// <summary>In-app purchases are switched on (buying then fails at the store).</summary>
	public bool IsTurnedOn() { return true; }
}

public class CInAppPurchaseProduct
{
	readonly string identifier;
	readonly float price;
	readonly string currencySymbol;

	public CInAppPurchaseProduct(string identifier, float price, string currencySymbol)
	{
		this.identifier = identifier;
		this.price = price;
		this.currencySymbol = currencySymbol;
	}

	public string GetProductIdentifier() { return identifier; }
	public float GetPrice() { return price; }
	public string GetCurrencySymbol() { return currencySymbol; }
}
