/*
 * Drives the upgrade screen for one selected inventory item, which may be a weapon, an armour
 * piece or an element. SetupPanel reads the selection from InventoryController and works out
 * several values from it: the soft-currency price, the premium price, how many elements are needed
 * and at what level, and the success rate. It then fills the labels and buttons from those values.
 * The item-card setup writes the fields that every later setup step reads, so it must run first.
 * The upgrade and buy buttons call back into this class by method name, behind a short input
 * block. An upgrade plays a panel animation in a coroutine, then rolls the outcome, charges
 * currency, consumes elements, records analytics and hands the result to the success screen.
 */
using UnityEngine;
using System.Collections;

public class EquipmentUpgradeController : MonoBehaviour {
	#region Instance
	private static EquipmentUpgradeController _instance = null;
	public static EquipmentUpgradeController Instance {
		get {
			// The second test catches a Unity object that has been destroyed while the C#
			// reference still exists; in that case the scene is searched again, which gives null
			// if no instance is present.
			if( _instance == null || !_instance ) {
				_instance = FindObjectOfType( typeof( EquipmentUpgradeController ) ) as EquipmentUpgradeController;
			}
			return _instance;
		}
	}

	/// <summary>
	/// Sets the input flag and clears it five frames later. The loop yields once per pass while
	/// endFrame counts 1 to 5. Both upgrade callbacks return before starting this coroutine while
	/// the flag is set, so a double tap inside that window starts only one upgrade.
	/// </summary>
	private IEnumerator BlockInput()
	{
	    _blockInput = true;
	    int endFrame = 0;

	    while (endFrame < 5)
	    {
	        endFrame++;
	        yield return null;
	    }

	    _blockInput = false;
	}

	#endregion

	#region member valuables
	public UIPanel			_itemPanel;
	public UIPanel			_elementPanel;
	
	/// <summary>
	/// Played by StartUpgradeAnimation between the two waits.
	/// </summary>
	public ParticleSystem	_flashEffect;
	
	/// <summary>
	/// Seconds waited after the panels are brought in, and then after the flash starts, before the
	/// outcome is resolved.
	/// </summary>
	public float			_panelAnimationTime;
	public float			_flashEffectTime;
	
	/// <summary>
	/// Icons are parented here under the child names "icon" and "mask", which every setup looks up
	/// to remove the previous ones.
	/// </summary>
	public Transform		_itemCardIconAnchor;
	public Transform		_elementCardIconAnchor;
	
	public SpriteText		_successNumber;

	public SpriteBase		_itemAttIcon;
	public SpriteBase		_itemDefIcon;
	public SpriteText		_baseValue;
	public SpriteText		_itemDesc;
	public SpriteText		_itemCountText;
	
	public SpriteText		_elementCountText;
	public UIButton			_buyMoreElementButton;
	public SpriteText		_buyMoreElementButtonText;
	
	public SpriteText		_elementLackCountText;
	public SpriteText		_elementHcCostText;
	public SpriteText		_elementLackDescText;
	
	public UIButton			_upgradeButton;
	public SpriteText		_upgradeButtonText;
	public SpriteText		_upgradeCostText;
	public SpriteText		_itemUpgradeText;
	
	public SpriteText		_elementUpgradeTip;
	public SpriteText		_addValue;
	
	/// <summary>
	/// Sale badge parts for the soft-currency button, shown only while the soft-currency sale is
	/// active; the Hc group below does the same for the premium button.
	/// </summary>
	public	PackedSprite	_upgradeSaleOffBgSc;
	public	PackedSprite	_upgradeSaleOffFlashSc;
	public	SpriteText		_upgradeSaleOffTextSc;
	
	public	UIButton		_upgradeHcButton;
	public	SpriteText		_upgradeHcButtonText;
	public	SpriteText		_upgradeHcCostText;
	public	PackedSprite	_upgradeSaleOffBgHc;
	public	PackedSprite	_upgradeSaleOffFlashHc;
	public	SpriteText		_upgradeSaleOffTextHc;
	
	public	SpriteText		_titleText;
	
	public	SpriteText		_successRateText1;
	public	SpriteText		_successRateText2;
	
	public UIButton			_backButton;
	
	/// <summary>
	/// Set by the premium button and cleared by the soft-currency button. When true, the roll is
	/// skipped, success is certain, and premium currency is charged instead of soft currency.
	/// </summary>
	private bool			_forceSuccess = false;
	/// <summary>
	/// Premium price of a guaranteed upgrade, after any premium sale discount.
	/// </summary>
	private int				_addSuccessRateHcToCost;
	/// <summary>
	/// Number of elements still missing, written by ElementIsEnough and read by the buy price label
	/// and BuyElement; zero when enough are held.
	/// </summary>
	private int				_elementToBuy;
	
	/// <summary>
	/// Soft-currency price; every item-card setup for a weapon, armour or element overwrites this
	/// initial value.
	/// </summary>
	private int				_cost = 5000;
	/// <summary>
	/// Number of elements the upgrade consumes, and below it the element level they must have.
	/// </summary>
	private int				_elementCost = 1;
	private int				_elementLevel = 1;
	
	private bool			_blockInput;
	
	/// <summary>
	/// Selection captured at setup. Upgrade and the outcome roll compare it with the live
	/// selection, so the values derived here are never applied to a different item.
	/// </summary>
	private ItemInventory	_upgradeItemInventory;
	#endregion

	#region MonoBehaviour Function
	void OnDestroy()
	{
		// Clearing the cache makes the next Instance lookup search the scene again.
		_instance = null;
	}
	
	void Start()
	{
		_backButton.scriptWithMethodToInvoke = this;
		// EZ GUI invokes a method by this name on the given script, so renaming BackToInventory
		// requires changing this string as well.
		_backButton.methodToInvoke = "BackToInventory";
	}
	
