/*
 * Fills and shows a modal panel describing one paid store pack. ShowIAPPackDetail fills the title,
 * currency amount, bundled equipment and discount from a StoreData, brings the panel in and raises
 * the home UI's detail flag. The OK button, wired while filling, calls CloseIAPPackDetail, which
 * dismisses the panel and clears that flag. One live instance is exposed through a static field
 * set in Awake and cleared in OnDestroy. On each fill, icons are rebuilt by destroying the
 * anchor's child named "icon" and instantiating a fresh one under that name.
 */
using UnityEngine;

public class IAPPackDetailController : MonoBehaviour
{
	public UIPanel _panel;
	public UIButton _okButton;
	public PackedSprite _attIcon;
	public PackedSprite _defIcon;
	public Transform _extraItemIconAnchor;
	public SpriteText _basicValue;
	public SpriteText _maxValue;
	public SpriteText _attDescText;
	public SpriteText _extraItemCount;
	public Transform _iapItemIconAnchor;
	public SpriteText _iapCurrencyCount;
	public SpriteText _iapCurrencyExtraCount;	
	public SpriteText _iapItemCount;
	public PackedSprite _saleOffBg;
	public SpriteText _saleOffNumber;
	public SpriteText _saleOffText;
	public SpriteText _titleText;
	public SpriteText _descText;
	
	
	#region Instance
	/// <summary>
	/// Null before this component awakes and after it is destroyed; if several awake, the last one
	/// to do so is kept.
	/// </summary>
	private static IAPPackDetailController _instance = null;
    public static IAPPackDetailController Instance { get { return _instance; } }
	#endregion
	
	
	#region Mono Method
    void Awake() 
	{
        _instance = this;
    }

    void OnDestroy() 
	{
        _instance = null;
    }
	#endregion
	
	
	#region Pack Detail
	/// <summary>
	/// Fills before bringing the panel in, so it never appears showing the previous pack's values;
	/// the home UI flag stays true until CloseIAPPackDetail runs.
	/// </summary>
	public void ShowIAPPackDetail(StoreData data)
	{
		FillData(data);
		_panel.BringIn();
		HomeUIController.Instance.isShowingIAPPackDetails = true;
	}
	
	public void CloseIAPPackDetail()
	{
		_panel.Dismiss();
		HomeUIController.Instance.isShowingIAPPackDetails = false;
	}
	
	private void FillData(StoreData data)
	{
		_titleText.Text = LanguageTextManager.GetString(data._displayName);
		
		SetupIAPItem(data);
		SetupExtraItem(data);		
		SetupSaleOff(data);
		
		_okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		// The button calls the close method by its name string, so renaming CloseIAPPackDetail
		// breaks this link without a compile error.
		_okButton.scriptWithMethodToInvoke = this;
		_okButton.methodToInvoke = "CloseIAPPackDetail";
	}
	
	private void SetupIAPItem(StoreData data)
	{
		// clean up
		Transform iconTransform = _iapItemIconAnchor.FindChild("icon");
		// The old icon is found by the name "icon", which is why each new instance is renamed
		// below; Destroy takes effect at the end of the frame.
		if(null != iconTransform)
		{
			Destroy(iconTransform.gameObject);
		}
		
		GameObject icon = Instantiate(data.StoreIcon) as GameObject;
		icon.name = "icon";
		Transform trans = icon.transform;
		trans.parent = _iapItemIconAnchor;
		trans.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		
		// set value Text
		string txt = string.Empty;
	    // Gems take precedence for the label, while the shown number is the sum of both counts. If
	    // both counts are zero, txt stays empty and the currency text becomes empty.
	    if(data.IapCost._hcCount > 0)
		{
			txt = LanguageTextManager.GetString("IDS_NAME_GEMS");
		}
		else if(data.IapCost._scCount > 0)
		{
			txt = LanguageTextManager.GetString("IDS_NAME_COINS");
		}
		int count = data.IapCost._hcCount + data.IapCost._scCount;
			
		string countString = StringUtils.GetSplitNumberString(count);
		_iapCurrencyCount.Text = string.Format(txt, countString);
						
		int bonusAdd = data.IapCost._bonusAdd;
		if(bonusAdd > 0)
		{
			string bonusAddString = StringUtils.GetSplitNumberString(data.IapCost._bonusAdd);
			string bonusText = LanguageTextManager.GetString("IDS_FREE_IAP");
			_iapCurrencyExtraCount.Text = string.Format(bonusText, bonusAddString);
		}
		else
		{
			_iapCurrencyExtraCount.Text = string.Empty;
		}
	}
	
