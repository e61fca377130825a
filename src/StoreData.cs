/*
 * One store offer: the items it sells with their counts, its price (or in-app purchase), sale
 * price and window, category and order on the store list, when and from which player level it
 * is visible, what unlocks it, its icon, and the one-time recommendation settings of IAP offers.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable so the offers can be stored inside StoreDataList's _dataTable asset.
/// </summary>
[Serializable]
public class StoreData
{
    [Serializable]
    public class StoreItem
    {
        public string _itemID;
        /// <summary>
        /// An item sells one unit unless the data sets a count.
        /// </summary>
        public int _count = 1;

        public string ItemID
        {
            get { return _itemID; }
        }

        public int Count
        {
            get { return _count; }
        }
    }

    [Serializable]
    public class StoreRequirement
    {
        public string _dragonUnlockBossId = string.Empty;
    }

    public string _id;
    public string _displayName;
    public string _category;
    public int _order;
    public StoreItem[] _items = new StoreItem[0];
    /// <summary>
    /// Both prices start as empty Cost objects, so an offer built in code has a price object to
    /// read before any is set.
    /// </summary>
    public Cost _buyCost = new Cost();
    public Cost _saleOffBuyCost = new Cost();
    public float _saleOff;
    public string _saleStartTime = "0";
    public string _saleEndTime = "0";
    public bool _isIap;
    /// <summary>
    /// The IAP prices likewise start as empty objects.
    /// </summary>
    public IAPCost _iapCost = new IAPCost();
    public IAPCost _saleOffIapCost = new IAPCost();
    public bool _isJustOneTimeRecommendIap;
    public string _justOneTimeRecommendIapDuration = "0";
    public bool _visibleOnStore = true;
    public int _visibleLevel;
    public string _visibleStartTime = "0";
    public string _visibleEndTime = "0";
    public bool _isNew;
    public bool _sugestedItem;
    public bool _notHidenByItemPower;
    /// <summary>
    /// Starts with an empty boss id.
    /// </summary>
    public StoreRequirement _requirement = new StoreRequirement();
    public GameObject _storeIcon;

    public string Id
    {
        get { return _id; }
    }

    public string Category
    {
        get { return _category; }
    }

    public int Order
    {
        get { return _order; }
    }

    public StoreItem[] Items
    {
        get { return _items; }
    }

    public Cost BuyCost
    {
        get { return _buyCost; }
    }

    public IAPCost IapCost
    {
        get { return _iapCost; }
    }

    public IAPCost SaleOffIapCost
    {
        get { return _saleOffIapCost; }
    }

    public bool VisibleOnStore
    {
        get { return _visibleOnStore; }
    }

    public bool SugestedItem
    {
        get { return _sugestedItem; }
    }

    public StoreRequirement Requirement
    {
        get { return _requirement; }
    }

    /// <summary>
    /// When no icon is assigned, loads the prefab at Resources path "StoreIcons/" + _id (id "pack1"
    /// gives "StoreIcons/pack1") and keeps it in _storeIcon, so later reads skip the load. A
    /// missing resource gives null, and the load is tried again on the next read.
    /// </summary>
    public GameObject StoreIcon
    {
        get
        {
            // Unity's == also treats a destroyed icon as null, so it is loaded again.
            if (_storeIcon == null)
            {
                _storeIcon = Resources.Load("StoreIcons/" + _id) as GameObject;
            }
            return _storeIcon;
        }
    }
}