	void Update()
	{
		// Each call writes the sprite's own current size or colour back through its setter every
		// frame; the values do not change, only the setter is run again.
		_buyMoreElementButton.SetSize( _buyMoreElementButton.width, _buyMoreElementButton.height );
		_upgradeSaleOffFlashHc.SetColor ( _upgradeSaleOffFlashHc.Color );
		_upgradeSaleOffFlashSc.SetColor ( _upgradeSaleOffFlashSc.Color );
	}
	#endregion

	#region member methods
	/// <summary>
	/// Used by the tutorial; the soft-currency upgrade button and the buy button are left as they
	/// are.
	/// </summary>
	public void TutorialDisableButton ()
	{
		_upgradeHcButton.controlIsEnabled = false;

		_backButton.controlIsEnabled = false;
	}

	public void TutorialEnableButton ()
	{
		_upgradeHcButton.controlIsEnabled = true;
		
		_backButton.controlIsEnabled = true;
	}

	/// <summary>
	/// Shows or hides the cost area and both upgrade buttons together, and disables the buttons
	/// while they are hidden.
	/// </summary>
	public void HideItems( bool hide )
	{
		_elementCountText.Hide( hide );
		
		_elementLackCountText.Hide( hide );
		_elementLackDescText.Hide( hide );
		
		_upgradeButton.Hide( hide );
		_upgradeButton.controlIsEnabled = !hide;
		_upgradeButtonText.Hide( hide );
		_upgradeCostText.Hide( hide );
		
		_upgradeSaleOffBgSc.Hide( hide );
		_upgradeSaleOffFlashSc.Hide( hide );
		_upgradeSaleOffTextSc.Hide ( hide );
		
		_upgradeHcButton.Hide( hide );
		_upgradeHcButton.controlIsEnabled = !hide;
		_upgradeHcButtonText.Hide( hide );
		_upgradeHcCostText.Hide( hide );
		
		_upgradeSaleOffBgHc.Hide( hide );
		_upgradeSaleOffFlashHc.Hide( hide );
		_upgradeSaleOffTextHc.Hide( hide );

		// During the tutorial UI the back button stays disabled whichever way hide goes.
		if (TutorialManager.Instance.IsTutorialUI) {
			_backButton.controlIsEnabled = false;		
		} else {
			_backButton.controlIsEnabled = !hide;			
		}
	}

	/// <summary>
	/// The order matters. SetupItemCard sets the item type, the prices and the element level and
	/// count. SetupElementCard then needs the element level, ReCheckStates needs the element count
	/// and level, and the title text needs the type.
	/// </summary>
	public void SetupPanel()
	{
		GWalletHelper.HideAd();

		// The Amazon ad call runs only on builds reporting that build type.
		if(AJavaTools.Properties.GetBuildType() == "amazon")
			AAds.Amazon.Hide();

		ResetItems();
		SetupItemCard();
		SetupElementCard();
		SetupUpgradeButton();
		SetupSuccessDetail();
		ReCheckStates();
		
		SetupTitleAndText();
	}
	
	/// <summary>
	/// Dismissing both panels lets StartUpgradeAnimation bring them in again, and unhiding restores
	/// the controls that the previous upgrade hid.
	/// </summary>
	public void ResetItems()
	{
		_itemPanel.Dismiss();
		_elementPanel.Dismiss();
		
		HideItems( false );
	}
	
	private void SetupTitleAndText()
	{
		_titleText.Text = LanguageTextManager.GetString( "IDS_UPGRADE" );
		
		_successRateText1.Text = LanguageTextManager.GetString( "IDS_SUCCESS_RATE" );
		
		if( _upgradeItemType == ItemData.ItemType.Element )
		{
			_successRateText2.Text = LanguageTextManager.GetString( "IDS_SUCCESS_RATE" );
		}
		else
		{		
			_successRateText2.Text = LanguageTextManager.GetString( "IDS_SUCCESS_RATE" );
		}
	}

	/// <summary>
	/// Item types other than weapon, armour and element leave the cost fields and the item card as
	/// the previous setup left them.
	/// </summary>
	private void SetupItemCard()
	{
		_upgradeItemInventory = InventoryController.Instance.SelectItemInventory;
		
		ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
		_upgradeItemType = ItemData.GetItemType( itemData );
		
		if(	_upgradeItemType == ItemData.ItemType.Armor|| 
			_upgradeItemType == ItemData.ItemType.Weapon )
		{
			SetupItemCardEquipment();
		}
		else if( _upgradeItemType == ItemData.ItemType.Element )
		{
			SetupItemCardElement();
		}
	}
	
	/// <summary>
	/// Element combining: the cost comes from the element's construction data rather than the forge
	/// tables, and the attack labels are cleared.
	/// </summary>
	private void SetupItemCardElement()
	{
		_isDragonEquipment = false;

		ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		
		ElementConstructionData ecd = CraftManager.GetElementConstructionData( itemData._nameId );
		
		// The element count needed is the sum of the two construction counts; the tip shows that
		// count and 1.
		_elementCost = ecd._elementCount1 + ecd._elementCount2;
		_itemCountText.Text = string.Empty;
		int elementCount = ecd._elementCount1 + ecd._elementCount2;
		string text = LanguageTextManager.GetString( "IDS_ELEMENT_UPGRADE_BEFORE" );
		_elementUpgradeTip.Text = string.Format( text, elementCount, 1 );
		
		if(GameManager.Instance.IsUpgradeItemScOnSale()) {
			// A sale price is rounded half up. For example, a sale factor of 0.7 on a cost of 1234
			// gives 863.8, plus 0.5 makes 864.3, which truncates to 864.
			_cost = (int) ( GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc * ecd._scCost + 0.5f );
		} else {
			_cost = ecd._scCost;
		}
		
		_elementLevel = itemData._level;
		
		if(GameManager.Instance.IsUpgradeItemHcOnSale()) {
			_addSuccessRateHcToCost = (int) ( ecd._hcCost * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f );
		} else {
			_addSuccessRateHcToCost = ecd._hcCost;
		}
		
		_baseValue.Text = string.Empty;
		_itemDesc.Text = string.Empty;
		_addValue.Text = string.Empty;
		
		// German text puts the item name before the upgrade word; every other language puts it
		// after.
		if( LanguageTextManager.CurSystemLang == "de" )
		{
			_itemUpgradeText.Text = LanguageTextManager.GetString( itemData._displayName ) + " " + LanguageTextManager.GetString( "IDS_UPGRADE" );
		}
		else
		{
			_itemUpgradeText.Text = LanguageTextManager.GetString( "IDS_UPGRADE" ) + " " + LanguageTextManager.GetString( itemData._displayName );
		}
		
		_itemAttIcon.Hide( true );
		_itemDefIcon.Hide( true );
		
		Transform trans = _itemCardIconAnchor.FindChild( "icon" );
		if( null != trans )
		{
			// Destroy takes effect only at the end of the frame, so the child is detached first so
			// that an "icon" lookup later in the same frame does not find it.
			trans.parent = null;
			Destroy( trans.gameObject );
		}
		
		Transform maskTrans = _itemCardIconAnchor.FindChild( "mask" );
		if( null != maskTrans )
		{
			maskTrans.parent = null;
			Destroy( maskTrans.gameObject );
		}
		
		// Only the picture is placed; an element card gets no mask.
		if( null != itemData.PicPrefab )
		{
			GameObject player = (GameObject) Instantiate( itemData.PicPrefab );
			player.transform.parent = _itemCardIconAnchor;
			player.transform.localPosition = new Vector3( 0, 0, -1 );
			player.transform.name = "icon";
			player.transform.localScale = new Vector3( 1, 1, 1 );
		}
	}
	