	private void SetupExtraItem(StoreData data)
	{
		// Only the first bundled item is shown, so Items needs at least one entry whose ID is in
		// the item database.
		string strId = data.Items[0].ItemID;
		ItemData itemData = GameManager.Instance.ItemDatabase[strId];
		
		ItemData.ItemType type = ItemData.GetItemType(itemData);
		// clean up
		Transform iconTransform = _extraItemIconAnchor.FindChild("icon");
		if(null != iconTransform)
		{
			Destroy(iconTransform.gameObject);
		}
		
		if( ItemData.ItemType.Weapon == type
		   || ItemData.ItemType.Armor == type)
		{
			// init again
			GameObject icon = Instantiate(itemData.PicPrefab) as GameObject;
			icon.name = "icon";
			Transform trans = icon.transform;
			
			// The mask is parented to the icon, not the anchor, so destroying the icon on the next
			// fill also removes its mask.
			GameObject iconMask = Instantiate(itemData.MaskPrefab) as GameObject;
			Transform maskTrans = iconMask.transform;
			iconMask.GetComponent<PackedSprite>().Color = itemData._maskColor;
			
			maskTrans.parent = trans;
			maskTrans.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			trans.parent = _extraItemIconAnchor;
			trans.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			
			EquipAttList list = UiUtils.GetAttList(itemData);
			
			// Weapons show the attack icon and forge text, and armor shows the defense icon and
			// attribute text; both are built from the same level and attribute list.
			if(ItemData.ItemType.Weapon == type)
			{
				_attIcon.Hide(false);
				_defIcon.Hide(true);			
				_attDescText.Text = StringUtils.GetEquipmentForgeStr(itemData._level, list);					
			}
			else
			{
				_attIcon.Hide(true);
				_defIcon.Hide(false);
				_attDescText.Text = StringUtils.GetArmorAttributeStr(itemData._level, list);
			}
			
			_basicValue.Text = UiUtils.GetStoreItemScore(itemData).ToString();
			
			_maxValue.Text = LanguageTextManager.GetString("IDS_MAX")
				+ " " + CraftManager.GetStoreItemMaxValue(itemData).ToString();
			
			_descText.Text = GameManager.Instance.GetSpecialEquipmentDesc(strId);
		}
		else 
		{
			_attIcon.Hide(true);
			_defIcon.Hide(true);
			_attDescText.Text = string.Empty;
			_basicValue.Text = string.Empty;
			_maxValue.Text = string.Empty;
			_descText.Text = string.Empty;
			
		}
		
		
	}
	
	private void SetupSaleOff(StoreData data)
	{
		if(UiUtils.IsStoreItemOnSale(data))
		{
			_saleOffBg.Hide(false);
			_saleOffNumber.Hide(false);
			// _saleOff is a fraction. The small addition stops float truncation from losing a
			// percent: 0.7 stored as 0.6999999 would give 69 on its own, but (0.6999999 + 0.0001)
			// * 100 truncates to 70, shown as "70%".
			_saleOffNumber.Text = ((int)((data._saleOff + 0.0001f)*100)).ToString() + "%";
			
			_saleOffText.Hide(false);
			_saleOffText.Text = LanguageTextManager.GetString("IDS_SALE_OFF");
		}
		else 
		{
			_saleOffBg.Hide(true);
			_saleOffNumber.Hide(true);
			_saleOffText.Hide(true);
		}
	}
	#endregion
		
	#region Mono Method
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	#endregion
}
