/*
 * The paged list of the store, inventory, daily bonus and room screens, built on EZ GUI's
 * UIScrollList. Init makes one card from the prefab for each of count entries; the owner fills
 * a card from its data through EventFillData(card, index) and releases it through
 * EventFreeData. Cards made or re-indexed (Init, ResetListCount) are filled at the end of the
 * frame, once the owner has set EventFillData; RefreshListItems and ScrollToItemIndex fill at
 * once. GetItem(i) is the card showing entry i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageScrollList : UIScrollList
{
	public Action<IUIListObject, int> EventFillData;
	public Action<IUIListObject, int> EventFreeData;

	public bool touchScroll = true;

	private GameObject _itemPrefab = null;
	private List<IUIListObject> _items = new List<IUIListObject>();
	private List<bool> _filled = new List<bool>();
	private int _scrollIndex = 0;

	public int Count
	{
		get { return _items.Count; }
	}

	/// <summary>
	/// Index of the entry the list was last scrolled to.
	/// </summary>
	public int ScrollIndex
	{
		get { return _scrollIndex; }
	}

	public void Init(int count, GameObject itemPrefab)
	{
		ClearList(true);
		_itemPrefab = itemPrefab;
		for (int i = 0; i < count; i++)
		{
			AddCard();
		}
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= _items.Count)
		{
			return null;
		}
		return _items[index];
	}

	/// <summary>
	/// Grows or shrinks the list to count cards; every card is filled again, since the entries
	/// behind the indices may have moved.
	/// </summary>
	public void ResetListCount(int count)
	{
		while (_items.Count > count)
		{
			RemoveCard(_items.Count - 1, true);
		}
		while (_items.Count < count)
		{
			AddCard();
		}
		for (int i = 0; i < _filled.Count; i++)
		{
			_filled[i] = false;
		}
	}

	public void RefreshListItems()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			Fill(i);
		}
	}

	/// <summary>
	/// Scrolls so entry index is in view, over scrollTime seconds (0 jumps), and fills the cards.
	/// </summary>
	public void ScrollToItemIndex(int index, float scrollTime)
	{
		if (_items.Count == 0)
		{
			return;
		}
		_scrollIndex = Mathf.Clamp(index, 0, _items.Count - 1);
		float position = (_items.Count > 1) ? (float)_scrollIndex / (_items.Count - 1) : 0.0f;
		ScrollListTo(position);
		for (int i = 0; i < _items.Count; i++)
		{
			if (!_filled[i])
			{
				Fill(i);
			}
		}
	}

	public void RemoveItem(IUIListObject item, bool destroy, bool doEasing)
	{
		int index = _items.IndexOf(item);
		if (index >= 0)
		{
			RemoveCard(index, destroy);
		}
	}

	public new void ClearList(bool destroy)
	{
		while (_items.Count > 0)
		{
			RemoveCard(_items.Count - 1, destroy);
		}
		_scrollIndex = 0;
	}

	void LateUpdate()
	{
		if (EventFillData == null)
		{
			return;
		}
		for (int i = 0; i < _items.Count; i++)
		{
			if (!_filled[i])
			{
				Fill(i);
			}
		}
	}

	private void Fill(int index)
	{
		if (EventFillData == null)
		{
			return;
		}
		_filled[index] = true;
		EventFillData(_items[index], index);
	}

	private void AddCard()
	{
		GameObject card = Instantiate(_itemPrefab) as GameObject;
		card.transform.parent = transform;
		IUIListObject listObject = card.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (listObject == null)
		{
			listObject = card.AddComponent<UIListItemContainer>() as IUIListObject;
		}
		_items.Add(listObject);
		_filled.Add(false);
	}

	private void RemoveCard(int index, bool destroy)
	{
		IUIListObject item = _items[index];
		if (EventFreeData != null && _filled[index])
		{
			EventFreeData(item, index);
		}
		_items.RemoveAt(index);
		_filled.RemoveAt(index);
		if (item != null && item.gameObject != null)
		{
			if (destroy)
			{
				Destroy(item.gameObject);
			}
			else
			{
				item.gameObject.transform.parent = null;
			}
		}
	}
}