	/// <summary>
	/// Weapon and armour card. It reads the rarity and dragon flag, picks the matching price table,
	/// and previews the attack gain that the next forge would give.
	/// </summary>
	private void SetupItemCardEquipment()
	{
		_elementUpgradeTip.Text = string.Empty;
		
		ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		EquipAttList equipAttList = InventoryController.Instance.SelectItemInventory.EquipAttList;
		
		int rareColor = 1;
		bool isWeapon = false;
		if( _upgradeItemType == ItemData.ItemType.Weapon )
		{
			WeaponData data = (WeaponData)itemData;
			rareColor = data._rareColor;
			_isDragonEquipment = data._isDragon;
			isWeapon = true;
		}
		else
		{
			ArmorData data = (ArmorData)itemData;
			_isDragonEquipment = data._isDragon;
			rareColor = data._rareColor;
		}
		
		// Normal equipment prices come from the entry for the next forge count (forged times + 1);
		// dragon equipment uses the current forged times and also supplies its own element level.
		if(!_isDragonEquipment)
		{
			ForgeCostData costData = CraftManager.GetForgeCost( itemInventory.GetForgedTime() + 1, isWeapon );
			_elementCost = costData._elementCost;
			_itemCountText.Text = string.Empty;
			
			Cost cost = null;
			if( isWeapon )
			{
				cost = GameManager.Instance.EquipmentUpdateCostDataBase.GetCostData( itemData._level, rareColor, itemInventory.GetForgedTime() );
			}
			else
			{
				cost = GameManager.Instance.ArmorEquipmentUpdateCostDataBase.GetCostData( itemData._level, rareColor, itemInventory.GetForgedTime() );
			}
			
			if(GameManager.Instance.IsUpgradeItemScOnSale()) {
				_cost = (int) ( cost.SoftCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc + 0.5f );
			} else {
				_cost = cost.SoftCurrency;
			}
			
			_elementLevel = itemData._level;
			
			int elementHcPrice = 0;
			elementHcPrice = GameManager.Instance.GetElementHcPrice( _elementLevel );
			
			if(GameManager.Instance.IsUpgradeItemHcOnSale()) {
				_addSuccessRateHcToCost = (int) ( cost.HardCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f );
			} else {
				_addSuccessRateHcToCost = cost.HardCurrency;
			}
		}
		else
		{
			DragonEquipmentUpgradeCostData costData = GameManager.Instance.GetDragonEquipmentUpgradeCostData( itemInventory.GetForgedTime(), isWeapon );
			_itemCountText.Text = string.Empty;
			
			_elementCost = costData.ElementCost;
			
			if(GameManager.Instance.IsUpgradeItemScOnSale()) {
				_cost = (int) ( costData.Price.SoftCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc + 0.5f );
			} else {
				_cost = costData.Price.SoftCurrency;
			}
			
			_elementLevel = costData._elementLevel;
			
			int elementHcPrice = 0;
			elementHcPrice = GameManager.Instance.GetElementHcPrice( _elementLevel );
			
			if(GameManager.Instance.IsUpgradeItemHcOnSale()) {
				_addSuccessRateHcToCost = (int) ( costData.Price.HardCurrency * GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.5f );
			} else {
				_addSuccessRateHcToCost = costData.Price.HardCurrency;
			}
		}
		
		// Score shown before the upgrade; the success screen later receives both this value and
		// the new score.
		int forgeScore = itemInventory.GetScore();
		_baseValue.Text = forgeScore.ToString();
		
		int attack = 0;
		// Primary attribute gain from one forge. For example, a hit value of 100 with a forge
		// effect of 0.1 and extra attack of 5 gives 100 × 0.1 + 5 = 15, truncated to an int.
		attack = (int)(equipAttList._equipAttributes[0].HitValues * CraftManager.GetForgeEffect( itemInventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment) + CraftManager.GetForgeExtraAttack( itemInventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment));
		
		int attRange1 = 0;
		int attRange2 = 0;
		
		// Only when the next forge adds an attribute does the range get filled; otherwise both
		// bounds stay 0.
		bool hasNewAttribute = CraftManager.GetForgeHasNewAttribute( itemInventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment );
		if( hasNewAttribute )
		{
			if( isWeapon )
				CraftManager.GetWeaponUpgradeAttRange( itemData._level, _isDragonEquipment, out attRange1, out attRange2 );
			else
				CraftManager.GetArmorUpgradeAttRange( itemData._level, _isDragonEquipment, out attRange1, out attRange2 );
		}
		
		attRange1 += attack;
		attRange2 += attack;
		// With the example gain of 15 and a new-attribute range of 3 to 8, the label reads "+
		// 18-23"; with no new attribute it reads "+ 15-15".
		_addValue.Text = "+ " + attRange1.ToString() + "-" + attRange2.ToString();
		
		int level = itemData._level;
		
		// The weapon string is computed first and replaced by the armour string for armour.
		string attName = StringUtils.GetEquipmentForgeStr( level, equipAttList );
		if( !isWeapon )
			attName = StringUtils.GetArmorAttributeStr( level, equipAttList );
			
		_itemDesc.Text = attName;
		
		if( LanguageTextManager.CurSystemLang == "de" )
		{
			_itemUpgradeText.Text = LanguageTextManager.GetString( itemData._displayName ) + " " + LanguageTextManager.GetString( "IDS_UPGRADE" );
		}
		else
		{
			_itemUpgradeText.Text = LanguageTextManager.GetString( "IDS_UPGRADE" ) + " " + LanguageTextManager.GetString( itemData._displayName );
		}
		
		switch( ItemData.GetItemType( itemData ) )
		{
		case ItemData.ItemType.Weapon:
			_itemAttIcon.Hide( false );
			_itemDefIcon.Hide ( true );
			break;
		case ItemData.ItemType.Armor:
			_itemAttIcon.Hide( true );
			_itemDefIcon.Hide( false );
			break;
		default:
			break;
		}
		
		Transform trans = _itemCardIconAnchor.FindChild( "icon" );
		if( null != trans )
		{
			trans.parent = null;
			Destroy( trans.gameObject );
		}
			
		Transform maskTrans = _itemCardIconAnchor.FindChild( "mask" );
		if( null != maskTrans )
		{
			maskTrans.parent = null;
			Destroy( maskTrans.gameObject );
		}
		
		if( null != itemData.PicPrefab )
		{
			GameObject player = (GameObject) Instantiate( itemData.PicPrefab );
			player.transform.parent = _itemCardIconAnchor;
			player.transform.localPosition = new Vector3( 0, 0, -1 );
			player.transform.localScale = new Vector3( 1, 1, 1 );
			player.transform.name = "icon";
		}
		
		// The mask is tinted with the item's mask colour and placed at z −1.1, which is 0.1
		// further along negative z than the icon at −1.
		if( null != itemData.MaskPrefab )
		{
			GameObject mask = (GameObject) Instantiate( itemData.MaskPrefab );
			mask.transform.name = "mask";
			mask.transform.parent = _itemCardIconAnchor;
			mask.transform.localPosition = new Vector3( 0, 0, -1.1f );
			mask.transform.localScale = new Vector3( 1, 1, 1 );
			PackedSprite maskSprite = mask.GetComponent<PackedSprite>();
			maskSprite.Color = itemData._maskColor;
		}
	}

