/*
 * Which offer the purchase popup recommends to a player whose most expensive purchase was
 * _mostConsumeIapId.
 */
using System;

[Serializable]
public class IapPopupData
{
    public string _mostConsumeIapId;
    public string _recommendIapId;
}
