/*
 * Shows a two-column comparison of a selected weapon or armour piece against the item the player
 * has equipped in the same class, then lets the player equip it or buy and equip it. The inventory
 * overload of ShowDetail reads stats, score and sell price from the player's owned copy. The store
 * overload takes an attribute list and score from the caller and its price from StoreData. Both
 * overloads record mode, item and store data in fields, set up the action button, fill both
 * columns and bring the panel in. Equip and BuyAndEquip rely on those fields, so ShowDetail must
 * run first. Hide clears the fields and restores ads.
 */
using UnityEngine;

public class ItemDetailController : MonoBehaviour {
	public UIPanelBase _panel;
	public SpriteText _currentName;
	public SpriteText _currentForgeDesc;
	public SpriteText _currentLevel;
	public SpriteText _currentSellPrice;
	public SpriteText _currentBaseValue;
	public SpriteText _currentScore;
	public SpriteText _currentMaxValue;
	public SpriteText[] _currentAttributeText;
	public PackedSprite _currentAttackIcon;
	public PackedSprite _currentDefenceIcon;
	public SpriteText _currentAttributeTitle;
	public Transform _currentIconAnchor;

	public PackedSprite _currentGangnamIcon;
	public SpriteText _currentGangnamText;

	public UIButton _actionButton;

	public SpriteText _equippedName;
	public SpriteText _equippedForgeDesc;
	public SpriteText _equippedLevel;
	public SpriteText _equippedSellPrice;
	public SpriteText _equippedBaseValue;
	public SpriteText _equippedScore;
	public SpriteText _equippedMaxValue;
	public SpriteText[] _equippedAttributeText;
	public PackedSprite _equippedAttackIcon;
	public PackedSprite _equippedDefenceIcon;
	public SpriteText _equippedAttributeTitle;
	public SpriteText _equippedTagText;
	public Transform _equippedIconAnchor;

	public PackedSprite _equippedGangnamIcon;
	public SpriteText _equippedGangnamText;
	public SpriteText _infoText;
	public SpriteText _titleText;

	private StoreData _storeData;
	private ItemData _itemData;
	private ItemInfo _itemInfo;
	/// <summary>
	/// MODE_INVENTORY comes from the inventory overload. The store overload receives MODE_STORE or
	/// MODE_RECOMMEND_WEAPON. The mode later decides which ads Hide restores, whether Equip looks
	/// up the owned copy, and whether the level-select recommendation is refreshed.
	/// </summary>
	public enum ItemDetailMode {
		MODE_INVENTORY,
		MODE_STORE,
		MODE_RECOMMEND_WEAPON
	}
	private ItemDetailMode _mode = ItemDetailMode.MODE_INVENTORY;
	/// <summary>
	/// Set only by the store overload. When true, _saleOffBuyCost replaces BuyCost for both the
	/// shown price and the amount charged.
	/// </summary>
	private bool _isSaleOff = false;

	public Color _valueAdvanceColor;
	public Color _valueLowColor;
	public Color _natureAttColor;
	public Color _forgeAttColor;
	/// <summary>
	/// Set from the selected item and reused for the equipped column, which is looked up by the
	/// same item class. It picks the attack or defence icon, the weapon or armour attribute names,
	/// and the armour-specific description text.
	/// </summary>
	private bool _isWeapon = false;

	private static ItemDetailController _instance = null;

	public static ItemDetailController Instance {
		get {
			if (null == _instance || !_instance) {
				_instance = FindObjectOfType(typeof(ItemDetailController)) as ItemDetailController;
			}
			
			return _instance;
		}
	}

	private void Start() {
		_infoText.Text = LanguageTextManager.GetString("IDS_TAP_TO_EXIT");
		_titleText.Text = LanguageTextManager.GetString("IDS_COMPARE");
		_equippedTagText.Text = LanguageTextManager.GetString("IDS_EQUIPPED");
		_equippedGangnamText.Text = LanguageTextManager.GetString("IDS_JIANGNAN_STYLE_WEAPON_CONPARE");
		_currentGangnamText.Text = LanguageTextManager.GetString("IDS_JIANGNAN_STYLE_WEAPON_CONPARE");
	}
	
	void OnDestroy() {
		_instance = null;
	}

