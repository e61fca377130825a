/*
 * What an in-app purchase offer is in the shop of the platform: the product ids, the price text
 * and its currency symbol, the name and description shown, and the gems, coins and bonus it
 * gives.
 */
using System;

[Serializable]
public class IAPCost
{
    public string _iapId = string.Empty;
    public string _iapIdAndroid = string.Empty;
    public string _symbol = string.Empty;
    public string _name = string.Empty;
    public string _description = string.Empty;
    public int _hcCount;
    public int _scCount;
    public int _bonusAdd;

    public string IapId
    {
        get { return _iapId; }
    }

    public string IapIdAndroid
    {
        get { return _iapIdAndroid; }
    }

    public string Symbol
    {
        get { return _symbol; }
        set { _symbol = value; }
    }

    public string Name
    {
        get { return _name; }
    }

    public string Description
    {
        get { return _description; }
    }
}