	private bool	_isDragonEquipment = false;
	
	/// <summary>
	/// Shows the icon for the element level set by the item card, so it must run after
	/// SetupItemCard.
	/// </summary>
	private void SetupElementCard()
	{
		ItemData elementData = null;
		elementData = GameManager.Instance.GetElementData( _elementLevel );
		
		if( _upgradeItemType == ItemData.ItemType.Element )
		{
			_elementCountText.Text = string.Empty;
		}
		else if( _upgradeItemType == ItemData.ItemType.Armor ||
				 _upgradeItemType == ItemData.ItemType.Weapon )
		{
			_elementCountText.Text = string.Empty;
		}

		Transform trans = _elementCardIconAnchor.FindChild( "icon" );
		if( null != trans )
		{
			Destroy( trans.gameObject );
			trans = null;
		}
		
		GameObject item = (GameObject) Instantiate( elementData.PicPrefab );
		item.transform.parent = _elementCardIconAnchor;
		item.transform.name = "icon";
		item.transform.localPosition = new Vector3( 0, 0, -1 );
		item.transform.localScale = new Vector3( 1, 1, 1 );
	}
	
	[@SerializeField]
	private ItemData.ItemType			_upgradeItemType;
	
	private void SetupUpgradeButton()
	{
		_upgradeButtonText.Text = LanguageTextManager.GetString( "IDS_BUTTON_UPGRADE" );
		// _cost already includes any sale discount, so the label shows the price actually charged.
		_upgradeCostText.Text = "@ " + _cost.ToString();
		
		if(GameManager.Instance.IsUpgradeItemScOnSale()) {
			// on sale
			_upgradeSaleOffBgSc.Hide( false );
			_upgradeSaleOffFlashSc.Hide( false );
			_upgradeSaleOffTextSc.Hide( false );
			// The badge shows the discount rather than the factor. For example, a factor of 0.7
			// gives 100 × (0.3 + 0.00001) = 30.001, which truncates to 30. The small addend keeps
			// a float just below 0.3 from truncating to 29.
			int precent = (int) ((100 * (1 - GameManager.Instance.LateGameConst._upgradeItemSalePercent_Sc + 0.00001f)) );

			_upgradeSaleOffTextSc.Text = precent.ToString() + "% " + LanguageTextManager.GetString("IDS_SALE_OFF");
		} else {
			_upgradeSaleOffBgSc.Hide( true );
			_upgradeSaleOffFlashSc.Hide( true );
			_upgradeSaleOffTextSc.Hide ( true );
		}
		
		_upgradeHcButtonText.Text = LanguageTextManager.GetString( "IDS_BUTTON_UPGRADE" );
		_upgradeHcCostText.Text = "#" + _addSuccessRateHcToCost.ToString();
		
		if(GameManager.Instance.IsUpgradeItemHcOnSale()) {
			// on sale
			_upgradeSaleOffBgHc.Hide( false );
			_upgradeSaleOffFlashHc.Hide( false );
			_upgradeSaleOffTextHc.Hide( false );
			int procent = (int) ((100 * (1 - GameManager.Instance.LateGameConst._upgradeItemSalePercent_Hc + 0.00001f)) );
			_upgradeSaleOffTextHc.Text = procent.ToString() + "% " + LanguageTextManager.GetString("IDS_SALE_OFF");
		} else {
			_upgradeSaleOffBgHc.Hide( true );
			_upgradeSaleOffFlashHc.Hide( true );
			_upgradeSaleOffTextHc.Hide ( true );
		}

	}
	
