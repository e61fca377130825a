/*
 * What the purchase server reports of the player's past in-app purchases: the last and the
 * most expensive product with their prices; _isValid once a report was read.
 */
public class IAPPurchasedData
{
    public bool _isValid;
    public string _lastIapID;
    public float _lastIapPrice;
    public string _mostExpensiveIapID;
    public float _mostExpensiveIapPrice;
}
