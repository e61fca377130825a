/*
 * Asset holding the purchase popup's recommendations and the offer recommended by default.
 */
using UnityEngine;

public class IapPopupDataBase : ScriptableObject
{
    public string _defaultRecommendIapId;
    public IapPopupData[] _dataTable = new IapPopupData[0];
}
