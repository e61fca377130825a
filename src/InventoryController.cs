/*
 * Drives the inventory screen. It builds a sorted, filtered copy of the player's items for a paged
 * scroll list, tracks one selected item, and enables Equip, Upgrade and Sell from that item's
 * type, equip state, level requirement and forge count. Start sizes and builds the list and wires
 * the buttons; the list then calls FillData for each card. While building, it stores the first
 * list index of each item category in inventoryFilter so JumpTo can scroll there. Action handlers
 * share a five-frame input block and return early while the Tapjoy view is open; selling rebuilds
 * the list and clears the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class InventoryController : MonoBehaviour {

	public Color _buttonEnableColor;
	public Color _buttonDisableColor;
	public UIPageScrollList _list;
	public UIButton _buttonEquip;
	public UIButton _buttonUpgrade;
	public UIButton _buttonSell;
	public UIButton _buttonBack;
    public UIButton _tapjoyButton;
	public SpriteText _buttonEquipText;
	public SpriteText _buttonUpgradeText;
	public SpriteText _buttonSellText;
    public UIButton _buttonMoreGame;
    public PackedSprite _moreGameBadgeBg;
    public SpriteText _moreGameBadgeText;


	public GameObject _itemCardPrefab;
	public Color[] _rareColors;
	
	/// <summary>
	/// Set for five frames by BlockInput after an accepted action, so a second tap inside that
	/// window is ignored.
	/// </summary>
	private bool _blockInput = false;
	
	/// <summary>
	/// When true, DetectNetworkReachable reports no network whatever the device state is.
	/// </summary>
	public bool maskNetworkReachable = false; 
	private bool networkReachable = true;//start networkReachable 
	
	List<ItemInventory> _inventoryList;
	private ItemInventory _selectItemInventory;
	/// <summary>
	/// Nine slots, indexed by InventoryFilterType's integer value in JumpTo; each holds the first
	/// list index of its category, or -1 when the list has none.
	/// </summary>
	private int[] inventoryFilter = new int[9];
	private bool _directBackToLevelSelect = false;

	#region Ints
	public int[] InventoryFilter
	{
		get
		{
			return inventoryFilter;
		}
	}
	
	public ItemInventory SelectItemInventory
	{
		get
		{
			return _selectItemInventory;
		}
	}
	
	public bool DirectBackToLevelSelect
	{
		get
		{
			return _directBackToLevelSelect;
		}
		set
		{
			_directBackToLevelSelect = value;
		}
	}
	#endregion

	#region Instance
	private static InventoryController _instance = null;
	public static InventoryController Instance
	{
		get
		{
			// Finds the scene's instance lazily and looks it up again once the cached object has
			// been destroyed, since a destroyed Unity object tests as null.
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(InventoryController)) as InventoryController;		
			}
			
			return _instance;
		}
	}
	#endregion
	void DetectNetworkReachable()
    {   
        // Only LAN or carrier data counts as reachable; the mask can then force the result to
        // false.
        networkReachable = (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork 
            || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
       networkReachable &= (!maskNetworkReachable);
    }	
#region Mono Method
	void OnDestroy () 
	{
		// Removes the handlers that SetupList assigned. Delegate removal matches by target and
		// method, so new delegate instances still remove them.
		_list.EventFillData -= new System.Action<IUIListObject, int>(FillData);
		_list.EventFreeData -= new System.Action<IUIListObject, int>(FreeData);
		_selectItemInventory = null;
		_instance = null;
		
		// Also stops a running BlockInput, so _blockInput can be left true on a destroyed object.
		StopAllCoroutines();
	}

	void Start () 
	{
		// The authored viewableArea.y is meant for a 640-pixel-tall screen and is scaled to the
		// real height: 400 on a 1080-high screen becomes 675. The width becomes the full screen
		// width.
		float y = _list.viewableArea.y;
		_list.viewableArea.x = Screen.width;
		_list.viewableArea.y = Screen.height * y / 640f;
        _list.SetupCameraAndSizes();
		InventoryController inventoryController = Instance;
		
		
		SetupList();
		SetupMoreGamesButton();
		inventoryController.RefreshButtons();
		
		_buttonBack.scriptWithMethodToInvoke = this;
		_buttonBack.methodToInvoke = "BackButtonTapped";
		
		_buttonEquipText.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");
		_buttonSellText.Text = LanguageTextManager.GetString("IDS_BUTTON_SELL");
		_buttonUpgradeText.Text = LanguageTextManager.GetString("IDS_BUTTON_UPGRADE");
        // The free-gems button may be unassigned, so it is only wired when present.
        if (null != _tapjoyButton)
        {
            _tapjoyButton.scriptWithMethodToInvoke = this;
            _tapjoyButton.methodToInvoke = "TapJoyTapped";
            _tapjoyButton.Text = LanguageTextManager.GetString("IDS_FREE_GEMS_ANDROID");
        }
    }
	
    public void SetupMoreGamesButton()
    {
        _buttonMoreGame.scriptWithMethodToInvoke = this;
        _buttonMoreGame.methodToInvoke = "OnMoreGamesButtonTapped";
        _buttonMoreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");

        int badgeNumber = PluginManager.Instance.GetBadgeNumber();
        // A count of zero or less hides both the badge sprite and its number.
        if (badgeNumber > 0)
        {
            _moreGameBadgeBg.Hide(false);
            _moreGameBadgeText.Hide(false);
            _moreGameBadgeText.Text = badgeNumber.ToString();
        }
        else
        {
            _moreGameBadgeBg.Hide(true);
            _moreGameBadgeText.Hide(true);
        }
    }

    public void OnMoreGamesButtonTapped()
    {
        PluginManager.Instance.ShowPlayHaven_MoreGame();
    }

	public void BackButtonTapped()
	{
        // Ignored while the Tapjoy view is open, the same guard used by Equip, UpGrade, Sell and
        // JumpTo.
        if (PluginManager.Instance.IsTapJoyOpen())
            return;

		HomeUIController.Instance.isShowingInventory = false;
		GWalletHelper.HideAd();
		AAds.Custom.HideAll();
		if (AJavaTools.Properties.GetBuildType() == "amazon")
		{
			AAds.Amazon.Hide();
		}

		InventoryController.Instance.ResetNewInfo();



        PluginManager.Instance.ShowAd(false);
        
		// DirectBackToLevelSelect is used once and cleared here. When set, the player goes to
		// level select, or home if they came from multiplayer, which also clears that flag;
		// otherwise they always go home. Save runs on every path.
		if(DirectBackToLevelSelect)
		{
			DirectBackToLevelSelect = false;
			
			if(GameManager.Instance.FromMultiPlayer)
			{
				GameManager.Instance.FromMultiPlayer = false;
				
				HomeUIController.Instance.GoToHome();
			}
			else
			{
				HomeUIController.Instance.GoToLevelSelect();
			}
		}		
		else
		{
			HomeUIController.Instance.GoToHome();
		}
		GameManager.Instance.Save();
	}
	
	/// <summary>
	/// The tutorial locks and unlocks list scrolling and the free-gems button together.
	/// </summary>
	public void TutorialUnlockScroll()
	{
		_list.touchScroll = true;
        if (null != _tapjoyButton)
            _tapjoyButton.controlIsEnabled = true;
	}
	
	public void TutorialLockScroll()
	{
		_list.touchScroll = false;
        if (null != _tapjoyButton)
            _tapjoyButton.controlIsEnabled = false;
	}

	/// <summary>
	/// The list calls this for each card it shows. index addresses _inventoryList, so the list's
	/// count must match it (set by Init or ResetListCount).
	/// </summary>
	public void FillData(IUIListObject listObj, int index)
	{
		ItemInventory item = _inventoryList[index];
		
		ItemCardBoxController controller = listObj.gameObject.GetComponent<ItemCardBoxController>();
		if(null != controller)
		{
			controller.FillData(ItemCardBoxController.CardMode.INVENTORY, item, null);
		}		
	}
	
	public void FreeData(IUIListObject listObj, int index)
	{
	}
	
	public void ReFreshList()
	{
		_list.ClearList(true);
		SetupList();
	}
	
	public void SetupList()
	{
        // Scrolling is off during the tutorial UI and on otherwise; every rebuild sets it again.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            _list.touchScroll = false;
        }
        else
        {
            _list.touchScroll = true;
        }
        
		if(null != GameManager.Instance)
		{
			PlayerInventory pi = GameManager.Instance.PlayerProfile.PlayerInventory;

			// The profile's inventory is sorted in place first, so the order of the list and of
			// the filter indices below follows that sort.
			pi.Sort();
			
			if(null != _inventoryList)
			{
				_inventoryList.Clear();
				_inventoryList = null;
			}
			_inventoryList = new List<ItemInventory>();
			List<ItemInventory> list = pi.Inventory;
			
            foreach (ItemInventory item in list)
			{
				// Items whose _class is 9 are left off this screen; RefreshInventoryList applies
				// the same rule, and the two must stay in step.
				if(9 != item.ItemData._class)
				{
					_inventoryList.Add(item);
				}
			}
			
			_list.Init(_inventoryList.Count, _itemCardPrefab);
			// Assigned with = rather than +=, so calling SetupList again replaces the handlers
			// instead of stacking them.
			_list.EventFillData = new System.Action<IUIListObject, int>(FillData); // format: void ExampleMethod(IUIListObject listObj, int index)
			_list.EventFreeData = new System.Action<IUIListObject, int>(FreeData);	
			
			RebuildFilter();
		}
		
		// Runs even when GameManager is missing, so the buttons always match the current
		// selection.
		RefreshButtons();
	}
	
	public void OnItemSelected(ItemCardBoxController controller, ItemInventory item)
	{
		if(TutorialManager.Instance.IsTutorialUI) return;

		OnItemSelectedForce(controller, item);
	}
	
	IEnumerator BlockInput ()
	{
		// The loop yields five times, so the flag clears on the fifth frame after the coroutine
		// starts.
		_blockInput = true;
		
		int i = 0;
		while(i<5)
		{
			i++;
			yield return null;
		}
		
		_blockInput = false;
	}
	
	public void OnItemSelectedForce(ItemCardBoxController controller, ItemInventory item)
	{
		// Tapping the current item again does nothing, and does not start the input block.
		if (item == _selectItemInventory)
			return;

		if(_blockInput) return;
		
		StartCoroutine(BlockInput());
		// With a null controller the block still starts, but the selection does not change.
		if(null != controller)
		{
			// The old card must be found before _selectItemInventory changes, because
			// FindSelectedCard searches by the current selection.
			ItemCardBoxController oldController = FindSelectedCard();
			if(null != oldController)
			{
				oldController.Selected = false;
			}
			
			_selectItemInventory = item;
			
			controller.Selected = true;
			
			SoundManager.Instance.PlaySoundEffect("ui_inventory_click");
			
			RefreshButtons();
		}		
	}
	
	/// <summary>
	/// Searches the list's cards linearly by reference to the selected ItemInventory; returns null
	/// if nothing is selected or no card holds it.
	/// </summary>
	public ItemCardBoxController FindSelectedCard()
	{
		ItemCardBoxController controller = null;
		if(null != _selectItemInventory)
		{
			for(int i=0; i<_list.Count; i++)
			{
				ItemCardBoxController checkController = _list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>();
				if(checkController.ItemInventory == _selectItemInventory)
				{
					return checkController;
				}
			}
		}
		
		return controller;
	}
	
	public void Tutorial_click_store()
	{
		if(_selectItemInventory != null)
		{
			_selectItemInventory = null;
			RefreshButtons();
		}
	}
	
	/// <summary>
	/// With no selection, all three buttons are disabled. Otherwise the item type decides: weapons
	/// and armor may equip and sell, elements may only upgrade, and every other type disables all
	/// three.
	/// </summary>
	public void RefreshButtons()
	{
        if (null == _selectItemInventory)
        {
            _buttonEquip.controlIsEnabled = false;
            _buttonEquipText.Color = _buttonDisableColor;
            _buttonUpgrade.controlIsEnabled = false;
            _buttonUpgradeText.Color = _buttonDisableColor;
            _buttonSell.controlIsEnabled = false;
            _buttonSellText.Color = _buttonDisableColor;
        }
		else
		{
			ItemData data = _selectItemInventory.ItemData;
			ItemData.ItemType type = ItemData.GetItemType(data);
			switch(type)
			{
			case ItemData.ItemType.Weapon:
			case ItemData.ItemType.Armor:
					
				// active god equip
				bool isGodEquip = false;
				if(data._nameId == "DH_warrior0")
				{
					isGodEquip = true;
				}
				
				// judge if can equip
				int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
				
				bool isLevelDisable = false;
				if(ItemData.ItemType.Weapon == type)
				{
					WeaponData weaponData = (WeaponData)data;
					if(currentLevel < weaponData._enableLevel)
					{
						isLevelDisable = true;
					}
				}
				else
				{
					ArmorData armorData = (ArmorData)data;
					if(currentLevel < armorData._enableLevel)
					{
						isLevelDisable = true;
					}
				}
				
				ItemInfo info = _selectItemInventory.ItemInfo;
				// An equipped item can be neither equipped again nor sold.
				if(info.IsEquiped)
				{
					_buttonEquip.controlIsEnabled = false;
					_buttonEquipText.Color = _buttonDisableColor;
					_buttonSell.controlIsEnabled = false;
					_buttonSellText.Color = _buttonDisableColor;
				}
				else
				{	
					if(isLevelDisable)
					{
						_buttonEquip.controlIsEnabled = false;				
						_buttonEquipText.Color = _buttonDisableColor;
					}
					else
					{
						_buttonEquip.controlIsEnabled = true;					
						_buttonEquipText.Color = _buttonEnableColor;
					}
					
					if(isGodEquip)
					{
						_buttonSell.controlIsEnabled = true;							
						_buttonSellText.Color = _buttonEnableColor;
					}
					else
					{
						_buttonSell.controlIsEnabled = true;							
						_buttonSellText.Color = _buttonEnableColor;
					}
				}
				
				
				int level = data._level;
				EquipAttList list = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info).EquipAttList;
				int z = 0;
				foreach(EquipAttributes att in list._equipAttributes)
				{
					if(!att.IsNature)
					{
						z++;
					}
				}
				// Non-nature attributes count as forges done, and the limit is _level + 2. For
				// example, at _level 1, two such attributes still allow an upgrade and three do
				// not. UpGrade applies the same limit through GetForgedTime.
				bool canLevelup = z < level + 2;
				
				if(canLevelup)
				{
					if(ItemData.ItemType.Weapon == type)
					{
						WeaponData weaponData = (WeaponData)data;
						if(weaponData._enableLevel <= currentLevel)
						{
							_buttonUpgrade.controlIsEnabled = true;
							_buttonUpgradeText.Color = _buttonEnableColor;
						}
						else
						{
							_buttonUpgrade.controlIsEnabled = false;
							_buttonUpgradeText.Color = _buttonDisableColor;
						}
					}
					else
					{
						ArmorData armorData = (ArmorData)data;
						// For armor, isGodEquip also blocks upgrading.
						if(armorData._enableLevel <= currentLevel && !isGodEquip)
						{
							_buttonUpgrade.controlIsEnabled = true;
							_buttonUpgradeText.Color = _buttonEnableColor;
						}
						else
						{
							_buttonUpgrade.controlIsEnabled = false;
							_buttonUpgradeText.Color = _buttonDisableColor;
						}
					}
				}
				else
				{
					_buttonUpgrade.controlIsEnabled = false;
					_buttonUpgradeText.Color = _buttonDisableColor;
				}
				
				// During the tutorial UI, the earlier results are overridden: equip and sell are
				// always off, and only an equipped item may upgrade.
				if(TutorialManager.Instance.IsTutorialUI)
				{
					if(!info.IsEquiped)
					{
						_buttonEquip.controlIsEnabled = false;
						_buttonEquipText.Color = _buttonDisableColor;
						
						_buttonUpgrade.controlIsEnabled = false;
						_buttonUpgradeText.Color = _buttonDisableColor;
						
						_buttonSell.controlIsEnabled = false;
						_buttonSellText.Color = _buttonDisableColor;
					}
					else
					{
						_buttonEquip.controlIsEnabled = false;
						_buttonEquipText.Color = _buttonDisableColor;
						
						_buttonUpgrade.controlIsEnabled = true;
						_buttonUpgradeText.Color = _buttonEnableColor;
						
						_buttonSell.controlIsEnabled = false;
						_buttonSellText.Color = _buttonDisableColor;					
					}				
				}
					
				break;
					
			case ItemData.ItemType.Element:					
				ElementConstructionData elementData = CraftManager.GetElementConstructionData(data._nameId);
				int elementCount = 0;
				if(elementData != null)
				{
					// The upgrade needs the sum of the recipe's two counts; for example, 3 + 2 =
					// 5, so holding 5 enables it. With no recipe, elementCount stays 0, but the
					// null check below keeps upgrade disabled.
					elementCount = elementData._elementCount1 + elementData._elementCount2;
				}
				int held = _selectItemInventory.Amount;
				
				_buttonEquip.controlIsEnabled = false;
				_buttonEquipText.Color = _buttonDisableColor;
								
				if(elementData != null && held >= elementCount && data._nameId != "element_dragon")
				{
					_buttonUpgrade.controlIsEnabled = true;
					_buttonUpgradeText.Color = _buttonEnableColor;
				}
				else
				{
					_buttonUpgrade.controlIsEnabled = false;
					_buttonUpgradeText.Color = _buttonDisableColor;
				}
				
				_buttonSell.controlIsEnabled = false;							
				_buttonSellText.Color = _buttonDisableColor;
				break;
				
			default:	
				_buttonEquip.controlIsEnabled = false;				
				_buttonEquipText.Color = _buttonDisableColor;
				
				_buttonUpgrade.controlIsEnabled = false;				
				_buttonUpgradeText.Color = _buttonDisableColor;
				
				_buttonSell.controlIsEnabled = false;							
				_buttonSellText.Color = _buttonDisableColor;	
				break;
			}		
		}
	}
	
	public void OnItemRemoved()
	{
		_selectItemInventory = null;
		RefreshButtons();
	}
	
	
	void Update () 
	{
	}
#endregion
	#region Button Method
	public void Equip()
	{
        // Guards run in this order: Tapjoy open, input block, then no selection.
        if (PluginManager.Instance.IsTapJoyOpen())
            return;

		if(_blockInput) return;
		
		if(null == _selectItemInventory)
		{
			return;
		}

        StartCoroutine(BlockInput());

		if(null != _selectItemInventory)
		{
			ItemData data = _selectItemInventory.ItemData;			
			ItemInfo info = _selectItemInventory.ItemInfo;
			
			if(null != data)
			{	
                ItemData.ItemType type = ItemData.GetItemType(data);
				// Only weapons and armor are equipped, but the sound and the refreshes below run
				// for any selected item with data.
				if(ItemData.ItemType.Weapon == type)
				{
					GameManager.Instance.PlayerProfile.EquipItem(data, info);
				}
                else if (ItemData.ItemType.Armor == type)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(data, info);
                }
								
				SoundManager.Instance.PlaySoundEffect("ui_equip");
			}
			
		}
		// After equipping, the equip markers on all cards, the buttons, the player preview and the
		// store's basic value are refreshed.
		RefreshEquipInfo();
		RefreshButtons();
		
		PlayerSimple.Instance.UpdateEquips();
		StoreUIController.Instance.RefreshBasicValue();
	}
	
	public void UpGrade()
	{
        if (PluginManager.Instance.IsTapJoyOpen())
            return;

		if(_blockInput) return;
		
		if(null == _selectItemInventory) 
		{
			return;
		}
		
		// Only weapons, armor and elements reach the upgrade screen; weapons and armor also stop
		// once forged _level + 2 times, matching RefreshButtons.
		ItemData.ItemType itemType = ItemData.GetItemType(_selectItemInventory.ItemData);
		if(ItemData.ItemType.Weapon != itemType && ItemData.ItemType.Armor != itemType 
			&& ItemData.ItemType.Element != itemType)
		{
			return;
		}
		
		if(ItemData.ItemType.Weapon == itemType || ItemData.ItemType.Armor == itemType)
		{
			int level = _selectItemInventory.GetForgedTime();
			if(level >= (_selectItemInventory.ItemData._level + 2))
			{
				return;
			}
		}
		
		StartCoroutine(BlockInput());
		
		// The tutorial moves from its upgrade-click step to its upgrade-screen step.
		if(TutorialManager.Instance.IsTutorialUI)
		{
			TutorialManager.Instance.ExitTutorialUI("click_upgrade_60");
			TutorialManager.Instance.EnterTutorialUI("show_upgrade_70");		
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		// The panel is set up before the screen changes, while _selectItemInventory is still set.
		EquipmentUpgradeController.Instance.SetupPanel();
		HomeUIController.Instance.GoToEquipmentUpgrade();
	}
	
	public void Sell()
	{
        if (PluginManager.Instance.IsTapJoyOpen())
            return;

		if(_blockInput) return;
		
		if(null == _selectItemInventory) 
		{
			return;
		}	
		
		// Only unequipped weapons or armor can be sold.
		ItemData.ItemType type = ItemData.GetItemType(_selectItemInventory.ItemData);
		if(ItemData.ItemType.Weapon != type && ItemData.ItemType.Armor != type)
		{
			return;
		}
				
		if(_selectItemInventory.ItemInfo.IsEquiped)
		{
			return;
		}
		
		StartCoroutine(BlockInput());
		
		ItemData data = _selectItemInventory.ItemData;
		ItemInfo info = _selectItemInventory.ItemInfo;
		
		// get sell item currency
		int itemScore = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info).GetScore();
		
		// The payout is the item score times _sellPrice, truncated; for example, a score of 240
		// and a _sellPrice of 0.25 give 60 soft currency.
		int sellSC = (int)(itemScore * data._sellPrice);
		GameManager.Instance.PlayerProfile.AddSoftCurrency(sellSC);

        PluginManager.Instance.trackGainSc("Equipment_Sold", sellSC);
        
		// The item leaves the profile first; then the local list is rebuilt and the widget's count
		// reset, so FillData never indexes past the shorter list. The selection is cleared last.
		GameManager.Instance.PlayerProfile.RemoveItemInventory(info);
		
		RefreshInventoryList();
		RebuildFilter();
		_list.ResetListCount(_inventoryList.Count);
		
		OnItemRemoved();
		
		SoundManager.Instance.PlaySoundEffect("ui_inventory_sell");
		PopupManager.Instance.ShowHcScPopup(0, sellSC, _buttonSell.transform.position);
		
		HomeUIController.Instance.RefreshInventoryCountText();
	}
	
	/// <summary>
	/// Filters the same way as SetupList but leaves the list widget, its handlers and
	/// inventoryFilter untouched, so jump targets keep their earlier indices until SetupList runs
	/// again.
	/// </summary>
	public void RefreshInventoryList()
	{
		if(null != _inventoryList)
		{
			_inventoryList.Clear();
			_inventoryList = null;
		}
		
		PlayerInventory pi = GameManager.Instance.PlayerProfile.PlayerInventory;
        pi.Sort();
		_inventoryList = new List<ItemInventory>();
		List<ItemInventory> list = pi.Inventory;

        foreach (ItemInventory item in list)
		{
			if(9 != item.ItemData._class)
			{
			    _inventoryList.Add(item);
			}
		}
	}
	
	public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }
	
	public void EnterTutorialUpgrade()
	{
		// During the tutorial, the first card is selected through OnItemSelectedForce, which skips
		// the tutorial check in OnItemSelected.
		if(TutorialManager.Instance.IsTutorialUI)
		{
			TutorialManager.Instance.EnterTutorialUI("click_upgrade_60");
			
			GameObject itemCardObj = _list.GetItem(0).gameObject;
			if(null != itemCardObj)
			{
				ItemCardBoxController controller = itemCardObj.GetComponent<ItemCardBoxController>();				
				OnItemSelectedForce(controller, controller.ItemInventory);			
			}
		}
	}
#endregion	
#region Refresh Method
	public void RefreshEquipInfo()
	{
		// Every list item must carry an ItemCardBoxController; the same holds for
		// RefreshCountInfo.
		for(int i=0; i<_list.Count; i++)
		{
			_list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>().RefreshEquipInfo();
		}
	}
	
	public void RefreshCountInfo()
	{
		for(int i=0; i<_list.Count; i++)
		{
			_list.GetItem(i).gameObject.GetComponent<ItemCardBoxController>().RefreshCountInfo();
		}
	}
	
	/// <summary>
	/// Clears the new mark on every item in the profile, including items hidden from this list.
	/// </summary>
	public void ResetNewInfo()
	{
		PlayerInventory pi = GameManager.Instance.PlayerProfile.PlayerInventory;
		
		List<ItemInventory> list = pi.Inventory;
        foreach (ItemInventory item in list)
		{
			item.IsNew = false;
		}
		
	}
#endregion
#region Jump Method
	
	public void JumpTo(InventoryFilterType filter)
	{
        if (PluginManager.Instance.IsTapJoyOpen())
            return;

		// Scrolls only if a first index was recorded for that category; the filter panel hides in
		// either case.
		if(inventoryFilter[(int)filter] != -1)
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
			_list.ScrollToItemIndex(inventoryFilter[(int)filter], 1f);
		}
		InventoryFilterController.Instance.HideFilter();
	}
	
	public void JumpToSingleWeapon()
	{			
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_SINGLE_WEAPON);
	}
	
	public void JumpToDoubleWeapon()
	{		
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_DOUBLE_WEAPON);
	}

	public void JumpToHead()
	{		
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_HELM);
	}
	
	public void JumpToBreast()
	{		
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_BREAST);
	}
	
	public void JumpToShoulder()
	{	
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_SHOULDER);
	}
	
	public void JumpToArm()
	{	
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_ARM);
	}
	
	public void JumpToLeg()
	{	
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_LEG);
	}
	
	public void JumpToElement()
	{	
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_ELEMENT);
	}
	
	public void JumpToDrug()
	{	
		JumpTo(InventoryFilterType.EW_INVENTORY_FILTER_DRUG);
	}
#endregion	
	/// <summary>
	/// Records in inventoryFilter the first list index of each category, cleared first so each
	/// build of the list has its own. Slot i takes the category code codes[i]: for example, _type 2
	/// and _class 3 give 23, which goes to slot 5; 37 becomes 30 and goes to slot 8; 52 becomes 40
	/// and goes to slot 7. Codes not listed, such as 10 or 17, record nothing.
	/// </summary>
	private void RebuildFilter()
	{
		ResetFilter();
		int[] codes = { 15, 16, 20, 21, 22, 23, 24, 40, 30 };
		for(int index = 0; index < _inventoryList.Count; index++)
		{
			int slot = Array.IndexOf(codes, GetItemTypeInventory(_inventoryList[index].ItemData));
			if(slot != -1 && inventoryFilter[slot] == -1)
			{
				inventoryFilter[slot] = index;
			}
		}
	}

	public void ResetFilter()
	{
		int length = inventoryFilter.Length;
		for(int i=0;i<length; i++)
		{
			inventoryFilter[i] = -1;
		}
	}

	/// <summary>
	/// Gives the category code RebuildFilter maps to an inventoryFilter slot; for example, _type 1
	/// and _class 6 return 16.
	/// </summary>
	public int GetItemTypeInventory(ItemData data)
	{
		int type = data._type*10+data._class;
		
		if(type >= 30 && type < 40)
		{
			type = 30;		
		}
		else if(type >= 40)
		{
			type = 40;	
		}
		return type;
	}
	public void TapJoyTapped()
    {
        // Reachability is checked again on each tap. Offline, a popup appears whose OK button
        // calls ClosePopup by name; online, Tapjoy is launched.
        DetectNetworkReachable();
        string title = LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET");
        ButtonConfig button = new ButtonConfig();
        button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        button._method = "ClosePopup";
        button.script = this;

        if (!networkReachable)
        {
            PopupManager.Instance.ShowPopup(string.Empty, title,
                string.Empty, string.Empty,
                null, null, button,
                null, null);
            // no network
        }
        else
        {
            AAds.Tapjoy.Launch(true);
            // network ok
        }
    }

}
