/*
 * One card of the inventory list. FillData shows an inventory item on it: its picture, its name,
 * how many the player holds for stacked items (potions, elements) or its score for equipment,
 * and whether it is equipped or new. Tapping the card selects its item, through the handler
 * FillData was given or else the inventory screen's; the selected card shows its frame. A weapon
 * or armour card's detail button opens the item detail, compared with the worn item.
 */
using System;
using UnityEngine;

public class ItemCardBoxController : MonoBehaviour
{
	public enum CardMode
	{
		INVENTORY,
	}

	public SpriteText _itemName;
	public SpriteText _itemCount;
	public SpriteText _equippedText;
	public SpriteText _newText;
	public SpriteBase _selectedFrame;
	public Transform _itemIconAnchor;
	public UIButton _button;
	public UIButton _detailButton;

	private CardMode _cardMode = CardMode.INVENTORY;
	private ItemInventory _itemInventory = null;
	private Action<ItemCardBoxController, ItemInventory> _onSelected = null;
	private bool _selected = false;

	public ItemInventory ItemInventory
	{
		get { return _itemInventory; }
	}

	public CardMode Mode
	{
		get { return _cardMode; }
	}

	public bool Selected
	{
		get { return _selected; }
		set
		{
			_selected = value;
			if (_selectedFrame != null)
			{
				_selectedFrame.Hide(!value);
			}
		}
	}

	/// <summary>
	/// onSelected gets the card and its item when the card is tapped; null leaves it to the
	/// inventory screen.
	/// </summary>
	public void FillData(CardMode mode, ItemInventory item, Action<ItemCardBoxController, ItemInventory> onSelected)
	{
		_cardMode = mode;
		_itemInventory = item;
		_onSelected = onSelected;

		ItemData data = item.ItemData;
		if (_itemName != null)
		{
			_itemName.Text = LanguageTextManager.GetString(data._displayName);
		}
		SetIcon(data);
		RefreshCountInfo();
		RefreshEquipInfo();
		if (_newText != null)
		{
			_newText.Text = item.IsNew ? LanguageTextManager.GetString("IDS_NEW") : string.Empty;
		}
		if (_button != null)
		{
			_button.scriptWithMethodToInvoke = this;
			_button.methodToInvoke = "OnTap";
		}
		if (_detailButton != null)
		{
			ItemData.ItemType type = ItemData.GetItemType(data);
			_detailButton.Hide(type != ItemData.ItemType.Weapon && type != ItemData.ItemType.Armor);
			_detailButton.scriptWithMethodToInvoke = this;
			_detailButton.methodToInvoke = "ShowDetail";
		}

		bool isSelected = (InventoryController.Instance != null && InventoryController.Instance.SelectItemInventory == item);
		Selected = isSelected;
	}

	public void RefreshEquipInfo()
	{
		if (_equippedText == null || _itemInventory == null)
		{
			return;
		}
		bool equipped = _itemInventory.ItemInfo != null && _itemInventory.ItemInfo.IsEquiped;
		_equippedText.Text = equipped ? LanguageTextManager.GetString("IDS_EQUIPPED") : string.Empty;
	}

	/// <summary>
	/// Stacked items show "x" and the amount held; equipment shows its score.
	/// </summary>
	public void RefreshCountInfo()
	{
		if (_itemCount == null || _itemInventory == null)
		{
			return;
		}
		ItemData.ItemType type = ItemData.GetItemType(_itemInventory.ItemData);
		if (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
		{
			_itemCount.Text = _itemInventory.GetScore().ToString();
		}
		else
		{
			_itemCount.Text = "x" + _itemInventory.Amount.ToString();
		}
	}

	public void OnTap()
	{
		if (_itemInventory == null)
		{
			return;
		}
		if (_onSelected != null)
		{
			_onSelected(this, _itemInventory);
		}
		else if (InventoryController.Instance != null)
		{
			InventoryController.Instance.OnItemSelected(this, _itemInventory);
		}
	}

	/// <summary>
	/// Not during the UI tutorial, as the store's detail button.
	/// </summary>
	public void ShowDetail()
	{
		if (_itemInventory == null || TutorialManager.Instance.IsTutorialUI)
		{
			return;
		}
		PluginManager.Instance.ShowAd(false);
		ItemDetailController.Instance.ShowDetail(_itemInventory.ItemData, _itemInventory.ItemInfo, ItemDetailController.ItemDetailMode.MODE_INVENTORY);
	}

	/// <summary>
	/// The picture is a new instance of the item's picture prefab, named "icon" under the anchor;
	/// the previous one is removed.
	/// </summary>
	private void SetIcon(ItemData data)
	{
		if (_itemIconAnchor == null)
		{
			return;
		}
		Transform oldIcon = _itemIconAnchor.FindChild("icon");
		if (oldIcon != null)
		{
			oldIcon.parent = null;
			Destroy(oldIcon.gameObject);
		}
		if (data.PicPrefab == null)
		{
			return;
		}
		GameObject icon = Instantiate(data.PicPrefab) as GameObject;
		icon.name = "icon";
		icon.transform.parent = _itemIconAnchor;
		icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
	}
}
