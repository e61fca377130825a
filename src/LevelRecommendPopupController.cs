/*
 * Fills a stage recommendation popup offering one item: a weapon, an armor piece, health potions
 * or a rage item. Each SetupRecommend method reads the item from StoreData, builds an icon object
 * and the price, count and description strings, and hands them to Setup. Setup wires the three
 * buttons, toggles the attribute icons, writes the texts and swaps the icon under _iconAnchor; it
 * can also be called directly with ready-made values. DisableRightButton lasts only until the next
 * Setup, which always re-enables the right button.
 */
using UnityEngine;

public class LevelRecommendPopupController : MonoBehaviour
{
	//buttons	
	public UIButton _leftButtonUp;
	public UIButton _leftButtonDown;
	public UIButton _rightButton;
	
	//icons 
	public SpriteBase _attIcon;
	public SpriteBase _defIcon;
	
	//text
	public SpriteText _basicValue;
	public SpriteText _attText;
	public SpriteText _priceText;
	public SpriteText _itemCountText;
	public SpriteText _recommendItemText;
	public SpriteText _descText;
	
	public Transform _iconAnchor;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
	public void SetupRecommendWeapon(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
	{		
		// Only the first entry of data.Items is shown, and the cast throws InvalidCastException if
		// that item's data is not WeaponData.
		string itemId = data.Items[0]._itemID;
		ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
		WeaponData weaponData = (WeaponData)itemData;
		
		// The icon is a new copy of the item's picture, with a copy of its mask prefab tinted by
		// _maskColor and parented at local z -1; Setup then takes over the whole group.
		GameObject icon = Instantiate(itemData.PicPrefab) as GameObject;
		
		//make it with the color of the effect
		GameObject mask = Instantiate(itemData.MaskPrefab) as GameObject;
		(mask.GetComponent<PackedSprite>()).Color = weaponData._maskColor;
		mask.transform.parent = icon.transform;
		mask.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f);
		
		string priceStr = string.Empty;
		Cost tmpCost = data.BuyCost;
		// Hard currency is shown when positive, otherwise soft currency: a cost of 0 hard and 300
		// soft gives "@ 300", while 20 hard gives "# 20" whatever the soft amount.
		if(tmpCost.HardCurrency>0)
		{
			priceStr = "# " + 
						tmpCost.HardCurrency.ToString();
		} else {
			priceStr = "@ " + 
				tmpCost.SoftCurrency.ToString();
		}
		
		// The store item score goes into the basic value text, and the forge string built from the
		// item level and attribute list goes into the attribute text.
		int score = UiUtils.GetStoreItemScore(data);
		string att = score.ToString();
		
		EquipAttList equipAttList = UiUtils.GetStoreEquipmentAttList(data);
		string mutationsStr = StringUtils.GetEquipmentForgeStr(itemData._level, equipAttList);
		string recommendItem = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON");
		string descText = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON_ENTER_STAGE");
		
		// Weapons show the attack icon and no count text, and the recommended-item line is a
		// generic weapon string rather than the item's own name.
		Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, true, false, att, mutationsStr, priceStr, string.Empty, recommendItem, descText, icon);
	}
	
	public void SetupRecommendArmor(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
	{		
		// Same flow as the weapon version, but the item data must be ArmorData, which supplies the
		// mask color.
		string itemId = data.Items[0]._itemID;
		ItemData itemData = GameManager.Instance.ItemDatabase[itemId];
		ArmorData armorData = (ArmorData)itemData;
		
		GameObject icon = Instantiate(itemData.PicPrefab) as GameObject;

			//make it with the color of the effect
		GameObject mask = Instantiate(itemData.MaskPrefab) as GameObject;
		(mask.GetComponent<PackedSprite>()).Color = armorData._maskColor;
		mask.transform.parent = icon.transform;
		mask.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f);
		
		string priceStr = string.Empty;
		Cost tmpCost = data.BuyCost;
		if(tmpCost.HardCurrency>0)
		{
			priceStr = "# " + 
						tmpCost.HardCurrency.ToString();
		} else {
			priceStr = "@ " +
				tmpCost.SoftCurrency.ToString();
		}
		
		int score = UiUtils.GetStoreItemScore(data);
		string def = score.ToString();
			
		EquipAttList equipAttList = UiUtils.GetStoreEquipmentAttList(data);	
		string mutationsStr = StringUtils.GetEquipmentForgeStr(itemData._level, equipAttList);
		// Unlike the weapon version, the recommended-item line is the armor's own localized name.
		string recommendItem = LanguageTextManager.GetString(itemData._displayName);
		string descText = LanguageTextManager.GetString("IDS_RECOMMEND_ARMOR_LEAVE_STAGE");
		
		Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, true, def, mutationsStr, priceStr, string.Empty, recommendItem, descText, icon);

	}

	/// <summary>
	/// Health potion offer: the quantity is the gap between hpPotionRecommendLine and the count
	/// GetDrugCount(0) returns, and the total is that gap times the current level's potion price,
	/// always shown with the "@ " prefix.
	/// </summary>
	public void SetupRecommendHp(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
	{
		GameObject icon = Instantiate(data.StoreIcon) as GameObject;
		string priceStr = string.Empty;
		
		int count = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
		int dis = GameManager.Instance.LateGameConst.hpPotionRecommendLine-count;
		
		int currLv = GameManager.Instance.PlayerProfile.CurrentLevel;
		int price = PotionManager.Instance.GetHpPotionPrice(currLv);
		// For example, a line of 5 with 2 held gives dis 3; at a price of 40 for the current level
		// the popup shows "x 3" and "@ 120".
		int totalPrice = dis*price;
		string countStr = "x " + dis;
		priceStr = "@ "+totalPrice;
		
		string name = LanguageTextManager.GetString(data._displayName);
		string descText = LanguageTextManager.GetString("IDS_RECOMMEND_HP_LEAVE_STAGE");
		
		// Consumables get no attribute icons or attribute texts; the count text carries the
		// quantity instead.
		Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, false, string.Empty, string.Empty, priceStr, countStr, name, descText, icon);
		
	}
	
	/// <summary>
	/// Rage offer: the price follows the same hard-or-soft rule as the equipment offers, and the
	/// count is the quantity of the first entry in data.Items.
	/// </summary>
	public void SetupRecommendRage(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, StoreData data)
	{
		GameObject icon = Instantiate(data.StoreIcon) as GameObject;
		string priceStr = string.Empty;
		
		Cost tmpCost = data.BuyCost;
		if(tmpCost.HardCurrency>0)
		{
			priceStr = "# " + tmpCost.HardCurrency.ToString();
		}
		else
		{
			priceStr = "@ " + tmpCost.SoftCurrency.ToString();
		}
		
		string countStr = "x "+data.Items[0].Count.ToString();
		string name = LanguageTextManager.GetString(data._displayName);
		string descText = LanguageTextManager.GetString("IDS_RECOMMEND_RP_LEAVE_STAGE");
		Setup(leftButtonUpConfig, leftButtonDownConfig, rightButtonConfig, false, false, string.Empty, string.Empty, priceStr, countStr, name, descText, icon);
	}
	
	/// <summary>
	/// Every argument is applied on each call, and the right button's enabled flag is always reset
	/// to true, so a DisableRightButton from an earlier offer does not carry over.
	/// </summary>
	public void Setup(ButtonConfig leftButtonUpConfig, ButtonConfig leftButtonDownConfig, ButtonConfig rightButtonConfig, bool showAttIcon, bool showDefIcon, string basicValue,string attText, string priceText, string itemCountText, string recommendItemText,string descText, GameObject icon)
	{
		//buttons
		ConfigButton(_leftButtonUp, leftButtonUpConfig);
		ConfigButton(_leftButtonDown, leftButtonDownConfig);
		ConfigButton(_rightButton, rightButtonConfig);
		
		//icons 
		_rightButton.controlIsEnabled = true;
		// Hide takes true to hide, so each show flag is inverted.
		_attIcon.Hide(!showAttIcon);
		_defIcon.Hide(!showDefIcon);
		
		//text
		_basicValue.Text = basicValue;
		_attText.Text = attText;
		_priceText.Text = priceText;
		_itemCountText.Text = itemCountText;
		_recommendItemText.Text = recommendItemText;
		_descText.Text = descText;
	
		// The previous icon is removed first, so each call leaves at most the one new icon under
		// the anchor.
		Transform oldIconTransform = _iconAnchor.FindChild("icon");
		if(null != oldIconTransform)
		{
			Destroy(oldIconTransform.gameObject);
		}
		
		// A null icon leaves the anchor empty; a non-null one is reparented, not copied, so the
		// next Setup destroys it.
		if(null != icon)
		{
			icon.name = "icon";
			Transform iconTransform = icon.transform;
			iconTransform.parent = _iconAnchor;
			iconTransform.localPosition = new Vector3(0.0f, -1.0f);
		}
		
	}
	
	public void DisableRightButton()
	{
		_rightButton.controlIsEnabled = false;
	}
	
	/// <summary>
	/// A null config hides and disables the button but keeps its old label and callback.
	/// </summary>
	private void ConfigButton(UIButton button, ButtonConfig config)
	{
		if(null!=config)
		{
			button.controlIsEnabled = true;
			button.Hide(false);
			button.scriptWithMethodToInvoke = config.script;
			button.methodToInvoke = config._method;
			button.Text = config._text; 
		}
		else
		{
			button.controlIsEnabled = false;
			button.Hide(true);
		}
		
	}
}