	// inventory panel
	public void ShowDetail(ItemData data, ItemInfo info, ItemDetailMode mode) {
		// Marks the comparison as open and hides banner ads before the panel appears; Hide
		// reverses both.
		HomeUIController.Instance.isShowingCompre = true;
		if (GWallet.IsDeviceSupported()) {
			if (GWallet.IsSubscriber()) {
				AAds.Custom.Hide("vipViewBenefits");
			} else {
				AAds.Custom.Hide("vipFreeZenmetorCredits");
			}
		}
		GWalletHelper.HideAd();
		
		if (AJavaTools.Properties.GetBuildType() == "amazon") {
			AAds.Amazon.Hide();
		}
		
		_mode = mode;
		_itemData = data;
		_itemInfo = info;
		_isSaleOff = false;
		bool isEquiped = info.IsEquiped;
		if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon) {
			_isWeapon = true;
		}
		else {
			_isWeapon = false;
		}
		
		_actionButton.scriptWithMethodToInvoke = this;
		_actionButton.methodToInvoke = "Equip";
		_actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");

		// The button is enabled only when the player's level reaches the item's _enableLevel, so a
		// level 9 player sees a level 10 item with a disabled button. Any non-weapon must be an
		// ArmorData here, or the cast throws.
		int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
		int enableLevel = 0;
		if (_isWeapon) {
			enableLevel = ((WeaponData)data)._enableLevel;
		}
		else {
			enableLevel = ((ArmorData)data)._enableLevel;
		}		
		if (currentLevel < enableLevel) {
			_actionButton.controlIsEnabled = false;
		}
		else {
			_actionButton.controlIsEnabled = true;
		}
		
		// An already-equipped item gets no action button at all, overriding the level check above.
		if (isEquiped) {
			_actionButton.Hide(true);
			_actionButton.controlIsEnabled = false;
		}
		else {
			_actionButton.Hide(false);
		}
		