	/// <summary>
	/// Rates are stored as fractions and shown as whole percentages. For example, 0.35 gives 35.001
	/// and shows "35%"; the 0.001 keeps a float just under 0.35 from showing 34. Lookups use the
	/// same forge counts as the price tables.
	/// </summary>
	private void SetupSuccessDetail()
	{
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		
		if( _upgradeItemType == ItemData.ItemType.Weapon ||
			_upgradeItemType == ItemData.ItemType.Armor	)
		{
			if(!_isDragonEquipment)
			{
				int sr = (int)( CraftManager.GetForgeCost( inventory.GetForgedTime() + 1, _upgradeItemType == ItemData.ItemType.Weapon )._successRate*100+0.001f );		
				_successNumber.Text = sr.ToString() + "%";
			}
			else
			{
				bool isWeapon = false;
				if(_upgradeItemType == ItemData.ItemType.Weapon)
					isWeapon = true;
				int sr = (int)(GameManager.Instance.GetDragonEquipmentUpgradeCostData( inventory.GetForgedTime(), isWeapon).SuccessRate *100+0.001f);
				_successNumber.Text = sr.ToString() + "%";			
			}
		}
		else
		{
			ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
			ElementConstructionData ecd = CraftManager.GetElementConstructionData( itemData._nameId );	
			int sr = (int)( ecd._successRate*100+0.001f);		
			_successNumber.Text = sr.ToString() + "%";
		}
	}
	
	/// <summary>
	/// Invoked by the back button by name. It also ends a pending upgrade-fail tutorial step before
	/// leaving, and clears the showing flag, as the back key does.
	/// </summary>
	private void BackToInventory()
	{
		HomeUIController.Instance.isShowingEquipmentUpgrade = false;
		FinishTutorialUpgradeFail();
		HomeUIController.Instance.DoGoToInventory();
		
		SoundManager.Instance.PlaySoundEffect( "ui_button_back" );
		
	}
	
	/// <summary>
	/// Besides returning the answer, this updates the shortage labels and _elementToBuy. For
	/// example, holding 3 elements of the needed level when 5 are required shows "3/5" in red and
	/// sets _elementToBuy to 2.
	/// </summary>
	private bool ElementIsEnough()
	{
		int elementCount = 0;
		elementCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetElementCount( _elementLevel );
		
		if( _upgradeItemType == ItemData.ItemType.Weapon ||
			_upgradeItemType == ItemData.ItemType.Armor	)
		{
			_elementLackCountText.Text = elementCount.ToString() + "/" + _elementCost.ToString();
			if( elementCount >= _elementCost )
			{
				_elementLackDescText.Hide( true );
				_elementLackCountText.Color = Color.green;
				
				_elementToBuy = 0;
				return true;
			}
			else
			{
				_elementLackDescText.Hide( false );

				string text = LanguageTextManager.GetString( "IDS_UPGRADE_ELEMENT_PROMPT" );
				_elementLackDescText.Text = string.Format( text,( _elementCost - elementCount).ToString() );
				_elementLackDescText.Color = Color.red;
				
				_elementLackCountText.Color = Color.red;
				
				_elementToBuy = _elementCost - elementCount;
				return false;
			}
		}
		else if( _upgradeItemType == ItemData.ItemType.Element )
		{
			// Element combining reports not enough when fewer elements of this level are held than
			// the combine needs.
			_elementLackDescText.Hide( true );
			_elementLackCountText.Text = string.Empty;
			_elementCountText.Color = Color.green;
			
			_elementToBuy = 0;
			if( elementCount < _elementCost )
			{
				_elementToBuy = _elementCost - elementCount;
				return false;
			}
			return true;
		}
		
		// Any other item type reports not enough, which leaves both upgrade buttons disabled.
		return false;
	}
	
