/*
 * The items a player holds. Weapons and armour are one entry each with their own attributes;
 * drugs and elements stack by item (elements by level). Every entry has an ItemInfo whose Id is
 * unique in the inventory, which the equipment slots refer to. Saved as a list of entries with
 * their attributes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInventory
{
    private List<ItemInventory> _inventory = new List<ItemInventory>();
    private int _nextId = 0;

    public List<ItemInventory> Inventory
    {
        get { return _inventory; }
    }

    public void Reset()
    {
        _inventory.Clear();
        _nextId = 0;
    }

    /// <summary>
    /// A fresh identity, not equipped, whose Id no entry uses yet.
    /// </summary>
    public ItemInfo CreateItemInfo()
    {
        ItemInfo info = new ItemInfo();
        info.Id = _nextId++;
        info.IsEquiped = false;
        return info;
    }

    private static bool IsStackable(ItemData data)
    {
        ItemData.ItemType type = ItemData.GetItemType(data);
        return type == ItemData.ItemType.Drug || type == ItemData.ItemType.Element;
    }

    /// <summary>
    /// The entry takes a copy of info (the slots keep their own ItemInfo objects); a null info
    /// gets a new identity.
    /// </summary>
    private ItemInfo TakeItemInfo(ItemInfo info)
    {
        if (info == null || GetItemInventory(info) != null)
        {
            return CreateItemInfo();
        }
        ItemInfo copy = new ItemInfo();
        copy.Id = info.Id;
        copy.IsEquiped = info.IsEquiped;
        if (copy.Id >= _nextId)
        {
            _nextId = copy.Id + 1;
        }
        return copy;
    }

    public void AddItem(ItemData data, ItemInfo info, EquipAttList attList)
    {
        AddItem(data, info, attList, 1);
    }

    /// <summary>
    /// Stacks drugs and elements; each piece of equipment is an entry of its own, the first one
    /// taking info and the others new identities with copies of the attributes.
    /// </summary>
    public void AddItem(ItemData data, ItemInfo info, EquipAttList attList, int count)
    {
        if (data == null || count <= 0)
        {
            return;
        }
        if (IsStackable(data))
        {
            AddItem(data, info, count);
            return;
        }
        for (int i = 0; i < count; i++)
        {
            EquipAttList list = attList;
            if (i > 0 && attList != null)
            {
                list = ScriptableObject.CreateInstance<EquipAttList>();
                foreach (EquipAttributes att in attList._equipAttributes)
                {
                    list.AddParam(att.HitParames, att.HitValues, att.IsNature);
                }
            }
            _inventory.Add(new ItemInventory(data, TakeItemInfo(i == 0 ? info : null), list, 1));
        }
    }

    public void AddItem(ItemData data, ItemInfo info, int count)
    {
        if (data == null || count <= 0)
        {
            return;
        }
        if (!IsStackable(data))
        {
            AddItem(data, info, UiUtils.GetAttList(data), count);
            return;
        }
        ItemInventory stack = GetItemInventory(data);
        if (stack != null)
        {
            stack.Amount += count;
            stack.IsNew = true;
        }
        else
        {
            _inventory.Add(new ItemInventory(data, TakeItemInfo(info), null, count));
        }
    }

    public void AddItem(ItemData data, int count)
    {
        AddItem(data, null, count);
    }

    public ItemInventory GetItemInventory(ItemInfo info)
    {
        if (info == null)
        {
            return null;
        }
        foreach (ItemInventory item in _inventory)
        {
            if (item.ItemInfo.Id == info.Id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The first entry of that item, null when none is held.
    /// </summary>
    public ItemInventory GetItemInventory(ItemData data)
    {
        foreach (ItemInventory item in _inventory)
        {
            if (item.ItemData == data)
            {
                return item;
            }
        }
        return null;
    }

    public void RemoveItemInventory(ItemInfo info)
    {
        ItemInventory item = GetItemInventory(info);
        if (item != null)
        {
            _inventory.Remove(item);
        }
    }

    public bool HasItemWithId(string itemId)
    {
        foreach (ItemInventory item in _inventory)
        {
            if (item.ItemData._nameId == itemId)
            {
                return true;
            }
        }
        return false;
    }

    public int GetWeaponAndArmorCount()
    {
        int count = 0;
        foreach (ItemInventory item in _inventory)
        {
            ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
            if (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Held count of a drug by its class: 0 is the health potion, 1 the rage potion.
    /// </summary>
    public int GetDrugCount(int drugClass)
    {
        int count = 0;
        foreach (ItemInventory item in _inventory)
        {
            if (ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Drug && item.ItemData._class == drugClass)
            {
                count += item.Amount;
            }
        }
        return count;
    }

    private ItemInventory GetElementInventory(int level)
    {
        foreach (ItemInventory item in _inventory)
        {
            if (ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Element && item.ItemData._level == level)
            {
                return item;
            }
        }
        return null;
    }

    public int GetElementCount(int level)
    {
        ItemInventory item = GetElementInventory(level);
        return item == null ? 0 : item.Amount;
    }

    /// <summary>
    /// Adds (or with a negative change takes) elements of a level; a stack that runs out is
    /// removed, and the count never goes below 0.
    /// </summary>
    public void ChangeElementCount(int level, int change)
    {
        ItemInventory item = GetElementInventory(level);
        if (item == null)
        {
            if (change > 0)
            {
                AddItem(GameManager.Instance.GetElementData(level), null, change);
            }
            return;
        }
        item.Amount += change;
        if (item.Amount <= 0)
        {
            _inventory.Remove(item);
        }
    }

    /// <summary>
    /// The order of the inventory list: by kind (weapons, armour, drugs, elements), then slot
    /// (_class), then highest score first, so each category of the list is one run.
    /// </summary>
    public void Sort()
    {
        List<ItemInventory> sorted = new List<ItemInventory>(_inventory);
        _inventory.Clear();
        _inventory.AddRange(System.Linq.Enumerable.ThenByDescending(System.Linq.Enumerable.ThenBy(
            System.Linq.Enumerable.OrderBy(sorted, i => i.ItemData._type), i => i.ItemData._class), i => i.GetScore()));
    }

    /// <summary>
    /// Highest score first; the sort is stable, so equal scores keep their order.
    /// </summary>
    public void SortByScore()
    {
        List<ItemInventory> sorted = new List<ItemInventory>(_inventory);
        _inventory.Clear();
        foreach (ItemInventory item in System.Linq.Enumerable.OrderByDescending(sorted, i => i.GetScore()))
        {
            _inventory.Add(item);
        }
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveArray items = new SaveArray();
        foreach (ItemInventory item in _inventory)
        {
            SaveObject obj = new SaveObject();
            obj["ItemId"] = item.ItemData._nameId;
            obj["Amount"] = item.Amount;
            obj["IsNew"] = item.IsNew;
            SaveObject infoObj = new SaveObject();
            item.ItemInfo.Save(infoObj, document);
            obj["ItemInfo"] = infoObj;
            if (item.EquipAttList != null)
            {
                SaveArray atts = new SaveArray();
                foreach (EquipAttributes att in item.EquipAttList._equipAttributes)
                {
                    SaveObject attObj = new SaveObject();
                    attObj["Param"] = (int)att.HitParames;
                    attObj["Value"] = att.HitValues;
                    attObj["IsNature"] = att.IsNature;
                    atts.Add(attObj);
                }
                obj["Attributes"] = atts;
            }
            items.Add(obj);
        }
        saveObject["Items"] = items;
    }

    /// <summary>
    /// Entries whose item is no longer in the item tables are left out.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        if (saveObject == null || !(saveObject["Items"] is SaveArray))
        {
            return;
        }
        foreach (SaveObject obj in (SaveArray)saveObject["Items"])
        {
            ItemData data = GameManager.Instance.ItemDatabase[(string)obj["ItemId"]];
            if (data == null)
            {
                continue;
            }
            ItemInfo info = new ItemInfo();
            info.Load(obj["ItemInfo"] as SaveObject, document);
            EquipAttList attList = null;
            if (obj["Attributes"] is SaveArray)
            {
                attList = ScriptableObject.CreateInstance<EquipAttList>();
                foreach (SaveObject attObj in (SaveArray)obj["Attributes"])
                {
                    attList.AddParam((EW_HIT_PARAMS)(int)attObj["Param"], (float)attObj["Value"], (bool)attObj["IsNature"]);
                }
            }
            ItemInventory item = new ItemInventory(data, TakeItemInfo(info), attList, (int)obj["Amount"]);
            item.IsNew = (bool)obj["IsNew"];
            _inventory.Add(item);
        }
    }
}
