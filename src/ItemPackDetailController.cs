/*
 * Runs the store's detail card for a bundle of items: ShowItemPackDetail stores the StoreData,
 * FillData and SetupStoreCard fill the name, price, icons, counts, sale banner and countdown text,
 * and then the panel slides in. The first item's attribute list is scored and compared with the
 * player's equipped item of the same class. The buy button calls Buy by name, which charges the
 * sale or list cost, adds every item to the inventory, shows a popup and reports analytics. State
 * set while filling (_type, _isSaleOff, the time windows) is read later by Buy, the countdown
 * coroutines and OnEnable.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One card is expected in the scene, and other code reaches it through Instance.
/// </summary>
public class ItemPackDetailController : MonoBehaviour
{
	public SpriteText _itemName;
	public SpriteBase _attIcon;
	public SpriteBase _defIcon;
	public UIButton _buyButton;
	public SpriteText _buyButtonText;
	public SpriteText _attributeCountText;
	public SpriteText _itemBasicValue;
	public SpriteText _maxValue;
	public SpriteText _sellPrice;
	public SpriteText _itemUsageDes;
	public SpriteText _timeLimitTextLimit;
	public SpriteText _timeLimitTextTime;
	
	public SpriteBase _onSaleBg;
	public SpriteText _onSaleNumberText;
	public SpriteText _onSaleText;
	public SpriteText _onSaleOldPriceText;
	
	public SpriteText _limitText;
	
	/// <summary>
	/// Parents for the three item icons; SetupPack instantiates one prefab under each, so the order
	/// is item 0, 1, 2.
	/// </summary>
	public Transform _itemPackIconAnchorOne;
	public Transform _itemPackIconAnchorTwo;
	public Transform _itemPackIconAnchorThree;
	
	public SpriteText _itemPackCountTextOne;
	public SpriteText _itemPackCountTextTwo;
	public SpriteText _itemPackCountTextThree;
	/// <summary>
	/// Icons and the mask made for the card shown last, kept so they can be destroyed before the
	/// next fill adds new ones under the same anchors.
	/// </summary>
	private GameObject _itemPackIconOne;
	private GameObject _itemPackIconOneMask;
	private GameObject _itemPackIconTwo;
	private GameObject _itemPackIconThree;
	
	/// <summary>
	/// Uniform scales applied to the instantiated icons and to the mask, per slot.
	/// </summary>
	public float _itemPackOneScale = 0.7f;
	public float _itemPackTwoScale = 0.6f;
	public float _itemPackThreeScale = 0.6f;
	
	public UIPanel _panel;
	
	public UIButton _btnClose;
	
	/// <summary>
	/// Rich-text color prefixes put in front of price numbers; the current price and the struck old
	/// price can then look different.
	/// </summary>
	public string _priceColorTag;
	public string _oldPriceColorTag;
	public string _onSalePriceColorTag;
	
	
	/// <summary>
	/// _isSaleOff decides whether Buy charges _saleOffBuyCost; _isSaleOffLimit means the sale has a
	/// start and end window and a countdown is running.
	/// </summary>
	private bool _isSaleOff;
	private bool _isSaleOffLimit;
	private System.DateTime _saleStartTime;
	private System.DateTime _saleEndTime;
	
	/// <summary>
	/// Set when the store entry has a visibility window, so its remaining time is counted down.
	/// </summary>
	private bool _isVisibleLimit;
	private System.DateTime _visibleStartTime;
	private System.DateTime _visibleEndTime;
	

	/// <summary>
	/// Null unless the pack's first item is STACK or Armor; _attList is only rebuilt in that case.
	/// </summary>
	private ItemData _itemData;
	private EquipAttList _attList;
	private EW_STORE_ITEM_TYPE _type;
	private StoreData _storeData;
	private bool _showing;
	
	private static ItemPackDetailController _instance = null;
    /// <summary>
    /// Lazily falls back to a scene search if Awake has not run yet; OnDestroy clears it so a
    /// destroyed card is not returned.
    /// </summary>
    public static ItemPackDetailController Instance
    {
        get
        {
            if( _instance == null ) 
			{				
				_instance = (ItemPackDetailController)FindObjectOfType(typeof(ItemPackDetailController));
			}
            return _instance;
        }
    }
	
	#region property
	
	public StoreData StoreData
	{
		get
		{
			return _storeData;	
		}
	}
	
	public bool Showing
	{
		get
		{
			return _showing;	
		}
	}
	
	#endregion
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start ()
	{
		_buyButtonText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
		_limitText.Text = LanguageTextManager.GetString("IDS_LIMIT");
	}
	
	void OnDestroy()
	{
		_instance = null;	
	}
	
	/// <summary>
	/// Stops the named sale countdown when the card is hidden, so a stale loop does not keep
	/// writing the time text.
	/// </summary>
	void OnDisable()
	{
		if( _isVisibleLimit == true )
		{
			StopCoroutine("CountDownVisibleLimit");
		}
		if( _isSaleOffLimit == true )
		{
			StopCoroutine("CountDownSaleOffLimit");
		}
	}
	
	/// <summary>
	/// Unity stops a component's coroutines when its object is deactivated, so countdowns for a
	/// card that is still showing are started again here.
	/// </summary>
	void OnEnable()
	{
		if( _showing == false )
		{
			return;	
		}
		if( _isVisibleLimit == true )
		{
			StartCoroutine("CountDownVisibleLimit");
		}
		if( _isSaleOffLimit == true )
		{
			// Stopping by name first leaves at most one sale countdown running.
			StopCoroutine("CountDownSaleOffLimit");
			StartCoroutine("CountDownSaleOffLimit");
		}	
	}
	
	/// <summary>
	/// Marks the card as showing before filling so OnEnable, triggered as the panel appears,
	/// restarts any countdowns.
	/// </summary>
	public void ShowItemPackDetail(StoreData data) 
	{
		HomeUIController.Instance.isShowingPackDetails = true;
        _showing = true;
        FillData(data);
		_panel.BringIn();
    }

    /// <summary>
    /// Also reached from ClosePopup after a purchase; clearing _showing stops OnEnable from
    /// restarting countdowns later.
    /// </summary>
    public void ClosePackDetail() 
	{
		_showing = false;
		HomeUIController.Instance.isShowingPackDetails = false;
		_panel.Dismiss();
    }


	
	/// <summary>
	/// Only packs are filled; for other types _type and _storeData change but the card keeps its
	/// previous contents.
	/// </summary>
	private void FillData(StoreData data)
	{
		_type = GetStoreItemType(data);
		_storeData = data;
		if(_type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
		{
			// The first item decides whether an attribute list and a strength comparison exist.
			ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
			ItemData.ItemType itemType = ItemData.GetItemType( itemData );
			if(itemType == ItemData.ItemType.STACK || itemType == ItemData.ItemType.Armor)
			{
				_itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
            	_attList = GetAttList(_itemData);
			}
			else
			{
				_itemData = null;
			}
			SetupStoreCard();
		}
	}
	
	#region ui
	/// <summary>
	/// SetupCommon must run before SetupPack, because it clears the count texts that SetupPack then
	/// fills, and SetupSaleInfo must run before SetupTimeLimit, which reads _isSaleOffLimit.
	/// </summary>
	private void SetupStoreCard()
	{
		SetupCommon();
		switch (_type)
		{
			case EW_STORE_ITEM_TYPE.STORE_ITEM_PACK: 
				SetupPack();
				break;
		}
		SetupSaleInfo();
		SetupTimeLimit();
	}
	
	/// <summary>
	/// Shows the first item's score against the equipped item in the same class: higher gets " U"
	/// in green, equal no suffix in a fixed custom color, lower " D" in red. For example, a score
	/// of 120 against an equipped 100 shows "120 U".
	/// </summary>
	private void SetBasicValue()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
		ItemData.ItemType itemType = ItemData.GetItemType( _itemData );
		if(itemType == ItemData.ItemType.STACK || itemType == ItemData.ItemType.Armor)
		{
			// Looks up what the player has equipped for this item's _class and scores it through
			// its inventory entry.
			ItemInfo equiptedItem = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(itemData._class);
            ItemInventory equippedItemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(equiptedItem);
            int equipScore = equippedItemInventory.GetScore();
            int storeScore = GetStoreItemScore(_attList, itemData);
            if (storeScore > equipScore)
            {
                _itemBasicValue.Text = storeScore.ToString() + " U";
				_itemBasicValue.Color = Color.green;
            }
            else if (storeScore == equipScore)
            {
                _itemBasicValue.Text = storeScore.ToString();
				_itemBasicValue.Color = new Color(0.8352941f, 0.77254903f, 0.6f);
            }
            else
            {
                _itemBasicValue.Text = storeScore.ToString() + " D";
				_itemBasicValue.Color = Color.red;
            }
		}
		else
		{
			_itemBasicValue.Text = string.Empty;	
		}		
	}
	
	/// <summary>
	/// Shows the list price, BuyCost, as the sell price.
	/// </summary>
	private void SetupListPrice()
	{
		Cost cost = _storeData.BuyCost;
		// A pack with both costs at zero shows no price.
		if (cost.HardCurrency == 0 && cost.SoftCurrency == 0)
		{
			_sellPrice.Text = string.Empty;
		}
		else
		{
	        // When both currencies are set, only hard currency is shown; "#" marks hard and "@"
	        // soft currency.
	        if (cost.HardCurrency > 0)
	        {
	            _sellPrice.Text = "# " + _priceColorTag + cost.HardCurrency.ToString();	
	        }
	        else if (cost.SoftCurrency > 0)
	        {
	            _sellPrice.Text = "@ " + _priceColorTag + cost.SoftCurrency.ToString();	
	        }
		}
	}

	/// <summary>
	/// Fills text and wiring that do not depend on the item type, and starts the visibility
	/// countdown when a window is set.
	/// </summary>
	private void SetupCommon()
	{
		_itemName.Text = LanguageTextManager.GetString(_storeData._displayName);
		SetupListPrice();
		// EZ GUI calls these methods by name, so renaming Buy or ClosePackDetail silently breaks
		// the buttons.
		_buyButton.scriptWithMethodToInvoke = this;
		_buyButton.methodToInvoke = "Buy";
		
		_btnClose.scriptWithMethodToInvoke = this;
		_btnClose.methodToInvoke = "ClosePackDetail";
		
		SetAttributeCount();
		
		// The string "0" means the entry has no visibility window; otherwise both times are parsed
		// from comma-separated strings.
		if(_storeData._visibleStartTime != "0")
		{
			_isVisibleLimit = true;
			_visibleStartTime = TimeUtils.ConvertFromStringWithSplit( _storeData._visibleStartTime, ",");
			_visibleEndTime = TimeUtils.ConvertFromStringWithSplit( _storeData._visibleEndTime, ",");		
			StopCoroutine("CountDownVisibleLimit");
			StartCoroutine("CountDownVisibleLimit");		
		}
		else
		{
			_isVisibleLimit = false;	
		}
		
		// Cleared so a slot whose item count is 1 shows no "x" label left from the last pack.
		_itemPackCountTextOne.Text = string.Empty;
		_itemPackCountTextTwo.Text = string.Empty;
		_itemPackCountTextThree.Text = string.Empty;
	}
	
	private void SetAttributeCount()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];
		ItemData.ItemType itemType = ItemData.GetItemType( itemData );
		if(itemType == ItemData.ItemType.STACK || itemType == ItemData.ItemType.Armor)
		{		
	        string attCount = LanguageTextManager.GetString("IDS_ATTRIBUTE_COUNT");
			int count = _attList.GetAttCount();
			if( count > 0 )
			{
		        _attributeCountText.Text = string.Empty;
			}
			else
			{
				_attributeCountText.Text = string.Empty;	
			}
		}
		else
		{
			_attributeCountText.Text = string.Empty;
		}
	}
	
	
	#region Pack
	/// <summary>
	/// Reads Items[0], Items[1] and Items[2] without checks, so the pack must have at least three
	/// entries. Each slot whose item has a PicPrefab gets a fresh icon and, if its count is above
	/// 1, an "x" label; a slot with no prefab keeps its earlier icon.
	/// </summary>
	private void SetupPack()
	{	
		_defIcon.Hide(true);
		_attIcon.Hide(true);
		
		_itemBasicValue.Text = string.Empty;
		_itemUsageDes.Text = string.Empty;
		
		GameObject obj = null;
		
		GameObject itemPrefab = null;
		itemPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID].PicPrefab;
		if(itemPrefab != null)
		{	
			ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[0].ItemID];		
			ItemData.ItemType itemType = ItemData.GetItemType( itemData );
			
			// The old mask is destroyed whatever the new item type is, so an Armor pack never
			// shows a mask left from a STACK pack.
			if( _itemPackIconOneMask != null )
			{
				Destroy(_itemPackIconOneMask);
			}
			if( itemType == ItemData.ItemType.STACK )
			{
				_attIcon.Hide(false);	
				SetBasicValue();
				
				_itemUsageDes.Text = StringUtils.GetEquipmentForgeStr(_itemData, _attList);
				
				// The mask sits 0.1 further along z than the icon at -1 and takes the item's mask
				// color.
				GameObject maskObj = Instantiate(_itemData.MaskPrefab) as GameObject;
            	maskObj.transform.parent = _itemPackIconAnchorOne;
				maskObj.transform.localPosition = new Vector3(0,0,-1.1f);
				maskObj.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
				maskObj.GetComponent<PackedSprite>().Color = _itemData._maskColor;
				
				_itemPackIconOneMask = maskObj;
			}
			else if( itemType == ItemData.ItemType.Armor )
			{
				_defIcon.Hide(false);	
				SetBasicValue();	
			}
			if( _itemPackIconOne != null )
			{
				Destroy(_itemPackIconOne);	
			}
			obj = Instantiate(itemPrefab) as GameObject;
			_itemPackIconOne = obj;
			obj.transform.parent = _itemPackIconAnchorOne;
			obj.transform.localPosition = new Vector3(0,0,-1);
			obj.transform.localScale = new Vector3(_itemPackOneScale, _itemPackOneScale, _itemPackOneScale);
			// A count of 3 shows "x3"; a single item shows nothing.
			if( _storeData.Items[0].Count > 1 )
			{
				_itemPackCountTextOne.Text = "x" + _storeData.Items[0].Count.ToString();
			}
		}
		
		itemPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[1].ItemID].PicPrefab;
		if(itemPrefab != null)
		{
			if( _itemPackIconTwo != null )
			{
				Destroy(_itemPackIconTwo);	
			}
			obj = Instantiate(itemPrefab) as GameObject;
			_itemPackIconTwo = obj;
			obj.transform.parent = _itemPackIconAnchorTwo;
			obj.transform.localPosition = new Vector3(0,0,-1);
			obj.transform.localScale = new Vector3(_itemPackTwoScale, _itemPackTwoScale, _itemPackTwoScale);
			if( _storeData.Items[1].Count > 1 )
			{
				_itemPackCountTextTwo.Text = "x" + _storeData.Items[1].Count.ToString();
			}
		}
		
		
		itemPrefab = GameManager.Instance.ItemDatabase[_storeData.Items[2].ItemID].PicPrefab;
		if(itemPrefab != null)
		{
			if( _itemPackIconThree != null )
			{
				Destroy(_itemPackIconThree);	
			}
			obj = Instantiate(itemPrefab) as GameObject;
			_itemPackIconThree = obj;
			obj.transform.parent = _itemPackIconAnchorThree;
			obj.transform.localPosition = new Vector3(0,0,-1);
			obj.transform.localScale = new Vector3(_itemPackThreeScale, _itemPackThreeScale, _itemPackThreeScale);
			if( _storeData.Items[2].Count > 1 )
			{
				_itemPackCountTextThree.Text = "x" + _storeData.Items[2].Count.ToString();
			}
		}
		
		// Uses _itemData, which is null when the first item is neither STACK nor Armor.
		_maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(_itemData);
	}
	#endregion


	
	/// <summary>
	/// Only clears the labels; when a limit is active the countdowns write the time text.
	/// </summary>
	private void SetupTimeLimit()
	{
		if(!_isSaleOffLimit && !_isVisibleLimit)
		{
			_timeLimitTextLimit.Text = string.Empty;
			_timeLimitTextTime.Text = string.Empty;
		}
	}
	#endregion
	
    /// <summary>
    /// Rewrites the remaining visible time once a second until the clock from
    /// TimeUtils.GetPSTDateTime passes _visibleEndTime, then stops, leaving the last value shown.
    /// </summary>
    IEnumerator  CountDownVisibleLimit()
    {

        while (TimeUtils.GetPSTDateTime().CompareTo(_visibleEndTime) <= 0)
        {
			
			System.TimeSpan span = _visibleEndTime.Subtract(TimeUtils.GetPSTDateTime());
			_timeLimitTextTime.Text = TimeUtils.GetTimeString(span);
            yield return new WaitForSeconds(1);
        }
    }
	
	
	/// <summary>
	/// Counts down once a second while the current time stays inside the sale window. The loop
	/// checks the time read in the previous pass, so one more tick can run just after the end, with
	/// a negative span.
	/// </summary>
	IEnumerator CountDownSaleOffLimit()
    {
		System.DateTime dtNow = TimeUtils.GetPSTDateTime();
        while (dtNow.CompareTo(_saleEndTime) <= 0 && dtNow.CompareTo(_saleStartTime) >= 0 )
        {
			dtNow = TimeUtils.GetPSTDateTime();
			System.TimeSpan span = _saleEndTime.Subtract(dtNow);
			_timeLimitTextTime.Text = TimeUtils.GetTimeString(span);
            yield return new WaitForSeconds(1);
        }
		
		// When the window ends, the sale state is worked out again, which hides the sale banner
		// and makes Buy charge the list price.
		SetupSaleInfo();
    }
	
	/// <summary>
	/// Decides whether the sale applies now and sets _isSaleOff for Buy. A discount with no window,
	/// where either time is "0", is always on sale; a windowed discount applies only between its
	/// start and end, inclusive.
	/// </summary>
	private void SetupSaleInfo()
	{
		System.DateTime dtNow = TimeUtils.GetPSTDateTime();
		_isSaleOffLimit = false;
		bool isSaleOff = false;
		// Values below 0.00001 count as no discount, so float noise around zero shows no banner.
		if(_storeData._saleOff >= 0.00001f)
		{
			if(_storeData._saleStartTime != "0" && _storeData._saleEndTime != "0" )
			{
				_saleStartTime = TimeUtils.ConvertFromStringWithSplit( _storeData._saleStartTime, ",");
				_saleEndTime = TimeUtils.ConvertFromStringWithSplit( _storeData._saleEndTime, ",");			
				if( dtNow.CompareTo( _saleStartTime ) >= 0 && dtNow.CompareTo( _saleEndTime ) <= 0)
				{
					isSaleOff = true;
					_isSaleOffLimit = true;
				}
			}
			else
			{
				isSaleOff = true;	
			}
		}
		
		// Restarted by name so that repeated fills, and the call at the end of
		// CountDownSaleOffLimit, never leave two loops writing the time text.
		if( _isSaleOffLimit == true )
		{
			StopCoroutine("CountDownSaleOffLimit");
			StartCoroutine("CountDownSaleOffLimit");
		}
		
		
		if(isSaleOff == true)
		{
			_isSaleOff = true;
			_onSaleBg.Hide(false);
			// The small bias keeps truncation from losing a point: 0.3 stored as 0.29999 becomes
			// (int)(30.009) = 30, shown as "30%".
			_onSaleNumberText.Text = ( (int)((_storeData._saleOff + 0.0001f) * 100) ).ToString() + "%";
			_onSaleText.Text = LanguageTextManager.GetString("IDS_SALE_OFF");
			if(_storeData._saleOffBuyCost.HardCurrency > 0)
			{
				_sellPrice.Text = "# " + _onSalePriceColorTag + _storeData._saleOffBuyCost.HardCurrency.ToString();
			}
			else
			{
				_sellPrice.Text = "@ " + _onSalePriceColorTag + _storeData._saleOffBuyCost.SoftCurrency.ToString();
			}
			
			// The old price shows the list BuyCost, hard currency when set and soft otherwise.
			if(_storeData.BuyCost.HardCurrency > 0)
			{
				_onSaleOldPriceText.Text = "# " + _oldPriceColorTag + _storeData.BuyCost.HardCurrency.ToString();
			}
			else
			{
				_onSaleOldPriceText.Text = "@ " + _oldPriceColorTag + _storeData.BuyCost.SoftCurrency.ToString();					
			}
		}
		else
		{
			_isSaleOff = false;
			
			_onSaleBg.Hide(true);
			_onSaleNumberText.Text = string.Empty;
			_onSaleText.Text = string.Empty;
			_onSaleOldPriceText.Text = string.Empty;
			
			SetupListPrice();
		}
	}
	
    /// <summary>
    /// Builds a new attribute list from the item's minimum stats: the basic value first, then up to
    /// three extra attributes whose id is neither null nor "0". Item types other than Weapon and
    /// Armor return the list with nothing added.
    /// </summary>
    private EquipAttList GetAttList(ItemData data)
    {
        // A new ScriptableObject is made on every call, including each purchase in Buy.
        EquipAttList att = EquipAttList.CreateInstance<EquipAttList>();
        att.name = "CreateAttForPurchaseStoreItem";

        switch (ItemData.GetItemType(data))
        {
            case ItemData.ItemType.Weapon:
                WeaponData weaponData = (WeaponData)data;
                #region Basic Value
                int basicValue = weaponData._basicAttMin;
                att.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, basicValue, true);
                #endregion

                #region Attribute
                //Attribute  1
                if (weaponData._attrId1 != null && weaponData._attrId1 != "0")
                {
                    // CraftManager turns the stored attribute id into a hit parameter; the minimum
                    // value is used as the amount.
                    EW_HIT_PARAMS type1 = CraftManager.ParseAttribute(weaponData._attrId1);
                    att.AddParam(type1, weaponData._attrMin1, true);
                }
                //Attribute  2
                if (weaponData._attrId2 != null && weaponData._attrId2 != "0")
                {
                    EW_HIT_PARAMS type2 = CraftManager.ParseAttribute(weaponData._attrId2);
                    att.AddParam(type2, weaponData._attrMin2, true);
                }
                //Attribute  3
                if (weaponData._attrId3 != null && weaponData._attrId3 != "0")
                {
                    EW_HIT_PARAMS type3 = CraftManager.ParseAttribute(weaponData._attrId3);
                    att.AddParam(type3, weaponData._attrMin3, true);
                }
                #endregion

                break;
            case ItemData.ItemType.Armor:
                ArmorData armorData = (ArmorData)data;
                #region Basic Value
                int basicValue1 = armorData._basicDefMin;
                att.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basicValue1, true);
                #endregion

                #region Attribute
                //Attribute  1
                if (armorData._attrId1 != null && armorData._attrId1 != "0")
                {
                    EW_HIT_PARAMS type1 = CraftManager.ParseAttribute(armorData._attrId1);
                    att.AddParam(type1, armorData._attrMin1, true);
                }
                //Attribute  2
                if (armorData._attrId2 != null && armorData._attrId2 != "0")
                {
                    EW_HIT_PARAMS type2 = CraftManager.ParseAttribute(armorData._attrId2);
                    att.AddParam(type2, armorData._attrMin2, true);
                }
                //Attribute  3
                if (armorData._attrId3 != null && armorData._attrId3 != "0")
                {
                    EW_HIT_PARAMS type3 = CraftManager.ParseAttribute(armorData._attrId3);
                    att.AddParam(type3, armorData._attrMin3, true);
                }
                #endregion
                break;
            default:
                break;
        }

        return att;
    }

    /// <summary>
    /// Adds each attribute's value times a level weight from CraftManager and truncates the sum.
    /// For example, values 10 and 5 with weights 2.5 and 3 give 25 + 15 = 40.
    /// </summary>
    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float score = 0f;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes equipData in attList._equipAttributes)
            {
                score = score + equipData.HitValues * CraftManager.GetArmorAttValue(equipData.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.STACK)
        {
            foreach (EquipAttributes equipData in attList._equipAttributes)
            {
                score = score + equipData.HitValues * CraftManager.GetWeaponAttValue(equipData.HitParames, data._level);
            }
        }
        return (int)score;
    }
	
    /// <summary>
    /// An entry with more than one item is always a pack, checked before the IAP flag; single items
    /// are typed by their ItemData, and unknown types stay STORE_ITEM_NONE.
    /// </summary>
    private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data)
    {
        EW_STORE_ITEM_TYPE type = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        if (data.Items.Length > 1)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
        }
        else if (data._isIap)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
        }
        else
        {
            ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
            switch (ItemData.GetItemType(itemData))
            {
                case ItemData.ItemType.Weapon:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
                    break;
                case ItemData.ItemType.Armor:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                    break;
                case ItemData.ItemType.Element:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
                    break;
                case ItemData.ItemType.Drug:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
                    break;
                default:
                    break;
            }
        }
        return type;
    }
	
	/// <summary>
	/// Packs only: charges the player, adds items, confirms and reports. The inventory count label
	/// is refreshed for every type, including when payment fails.
	/// </summary>
	private void Buy()
	{
		if( _type == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK )
		{
	        Cost cost = new Cost();
			// The sale flag from SetupSaleInfo picks the discounted cost; the banner and the
			// charge therefore follow the same decision.
			if(_isSaleOff == true)
			{
		        cost.HardCurrency = _storeData._saleOffBuyCost.HardCurrency;
		        cost.SoftCurrency = _storeData._saleOffBuyCost.SoftCurrency;				
			}
			else 
			{
		        cost.HardCurrency = _storeData.BuyCost.HardCurrency;
		        cost.SoftCurrency = _storeData.BuyCost.SoftCurrency;				
			}
	        // Items are added only if TryApplyCost succeeds, so a failed charge changes nothing in
	        // the inventory.
	        if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy " + _storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + _storeData._displayName))
	        {
				for( int i = 0; i < _storeData.Items.Length; i++)
				{					
		            ItemData itemData = GameManager.Instance.ItemDatabase[_storeData.Items[i].ItemID];	
					ItemData.ItemType itemType = ItemData.GetItemType(itemData);
					// Equipment gets a fresh ItemInfo and attribute list per entry, with the
					// entry's count passed to AddItem.
					if(itemType == ItemData.ItemType.STACK || itemType == ItemData.ItemType.Armor)
					{
			            //Create item attributes & new ItemInfo
			            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			            EquipAttList itemAttList = GetAttList(itemData);
			            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, itemAttList, _storeData.Items[i].Count);
					}
					else if( itemType == ItemData.ItemType.Drug ||
							itemType == ItemData.ItemType.Element )
					{
						// Consumables are added by count without attributes, and the store's
						// owned-count display is refreshed after each one.
						ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
						GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, _storeData.Items[i].Count);
						StoreUIController.Instance.RefreshOwnCount();
					}
				}
	
	            //Show UI
	            string title = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
	            string btnMessage = LanguageTextManager.GetString("IDS_BUTTON_OK");
	            // The popup's button calls ClosePopup by name, which also closes this card.
	            PopupManager.Instance.ShowGeneralPopup(title, btnMessage, this, "ClosePopup");
	
	            SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
				// The list price decides which analytics call is made; both reports pass the amount
				// actually charged, which may be the sale price.
				if(_storeData.BuyCost.SoftCurrency <= 0)
				{
					PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE,_storeData.Id, PluginManager.HcConsumeType2.pack, cost.HardCurrency);
					PluginManager.Instance.trackCompareBuy(_storeData.Id);
				}
				else
				{
					PluginManager.Instance.trackScConsume("Health_Potion_In_Store",cost.SoftCurrency, _storeData.Id);	
				}
	        }
			else
			{
				// The popup for missing currency is chosen from the list price's hard-currency
				// part, not from the cost that was tried.
				if(_storeData.BuyCost.HardCurrency > 0)
				{
	            	PopupManager.Instance.ShowHcNotEnough();
				}
				else
				{
					PopupManager.Instance.ShowScNotEnough();
				}
			}
		}
		HomeUIController.Instance.RefreshInventoryCountText();
	}
	
    /// <summary>
    /// Closes the purchase popup, then the card if it is still showing.
    /// </summary>
    public void ClosePopup()
    {
		PopupManager.Instance.Close();
		if( ItemPackDetailController.Instance.Showing )
		{
			ItemPackDetailController.Instance.ClosePackDetail();	
		}
    }
}