	private bool MoneyIsEnough()
	{
		int sc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
		// Holding exactly the price counts as enough.
		if( sc >= _cost )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs at most once per tutorial: it exits the tutorial step and flips both flags, so later
	/// calls skip the body.
	/// </summary>
	public void FinishTutorialUpgradeFail()
	{
		if( TutorialManager.Instance.IsTutorialUpgradeFail && !TutorialManager.Instance.IsTutorialUpgradeFailFinish )
		{
			TutorialManager.Instance.ExitTutorialUI( "upgradeFail_20" );
			TutorialManager.Instance.IsTutorialUpgradeFailFinish = true;
			TutorialManager.Instance.IsTutorialUpgradeFail = false;
		}
	}
	
	/// <summary>
	/// Applies the element check to the buttons. When elements are short, only the buy button is
	/// usable. When enough are held, both upgrade buttons are wired and enabled, except the premium
	/// one during the tutorial UI.
	/// </summary>
	private void ReCheckStates()
	{
		if( !ElementIsEnough() )
		{
			//not enough
			_buyMoreElementButton.Hide( false );
			_buyMoreElementButtonText.Hide( false );
			_buyMoreElementButton.controlIsEnabled = true;
			_buyMoreElementButton.scriptWithMethodToInvoke = this;
			_buyMoreElementButton.methodToInvoke = "BuyElement";
			_buyMoreElementButtonText.Text = LanguageTextManager.GetString( "IDS_BUTTON_BUY" );
			
			_elementHcCostText.Hide( false );
			int elementHcPrice = 0;
			elementHcPrice = GameManager.Instance.GetElementHcPrice( _elementLevel );
			// The buy price covers only the shortfall. For example, a unit price of 10 with 2
			// elements missing shows "#20".
			int totalHcPrice = elementHcPrice * _elementToBuy;
			
			_elementHcCostText.Text = "#" + totalHcPrice.ToString();
			
			// Both upgrade buttons stay disabled until BuyElement fills the shortfall and calls
			// this method again.
			_upgradeButton.controlIsEnabled = false;
			_upgradeHcButton.controlIsEnabled = false;
			
			_upgradeHcButton.scriptWithMethodToInvoke = this;
			_upgradeHcButton.methodToInvoke = "UpgradeWithHc";
		}
		else
		{
			//enough
			_buyMoreElementButton.Hide( true );
			_buyMoreElementButtonText.Hide( true );
			_buyMoreElementButton.controlIsEnabled = false;
			_elementHcCostText.Hide( true );
			
			_upgradeButton.controlIsEnabled = true;
			_upgradeButton.scriptWithMethodToInvoke = this;
			_upgradeButton.methodToInvoke = "UpgradeWithSc";
			
			_upgradeHcButton.controlIsEnabled = true;
			_upgradeHcButton.scriptWithMethodToInvoke = this;
			_upgradeHcButton.methodToInvoke = "UpgradeWithHc";

			if (TutorialManager.Instance.IsTutorialUI)
			{
				_upgradeHcButton.controlIsEnabled = false;
			}
		}
	}

	/// <summary>
	/// The showing flag is cleared before the selection check. If the selection has changed since
	/// SetupPanel, nothing is hidden, charged or rolled.
	/// </summary>
	public void Upgrade()
	{
		HomeUIController.Instance.isShowingEquipmentUpgrade = false;

		if( _upgradeItemInventory != InventoryController.Instance.SelectItemInventory )
			return;
		
		HideItems( true );

		StartCoroutine( StartUpgradeProcess() );
	}
	
	/// <summary>
	/// The outcome is resolved, and currency charged, only after the animation finishes, so
	/// _forceSuccess and the prices are read at that later point.
	/// </summary>
	public IEnumerator StartUpgradeProcess()
	{
		yield return StartCoroutine( StartUpgradeAnimation() );
		
		if( _upgradeItemType == ItemData.ItemType.Armor	||
			_upgradeItemType == ItemData.ItemType.Weapon	)
		{
			UpgradeWeaponOrArmor();
		}
		else if( _upgradeItemType == ItemData.ItemType.Element )
		{
			UpgradeElement();
		}
	}
	
	public GameObject[]	_elementIconPrefab;
	public GameObject	_dustIconPrefab;
	
	/// <summary>
	/// Combines elements of one level into the target element named by the construction data, using
	/// the construction success rate unless the premium path forces success.
	/// </summary>
	private void UpgradeElement()
	{
		ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
		
		ElementConstructionData ecd = CraftManager.GetElementConstructionData( itemData._nameId );
		string targetElementId = ecd._targetElementId;
		ElementData ed = (ElementData) GameManager.Instance.ItemDatabase[ targetElementId ];

		int level = itemData._level;
		
		bool isSuccess = false;
		if( _forceSuccess || RollUtility.IsHit( ecd._successRate ) )
		{
			isSuccess = true;
		}		
		int lv = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		// The premium path calls SubtractCurrency only. The soft path debits through the wallet
		// helper and also lowers the profile's soft currency, and it records a consume event.
		if( _forceSuccess )
		{
			GWalletHelper.SubtractCurrency( _addSuccessRateHcToCost, "DEBIT_IN_APP_PURCHASE", itemData._nameId + "Upgrade");
			PluginManager.Instance.trackUpgradeItem( true, true, false,
				_addSuccessRateHcToCost, itemData._nameId, level, _upgradeItemType );
		}
		else
		{
			GWalletHelper.SubtractSoftCurrency( _cost, "DEBIT_SC", "EW2_" + itemData._nameId + "Upgrade");
			GameManager.Instance.PlayerProfile.AddSoftCurrency( -_cost );
			PluginManager.Instance.trackScConsume("Upgrade", _cost );
			PluginManager.Instance.trackUpgradeItem( isSuccess, false, false,
				_cost, itemData._nameId, level, _upgradeItemType );
		}
		
		// The input elements are consumed on both success and failure.
		GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount( _elementLevel, -_elementCost );
		InventoryController.Instance.RefreshCountInfo();
		StoreUIController.Instance.RefreshOwnCount();
		
		GameObject icon = null;
		if( isSuccess )
		{
			if( null != ed.PicPrefab )
			{
				icon = (GameObject)Instantiate( ed.PicPrefab );
			}
		}
		else
		{
			// A failed combine shows the dust icon instead of the target element.
			icon = (GameObject) Instantiate( _dustIconPrefab );
		}
		
		if( isSuccess )
		{
			// Success adds exactly one element at the target element's level.
			GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount( ed._level, 1 );
		}
		
		// Element results carry no scores, attribute text or mask.
		EquipmentUpgradeSuccessUIController.Instance.SetupItem(
			_upgradeItemType,
			itemData._displayName,
			0,
			0,
			string.Empty,
			string.Empty,
			icon,
			null,
			false,
			isSuccess );
		
		HomeUIController.Instance.GoToEquipmentUpgradeSuccess();
	}
	
	/// <summary>
	/// Resolves a weapon or armour forge. It rolls unless forced, applies the stat gain on success,
	/// charges the matching currency, consumes elements, refreshes dependent views and opens the
	/// result screen.
	/// </summary>
	private void UpgradeWeaponOrArmor()
	{
		ItemData itemData = InventoryController.Instance.SelectItemInventory.ItemData;
		EquipAttList equipAttList = InventoryController.Instance.SelectItemInventory.EquipAttList;
		
		ItemInfo itemInfo = InventoryController.Instance.SelectItemInventory.ItemInfo;
		ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory( itemInfo );
		
		EquipAttributes new_equipAttributes = null;

		bool isWeapon = false;
		bool isDragon = false;
		switch( ItemData.GetItemType( itemData ) )
		{
		case ItemData.ItemType.Weapon:
		{
			WeaponData weaponData = (WeaponData) itemData;
			// The candidate new attribute is generated before the roll and used only if the
			// upgrade succeeds.
			new_equipAttributes = CraftManager.GenerateWeaponCraft( itemData._level, null, weaponData._isDragon );
			isDragon = weaponData._isDragon;
			isWeapon = true;
			break;
		}
		case ItemData.ItemType.Armor:
		{
			ArmorData armorData = (ArmorData) itemData;
			new_equipAttributes = CraftManager.GenerateArmorUpgradeCraft( itemData._level, armorData._isDragon );
			isDragon = armorData._isDragon;
			break;
		}
		default:
			break;
		}
		
		bool isSuccess = false;
		if( _forceSuccess )
		{
			isSuccess = true;
		}
		else
		{
			float successRate = 0.0f;
			
			if(!_isDragonEquipment)
			{
				successRate = CraftManager.GetForgeCost( itemInventory.GetForgedTime() + 1, isWeapon )._successRate;
			}
			else
			{
				DragonEquipmentUpgradeCostData costData = GameManager.Instance.GetDragonEquipmentUpgradeCostData( itemInventory.GetForgedTime(), isWeapon );
				successRate = costData.SuccessRate;
			}
			
			isSuccess = RollUtility.IsHit( successRate );
		}
		
		// A selection change since setup turns the result into a failure, although the charges
		// below still run.
		if( _upgradeItemInventory != InventoryController.Instance.SelectItemInventory )
		{
			isSuccess = false;
		}

		// Checked last, so the tutorial always succeeds even after the selection check above.
		if (TutorialManager.Instance.IsTutorialUI) {
			isSuccess = true;
		}
		
		string attDetail = string.Empty;
		// Forge count and score are captured before the attributes change, so the result screen
		// can compare old and new values and analytics record the pre-upgrade forge count.
		int itemForgeTime = itemInventory.GetForgedTime();
		int itemForgeScore = itemInventory.GetScore();
		if( isSuccess )
		{	
			float constantParam = 0.0f;
			float varyParam = 0.0f;
			constantParam = CraftManager.GetForgeEffect( itemInventory.GetForgedTime() + 1, isWeapon , _isDragonEquipment);
			varyParam = CraftManager.GetForgeExtraAttack( itemInventory.GetForgedTime() + 1, isWeapon , _isDragonEquipment);
			// The primary value grows by its own fraction and then by a flat amount. For example,
			// 100 with an effect of 0.1 and extra of 5 becomes 110, then 115.
			equipAttList._equipAttributes[ 0 ].HitValues += equipAttList._equipAttributes[ 0 ].HitValues * constantParam;
			equipAttList._equipAttributes[ 0 ].HitValues += varyParam;
			
			bool hasNewAttribute = CraftManager.GetForgeHasNewAttribute(itemInventory.GetForgedTime() + 1, isWeapon, _isDragonEquipment);
			
			float newAttributeValue = 0.0f;
			if( hasNewAttribute )
				newAttributeValue = new_equipAttributes.HitValues;
		
			// The generated parameter is always added; when the forge grants no new attribute its
			// value is 0.
			equipAttList.AddParam( new_equipAttributes.HitParames.ToString(), newAttributeValue, false );

			if( hasNewAttribute )
			{
				string temp = LanguageTextManager.GetString( CraftManager._attStr );
				attDetail = string.Format( temp, new_equipAttributes.HitValues.ToString() );
			}
		}
		
		if( _forceSuccess )
		{
			GWalletHelper.SubtractCurrency( _addSuccessRateHcToCost, "DEBIT_IN_APP_PURCHASE", itemData._nameId);
			
			PluginManager.Instance.trackHcConsume(
				PluginManager.HcSource.E_HCS_UPGRADE, //source
				itemData._nameId, //item id
				PluginManager.HcConsumeType2.upgradeEquipment, //type
				_addSuccessRateHcToCost, //cost
				itemForgeTime //item level ( forge time )
			);
			
			PluginManager.Instance.trackUpgradeItem( true, true, isDragon,
				_addSuccessRateHcToCost, itemData._nameId, itemForgeTime, _upgradeItemType );
		}
		else
		{
			GWalletHelper.SubtractSoftCurrency( _cost, "DEBIT_SC", "EW2_" + itemData._nameId);
			GameManager.Instance.PlayerProfile.AddSoftCurrency( -_cost );
			
			PluginManager.Instance.trackUpgradeItem( isSuccess, false, isDragon,
				_cost, itemData._nameId, itemForgeTime, _upgradeItemType );
			
			PluginManager.Instance.trackScConsume("Upgrade", _cost );
		}
		
		// Elements are consumed on both success and failure, as in UpgradeElement.
		GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount( _elementLevel, -_elementCost );
		InventoryController.Instance.RefreshCountInfo();
		StoreUIController.Instance.RefreshOwnCount();
		
		// Only a successful weapon upgrade triggers UpdateEquips on PlayerSimple.
		if( isWeapon && isSuccess )
		{
			PlayerSimple.Instance.UpdateEquips();
		}
		
		// The spent-currency popup appears at the button that paid.
		if( _forceSuccess )
		{
			PopupManager.Instance.ShowHcScPopup( -_addSuccessRateHcToCost, 0, _upgradeHcButton.transform.position );
		}
		else
		{
			PopupManager.Instance.ShowHcScPopup( 0, -_cost, _upgradeButton.transform.position );
		}
		
		// Read after the attribute change, so on success it reflects the new stats.
		int score = itemInventory.GetScore();
		
		string attName = StringUtils.GetEquipmentForgeStr( itemData._level, equipAttList );
		if( !isWeapon )
			attName = StringUtils.GetArmorAttributeStr( itemData._level, equipAttList );
		
		GameObject icon = null;
		if( null != itemData.PicPrefab )
		{
			icon = (GameObject)Instantiate( itemData.PicPrefab );
		}
		
		GameObject maskIcon = null;
		if( null != itemData.MaskPrefab )
		{
			maskIcon = (GameObject) Instantiate( itemData.MaskPrefab );
			PackedSprite maskSprite = maskIcon.GetComponent<PackedSprite>();
			maskSprite.Color = itemData._maskColor;
		}
		
		EquipmentUpgradeSuccessUIController.Instance.SetupItem(
			_upgradeItemType,
			itemData._displayName,
			score,
			itemForgeScore,
			attName,
			attDetail,
			icon,
			maskIcon,
			isWeapon,
			isSuccess );
		
		HomeUIController.Instance.GoToEquipmentUpgradeSuccess();
		
		// On success, counts the attributes that are not nature attributes; for weapons only, it
		// sends that count with the player level and increments UpgradeWeaponTimes.
		if(isSuccess)
		{
			int attCount = 0;
			
			foreach( EquipAttributes eq in equipAttList._equipAttributes )
			{
				if( false == eq.IsNature )
					attCount++;
			}
			
			int levelPlayer = GameManager.Instance.PlayerProfile.CurrentLevel;
			
			if( _upgradeItemType == ItemData.ItemType.Weapon )
			{
				FlurryManager.Instance.SendEvent_WeaponUpgradeSuccess( levelPlayer, attCount, itemData._nameId );
				GameManager.Instance.PlayerProfile.UpgradeWeaponTimes++;
			}
		}
	}
	
	/// <summary>
	/// Brings both card panels in, waits for them, plays the flash and waits again;
	/// StartUpgradeProcess yields on this before resolving anything.
	/// </summary>
	private IEnumerator StartUpgradeAnimation()
	{
		_itemPanel.BringIn();
		_elementPanel.BringIn();
	
		yield return new WaitForSeconds( _panelAnimationTime );
		
		_flashEffect.Play();
		
		yield return new WaitForSeconds( _flashEffectTime );
	}
	
	#endregion

	#region ButtonCallBacks
	/// <summary>
	/// Premium upgrade. It checks only premium currency against the guaranteed-upgrade price;
	/// elements were already checked when ReCheckStates enabled the button.
	/// </summary>
	public void UpgradeWithHc()
	{
		if (_blockInput)
		{
			return;
		}

		StartCoroutine(BlockInput());

		FinishTutorialUpgradeFail();
		
		if( IsHcEnough() )
		{
			// Hides the buy controls so they are not shown over the upgrade sequence.
			_buyMoreElementButton.Hide( true );
			_buyMoreElementButtonText.Hide( true );
			_buyMoreElementButton.controlIsEnabled = false;
			_elementHcCostText.Hide( true );
			
			// Read later by the outcome code after the animation, so it must be set before Upgrade
			// starts the coroutine.
			_forceSuccess = true;
			
			SoundManager.Instance.PlaySoundEffect( "ui_upgrade_flow" );
			Upgrade();
		}
		else
		{
			ShowHcNotEnough();
		}
		
		// The click sound plays whether or not the upgrade started.
		SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
	}

	/// <summary>
	/// Soft-currency upgrade with a rolled outcome; the tutorial step exits only when the upgrade
	/// actually starts.
	/// </summary>
	public void UpgradeWithSc()
	{
		if (_blockInput)
		{
			return;
		}

		StartCoroutine(BlockInput());

		FinishTutorialUpgradeFail();
		
		if( MoneyIsEnough() )
		{
			SoundManager.Instance.PlaySoundEffect( "ui_upgrade_flow" );
			
			_forceSuccess = false;
			Upgrade();

			if (TutorialManager.Instance.IsTutorialUI) {	
				TutorialManager.Instance.ExitTutorialUI("show_upgrade_70");
			}
		}
		else
		{
			ShowScNotEnough();
		}
		
		SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
	}
	
	private bool IsHcEnough()
	{
		bool result = false;
		
		int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
		// Holding exactly the price counts as enough.
		if( currentHc >= _addSuccessRateHcToCost )
		{
			result = true;	
		}
		
		return result;
	}
	
	public void ShowHcNotEnough()
	{
		// Closes any open popup first so the shortage popup is not stacked on another.
		PopupManager.Instance.Close();
		
		PopupManager.Instance.ShowHcNotEnough();
	}
	
	public void ShowScNotEnough()
	{
		PopupManager.Instance.Close();
		
		PopupManager.Instance.ShowScNotEnough();
	}
	
	/// <summary>
	/// Buys exactly the missing elements with premium currency, then refreshes the shortage state
	/// so the upgrade buttons become usable.
	/// </summary>
	public void BuyElement()
	{
		FinishTutorialUpgradeFail();
		
		int currentHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
		
		int elementHcPrice = 0;
		elementHcPrice = GameManager.Instance.GetElementHcPrice( _elementLevel );
		
		// Same total as the buy label. For example, a unit price of 10 with 2 missing costs 20; if
		// 2 are missing and 19 is held, the shortage popup is shown instead.
		int totalHcPrice = elementHcPrice * _elementToBuy;
		
		if( currentHc >= totalHcPrice )
		{
			GWalletHelper.SubtractCurrency( totalHcPrice, "DEBIT_IN_APP_PURCHASE", "Buy Element");
			GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount( _elementLevel, _elementToBuy ); 
			
			// After this call _elementToBuy is 0, so the popup and the tracking event below use
			// the total computed before the call rather than recomputing it.
			ReCheckStates();
			
			PopupManager.Instance.ShowHcScPopup( -totalHcPrice, 0, _buyMoreElementButton.transform.position );
			
			int level = GameManager.Instance.PlayerProfile.CurrentLevel;
			string id = GameManager.Instance.GetElementData( _elementLevel )._nameId;
			
			PluginManager.Instance.trackHcConsume
			(
				PluginManager.HcSource.E_HCS_UPGRADE, //source
				id, //item id
				PluginManager.HcConsumeType2.elementInUpgrade, //type
				totalHcPrice //cost
			);
		}
		else
		{
			PopupManager.Instance.Close();
			PopupManager.Instance.ShowHcNotEnough();
		}
		
		SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
	}
	
	#endregion

}