		SetItemInfo(data, info);
		SoundManager.Instance.PlaySoundEffect("ui_button_info");
		_panel.BringIn();
	}

	// store panel
	public void ShowDetail(StoreData storeData, ItemData data, EquipAttList currentItemAttList, int currentScore, ItemDetailMode mode, bool isSaleOff = false) {
		HomeUIController.Instance.isShowingCompre = true;
		if (GWallet.IsDeviceSupported()) {
			if (GWallet.IsSubscriber()) {
				AAds.Custom.Hide("vipViewBenefits");
			} else {
				AAds.Custom.Hide("vipFreeZenmetorCredits");
			}
		}
		GWalletHelper.HideAd();
		
		if (AJavaTools.Properties.GetBuildType() == "amazon") {
			AAds.Amazon.Hide();
		}
		
		_mode = mode;
		_storeData = storeData;
		_itemData = data;
		_isSaleOff = isSaleOff;
		
		// A requirement id of "0" means no dragon boss gate. Otherwise the buy button appears only
		// after that boss is killed.
		string dragonBossId = _storeData.Requirement._dragonUnlockBossId;
		if (dragonBossId == "0" || GameManager.Instance.PlayerProfile.IsDragonBossKilled(dragonBossId)) {
			_actionButton.scriptWithMethodToInvoke = this;
			_actionButton.methodToInvoke = "BuyAndEquip";
			_actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
			_actionButton.controlIsEnabled = true;
			_actionButton.Hide(false);
		}
		else {
			_actionButton.controlIsEnabled = false;
			_actionButton.Hide(true);
		}
		
		// When the recommended item is already owned, the same visible button is re-routed to
		// Equip, so the player is not charged again.
		if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON) {
			bool isOwnWeapon = false;
			if (GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData) != null) {
				isOwnWeapon = true;
			}
			
			if (isOwnWeapon) {
				_actionButton.methodToInvoke = "Equip";
				_actionButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");
			}
		}

		if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon) {
			_isWeapon = true;
		}
		else {
			_isWeapon = false;
		}
		
		// The right-hand column shows whatever the player currently has equipped in the selected
		// item's class. Its score is the baseline for the up/down marker.
		ItemInfo currentItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(data._class);
		ItemInventory currentItemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(currentItemInfo);
		EquipAttList equippedItemAttList = currentItemInventory.EquipAttList;
		int equippedItemScore = currentItemInventory.GetScore();
		SetCurrentItemInfo(data, currentItemAttList, equippedItemAttList, currentScore, equippedItemScore);
		SetEquippedItemInfo(currentItemInventory.ItemData, currentItemInfo);

		SoundManager.Instance.PlaySoundEffect("ui_button_info");
		_panel.BringIn();
	}

	/// <summary>
	/// Inventory path: finds the equipped item of the same class, then fills the selected column
	/// from the player's owned copy and the other column from the equipped one.
	/// </summary>
	private void SetItemInfo(ItemData data, ItemInfo info) {
		ItemInfo currentItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(data._class);
		ItemInventory currentItemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(currentItemInfo);
		EquipAttList equippedItemAttList = currentItemInventory.EquipAttList;
		int equippedItemScore = currentItemInventory.GetScore();
		SetCurrentItemInfo(data, info, equippedItemAttList, equippedItemScore);
		SetEquippedItemInfo(currentItemInventory.ItemData, currentItemInfo);
	}

	/// <summary>
	/// Store path: stats and score come from the caller rather than the inventory, and the price is
	/// the store's buy cost.
	/// </summary>
	private void SetCurrentItemInfo(ItemData data, EquipAttList currentItemAttList, EquipAttList equipedItemAttList, int currentScore, int equippedScore) {
		_currentMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetStoreItemMaxValue(data).ToString();
		// For this one item id, the max-value label is blanked.
		if (data._nameId == "DH_warrior0") {
			_currentMaxValue.Text = string.Empty;
		}

		SetCurrentEquipmentItem(data);

		_currentName.Text = LanguageTextManager.GetString(data._displayName);
		EquipAttList attList = currentItemAttList;
		_currentForgeDesc.Text = GenerateForgeText(attList, data._level);
		_currentLevel.Text = string.Empty;
		int sellPrice = (int)(currentScore * data._sellPrice);

		// The price shows hard currency with a "#" prefix when that cost is above zero, otherwise
		// soft currency with "@". For example, a cost of 0 hard and 500 soft shows "@ 500".
		if (_isSaleOff) {
			if (_storeData._saleOffBuyCost.HardCurrency > 0) {
				_currentSellPrice.Text = "#" + " " + _storeData._saleOffBuyCost.HardCurrency.ToString();
			}
			else {
				_currentSellPrice.Text = "@" + " " + _storeData._saleOffBuyCost.SoftCurrency.ToString();
			}
		}
		else {
			if (_storeData.BuyCost.HardCurrency > 0) {
				_currentSellPrice.Text = "#" + " " + _storeData.BuyCost.HardCurrency.ToString();
			}
			else {
				_currentSellPrice.Text = "@" + " " + _storeData.BuyCost.SoftCurrency.ToString();
			}
		}
		
		// Attribute 0 is the base stat (damage or resist, as built in GetAttList). It is truncated
		// to an int and shown apart from the extra attributes.
		_currentBaseValue.Text = ((int)attList._equipAttributes[0].HitValues).ToString();
		_currentScore.Text = currentScore.ToString();
		// get attribution name
		FillAttList(_currentAttributeText, attList);
		SetIcon(_currentIconAnchor, data);
		
		// A marker is appended to the score: "U" with the advance colour when it beats the
		// equipped item, "D" with the low colour when it is worse. An equal score gets no marker
		// and falls back to a hard-coded colour.
		if (currentScore > equippedScore) {
			_currentScore.Text += "U";
			_currentScore.Color = _valueAdvanceColor;
		}
		else if (currentScore < equippedScore) {
			_currentScore.Text += "D";
			_currentScore.Color = _valueLowColor;
		}
		else {
			_currentScore.Color = new Color(0.8352941f,0.77254903f, 0.6f);
		}
		
		if (_isWeapon) {
			_currentAttackIcon.Hide(false);
			_currentDefenceIcon.Hide(true);
		}
		else {
			// For armour, the forge text set above is replaced by the armour attribute string.
			_currentForgeDesc.Text = StringUtils.GetArmorAttributeStr(data._level, attList);
			_currentAttackIcon.Hide(true);
			_currentDefenceIcon.Hide(false);
		}
		
		// The attribute heading appears only when the item has attributes beyond the base one.
		if (attList._equipAttributes.Length > 1) {
			_currentAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
		}
		else {
			_currentAttributeTitle.Text = string.Empty;
		}
	}

	/// <summary>
	/// Both special-equipment widgets are hidden first because the panel is reused between items.
	/// They are shown again only when GameManager reports the item id as special.
	/// </summary>
	private void SetCurrentEquipmentItem(ItemData data) {
		EQUIPMENT_SKILL_TYPE equipSkillType = EQUIPMENT_SKILL_TYPE.NORMAL;
		_currentGangnamText.Hide(true);
		_currentGangnamIcon.Hide(true);
		_currentGangnamText.Hide(true);
		if (GameManager.Instance.IsSpecialEquipment(data._nameId, ref equipSkillType)) {
			_currentGangnamIcon.Hide(false);
			_currentGangnamText.Hide(false);
			_currentGangnamIcon.PlayAnim(0, 0);
			
			string specialEquipmentDescStr = GameManager.Instance.GetSpecialEquipmentDesc(data._nameId);
			_currentGangnamText.Text = specialEquipmentDescStr;
		}
	}

	private void SetEquipedEquipmentItem(ItemData data) {
		EQUIPMENT_SKILL_TYPE equipSkillType = EQUIPMENT_SKILL_TYPE.NORMAL;
		_equippedGangnamIcon.Hide(true);
		_equippedGangnamText.Hide(true);
		if (GameManager.Instance.IsSpecialEquipment(data._nameId, ref equipSkillType)) {
			_equippedGangnamIcon.Hide(false);
			_equippedGangnamText.Hide(false);
			_equippedGangnamIcon.PlayAnim(0, 0);
			
			string specialEquipmentDescStr = GameManager.Instance.GetSpecialEquipmentDesc(data._nameId);
			_equippedGangnamText.Text = specialEquipmentDescStr;
		}
	}

	// DataBase get by item selected
	private void SetCurrentItemInfo(ItemData data, ItemInfo info, EquipAttList equipedItemAttList, int equippedScore) {
		SetCurrentEquipmentItem(data);

		_currentName.Text = LanguageTextManager.GetString(data._displayName);
		ItemInventory _tmpInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info);
		_currentMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetInventoryItemMaxValue(_tmpInventory).ToString();
		if (data._nameId == "DH_warrior0") {
			_currentMaxValue.Text = string.Empty;
		}

		EquipAttList attList = _tmpInventory.EquipAttList;
		_currentForgeDesc.Text = GenerateForgeText(attList, data._level);
		_currentLevel.Text = string.Empty;
		// The sell price is the item's score times its _sellPrice factor, truncated. A score of
		// 120 with a factor of 0.5 shows "@ 60", always in soft currency.
		int sellPrice = (int)(_tmpInventory.GetScore() * data._sellPrice);
		_currentSellPrice.Text = "@" + " " + sellPrice.ToString();
		int currentScore = _tmpInventory.GetScore();
		_currentBaseValue.Text = ((int)attList._equipAttributes[0].HitValues).ToString();
		_currentScore.Text = currentScore.ToString();
		FillAttList(_currentAttributeText, attList);
		SetIcon(_currentIconAnchor, data);
		
		if (currentScore > equippedScore) {
			_currentScore.Text += "U";
			_currentScore.Color = _valueAdvanceColor;
		}
		else if (currentScore < equippedScore) {
			_currentScore.Text += "D";
			_currentScore.Color = _valueLowColor;
		}
		else {
			_currentScore.Color = new Color(0.8352941f,0.77254903f, 0.6f);
		}
		
		if (_isWeapon) {
			_currentAttackIcon.Hide(false);
			_currentDefenceIcon.Hide(true);
		}
		else {
			_currentForgeDesc.Text = StringUtils.GetArmorAttributeStr(data._level, attList);
			_currentAttackIcon.Hide(true);
			_currentDefenceIcon.Hide(false);
		}
		
		if (attList._equipAttributes.Length > 1) {
			_currentAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
		}
		else {
			_currentAttributeTitle.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Fills the right-hand column from the equipped item's inventory entry the same way, without
	/// an up/down marker. Its price is the sell value, not a buy cost.
	/// </summary>
	private void SetEquippedItemInfo(ItemData data, ItemInfo info) {
		_equippedName.Text = LanguageTextManager.GetString(data._displayName);
		ItemInventory _equippedInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(info);
		_equippedMaxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + CraftManager.GetInventoryItemMaxValue(_equippedInventory).ToString();
		if (data._nameId == "DH_warrior0") {
			_equippedMaxValue.Text = string.Empty;
		}
		EquipAttList attList = _equippedInventory.EquipAttList;
		
		SetEquipedEquipmentItem(data);

		_equippedForgeDesc.Text = GenerateForgeText(attList, data._level);
		_equippedLevel.Text = string.Empty;
		int sellPrice = (int)(_equippedInventory.GetScore() * data._sellPrice);
		_equippedSellPrice.Text = "@" + " " + sellPrice.ToString();
		_equippedBaseValue.Text = ((int)attList._equipAttributes[0].HitValues).ToString();
		_equippedScore.Text = _equippedInventory.GetScore().ToString();
		FillAttList(_equippedAttributeText, attList);
		SetIcon(_equippedIconAnchor, data);
		
		if (_isWeapon) {
			_equippedAttackIcon.Hide(false);
			_equippedDefenceIcon.Hide(true);
		}
		else {
			_equippedForgeDesc.Text = StringUtils.GetArmorAttributeStr(data._level, attList);
			_equippedAttackIcon.Hide(true);
			_equippedDefenceIcon.Hide(false);
		}
		
		if (attList._equipAttributes.Length > 1) {
			_equippedAttributeTitle.Text = LanguageTextManager.GetString("IDS_ATTRIBUTE_TITLE");
		}
		else {
			_equippedAttributeTitle.Text = string.Empty;
		}
	}

	/// <summary>
	/// Writes each extra attribute as localized text into the given labels. It skips the base
	/// attribute at index 0, which is shown as the base value.
	/// </summary>
	private void FillAttList(SpriteText[] des, EquipAttList res) {
		ClearAttList(des);
		int i = 0; //phys enhance arcane
		foreach (EquipAttributes att in res._equipAttributes) {
			if (i != 0) {
				// continue also skips ++i, so an attribute of zero or less takes up no label. With
				// [base, 0, 15], the 15 goes into des[0]. des must hold at least one label fewer
				// than the attribute count.
				if ((int)att.HitValues <= 0) { continue;}
				
				// get string id from hash value
				string parsedStrId = CraftManager.ReverseParseAttribute(att.HitParames);
				string attTypeStrId = string.Empty;

				if (_isWeapon) {
					attTypeStrId = CraftManager.GetWeaponAttName(parsedStrId);
				}
				else {
					attTypeStrId = CraftManager.GetArmorAttName(parsedStrId);
				}

				// The localized string is used as a format pattern with the truncated value as its
				// argument. Inherent (nature) attributes and forged ones get different colours.
				des[i - 1].Text = string.Format(LanguageTextManager.GetString(attTypeStrId), (int)att.HitValues);
				if (att.IsNature) {
					des[i - 1].Color = _natureAttColor;
				}
				else {
					des[i - 1].Color = _forgeAttColor;
				}
			}
			
			++i;
		}
	}
	
	private string GenerateForgeText(EquipAttList list, int itemLevel) {
		return StringUtils.GetEquipmentForgeStr(itemLevel, list);
	}
	
	/// <summary>
	/// Called before every fill so text left from a previously shown item with more attributes is
	/// erased.
	/// </summary>
	private void ClearAttList(SpriteText[] list) {
		foreach (SpriteText text in list) {
			text.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Clearing the fields makes a later Equip do nothing to any item, and makes BuyAndEquip return
	/// at once, until ShowDetail runs again.
	/// </summary>
	public void Hide() {
		_storeData = null;
		_itemData = null;
		_itemInfo = null;
		_panel.Dismiss();

		// During the tutorial ads are shown with false; in inventory and store modes with true.
		// The recommend mode restores neither.
		if (TutorialManager.Instance.IsTutorialUI) {
			PluginManager.Instance.ShowAd(false);
		}
		else if (_mode == ItemDetailMode.MODE_INVENTORY || _mode == ItemDetailMode.MODE_STORE) {
			PluginManager.Instance.ShowAd(true);
		}
		HomeUIController.Instance.isShowingCompre = false;

		if (!HomeUIController.Instance.isShowingStageSelect) {
			// The banner is placed relative to screen width: on a 1280-pixel screen, 1280 / 1.7
			// gives 752.
			GWalletHelper.ShowAd("STORE", (int)(Screen.width / 1.7), 0, 81);
		}
		
		if (AJavaTools.Properties.GetBuildType() == "amazon") {
			AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
		}
	}
	
	/// <summary>
	/// Replaces the icon and mask under the anchor. Old children are found by the names "icon" and
	/// "mask", which the new ones are given, so the next call finds and destroys them.
	/// </summary>
	private void SetIcon(Transform anchor, ItemData data) {
		Transform iconChild = anchor.FindChild("icon");
		if (null != iconChild) {
			Destroy(iconChild.gameObject);
		}
		Transform maskChild = anchor.FindChild("mask");
		if (null != maskChild) {
			Destroy(maskChild.gameObject);
		}
		
		GameObject iconPrefab = data.PicPrefab;
		GameObject iconGo = Instantiate(iconPrefab) as GameObject; 
		iconGo.transform.parent = anchor;
		iconGo.name = "icon";
		iconGo.transform.localPosition = new Vector3(0, 0, 0);

		GameObject maskPrefab = data.MaskPrefab;
		GameObject maskGo = Instantiate(maskPrefab) as GameObject;
		maskGo.transform.parent = anchor;
		maskGo.name = "mask";
		// The mask sits slightly in front of the icon on z and is tinted with the item's
		// _maskColor.
		maskGo.transform.localPosition = new Vector3(0, 0, -0.1f);
		PackedSprite tmpIcon = maskGo.GetComponent<PackedSprite>();
		tmpIcon.Color = data._maskColor;
	}
	
	/// <summary>
	/// Score is the sum of each attribute value times its per-level weight from CraftManager,
	/// truncated at the end. Values 10 and 5 with weights 2 and 3 give 35. Item types other than
	/// weapon and armour score 0.
	/// </summary>
	private int GetStoreItemScore(EquipAttList attList, ItemData data) {
		float score = 0;
		if (ItemData.GetItemType(data) == ItemData.ItemType.Armor) {
			foreach (EquipAttributes att in attList._equipAttributes) {
				score = score + att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, data._level);
			}
		} else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon) {
			foreach (EquipAttributes att in attList._equipAttributes) {
				score = score + att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, data._level);
			}
		}
		
 		return (int)score;
	}
	
	/// <summary>
	/// In recommend mode, _itemInfo was never set by the store overload, so it is taken from the
	/// owned copy. This assumes the item is owned, which ShowDetail checked before routing the
	/// button here.
	/// </summary>
	public void Equip() {
		if (null != _itemData) {
			if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON) {
				_itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(_itemData).ItemInfo;
			}
			
			ItemData.ItemType type = ItemData.GetItemType(_itemData);
			if (type == ItemData.ItemType.Weapon) {
				GameManager.Instance.PlayerProfile.EquipItem(_itemData, _itemInfo);
			}
			else if (type == ItemData.ItemType.Armor) {
				GameManager.Instance.PlayerProfile.EquipItem(_itemData, _itemInfo);
			}
			SoundManager.Instance.PlaySoundEffect("ui_equip");
		}
		
		// These views are refreshed and the panel hidden even when _itemData is null.
		PlayerSimple.Instance.UpdateEquips();
		StoreUIController.Instance.RefreshBasicValue();
		InventoryController.Instance.RefreshEquipInfo();
		InventoryController.Instance.RefreshButtons();

		if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON) {
			LevelSelectController.Instance.SetupRecommondWeaponOrArmor();
		}
		
		Hide();
	}

	// used in store ui equip button
	public void BuyAndEquip() {
		if (null == _storeData) {return;}

		Cost tmpCost = null;
		if (_isSaleOff) {
			tmpCost = _storeData._saleOffBuyCost;
		}
		else {
			tmpCost = _storeData.BuyCost;
		}

		// TryApplyCost decides success. Only then is an item created; otherwise a
		// not-enough-currency popup is shown.
		if (GameManager.Instance.PlayerProfile.TryApplyCost(tmpCost, "Equip " + _storeData._displayName, "DEBIT_IN_APP_PURCHASE", "Equip " + _storeData._displayName)) {
			HomeUIController.Instance.isShowingCompre = false;
			// Only the first item of the store entry is granted. It gets a fresh ItemInfo and an
			// attribute list at its minimum values.
			ItemData data = GameManager.Instance.ItemDatabase[_storeData._items[0].ItemID];
			ItemInfo info = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			EquipAttList attList = GetAttList(data);
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(data, info, attList, 1);
			
			ItemData.ItemType type = ItemData.GetItemType(data);
			if (null != data) {
				if (type == ItemData.ItemType.Weapon) {
					GameManager.Instance.PlayerProfile.EquipItem(data, info);
				}
				else if (type == ItemData.ItemType.Armor) {
					GameManager.Instance.PlayerProfile.EquipItem(data, info);
				}
				SoundManager.Instance.PlaySoundEffect("ui_equip");
			}
			
			PlayerSimple.Instance.UpdateEquips();
			StoreUIController.Instance.RefreshBasicValue();
			if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON) {
				LevelSelectController.Instance.SetupRecommondWeaponOrArmor();
			}

			int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
			// Recommend purchases are tracked as hard-currency spends from stage select. Store
			// purchases are tracked as hard-currency spends by weapon or armour only when they
			// cost no soft currency, and as a soft-currency spend otherwise.
			if (_mode == ItemDetailMode.MODE_RECOMMEND_WEAPON) {
				IntentionManager.Instance.IsBuyRecommned = true;
				PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND, data._nameId,
				                                      PluginManager.HcConsumeType2.stageSelect, tmpCost.HardCurrency);
				PluginManager.Instance.trackCompareBuy(data._nameId);
			}
			else if (_mode == ItemDetailMode.MODE_STORE) {
				if (tmpCost.SoftCurrency <= 0) {
					PluginManager.HcConsumeType3 hc3 = PluginManager.HcConsumeType3.weapon;
					
					if (type == ItemData.ItemType.Armor) {
						hc3 = PluginManager.HcConsumeType3.armor;
					}
					
					PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_STORE, _storeData.Id, 
					                                      PluginManager.HcConsumeType2.equipment, hc3, tmpCost.HardCurrency);
					PluginManager.Instance.trackCompareBuy(_storeData.Id);
				} else {
					PluginManager.Instance.trackScConsume("Health_Potion_In_Store", tmpCost.SoftCurrency, _storeData.Id);
				}
			}
		}
		else {
			// The popup type follows the regular BuyCost even when the sale cost was the one
			// tried.
			if (_storeData.BuyCost.HardCurrency > 0) {
				PopupManager.Instance.ShowHcNotEnough();
			}
			else {
				PopupManager.Instance.ShowScNotEnough();
			}
		}

		// The inventory count is refreshed and the panel hidden whether or not the purchase went
		// through.
		HomeUIController.Instance.RefreshInventoryCountText();
		Hide();
	}
	
	/// <summary>
	/// Builds a new attribute list for a freshly bought item. The base stat (physical damage or
	/// physical resist) is added first, which is why other methods treat index 0 as the base value.
	/// Other item types return an empty list.
	/// </summary>
	private EquipAttList GetAttList(ItemData data) {
		EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
		attList.name = "CreateAttForPurchaseStoreItem";
		ItemData.ItemType type = ItemData.GetItemType(data);
		switch (type) {
		case ItemData.ItemType.Weapon:
			WeaponData wData = (WeaponData)data;
			int v = wData._basicAttMin;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, (float)v, true);
			// Each optional attribute is added only when its id is set and not "0", and always at
			// its minimum value.
			if (wData._attrId1 != null && wData._attrId1 != "0") {
				EW_HIT_PARAMS attrId1 = CraftManager.ParseAttribute(wData._attrId1);
				attList.AddParam(attrId1, (float)wData._attrMin1, true);
			}
			if (wData._attrId2 != null && wData._attrId2 != "0") {
				EW_HIT_PARAMS attrId2 = CraftManager.ParseAttribute(wData._attrId2);
				attList.AddParam(attrId2, (float)wData._attrMin2, true);
			}
			if (wData._attrId3 != null && wData._attrId3 != "0") {
				EW_HIT_PARAMS attrId3 = CraftManager.ParseAttribute(wData._attrId3);
				attList.AddParam(attrId3, (float)wData._attrMin3, true);
			}
			break;
		case ItemData.ItemType.Armor:
			ArmorData aData = (ArmorData)data;
			int value = aData._basicDefMin;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, (float)value, true);
			if (aData._attrId1 != null && aData._attrId1 != "0") {
				EW_HIT_PARAMS attrId1 = CraftManager.ParseAttribute(aData._attrId1);
				attList.AddParam(attrId1, (float)aData._attrMin1, true);
			}
			if (aData._attrId2 != null && aData._attrId2 != "0") {
				EW_HIT_PARAMS attrId2 = CraftManager.ParseAttribute(aData._attrId2);
				attList.AddParam(attrId2, (float)aData._attrMin2, true);
			}
			if (aData._attrId3 != null && aData._attrId3 != "0") {
				EW_HIT_PARAMS attrId3 = CraftManager.ParseAttribute(aData._attrId3);
				attList.AddParam(attrId3, (float)aData._attrMin3, true);
			}
			break;
		}
		return attList;
	}
	
}
