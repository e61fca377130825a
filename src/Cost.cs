/*
 * A price in hard currency (gems) and soft currency (coins); an item priced in one currency
 * leaves the other at 0.
 */
using System;

[Serializable]
public class Cost
{
    public int _hardCurrency;
    public int _softCurrency;

    public int HardCurrency
    {
        get { return _hardCurrency; }
        set { _hardCurrency = value; }
    }

    public int SoftCurrency
    {
        get { return _softCurrency; }
        set { _softCurrency = value; }
    }
}
