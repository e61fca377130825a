/*
 * Base definition of an item of the item tables: its id and display name, kind (_type: 1 weapon,
 * 2 armour, 3 drug, 4 element) and equipment slot (_class), level, prices, and the prefabs of
 * its icon, mask, scene instance and drop. The prefabs are loaded by id when they are not set
 * (ClearItemList drops them between scenes). WeaponData and ArmorData add the equipment stats.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemData
{
    public enum ItemType
    {
        Weapon = 1,
        Armor = 2,
        Drug = 3,
        Element = 4,
        // The store pack screens name weapon stacks so; it is the weapon kind.
        STACK = Weapon,
    }

    /// <summary>
    /// Slot of an equipment item, the index in the profile's equipped array.
    /// </summary>
    public enum EquipType
    {
        Helm = 0,
        Shoulder = 1,
        Breast = 2,
        Arm = 3,
        Leg = 4,
        HandWeapon = 5,
        HeavyWeapon = 6,
        Accessory = 7,
    }

    public string _nameId;
    public string _displayName;
    public int _type;
    public int _class;
    public int _level;
    public int _buyPriceHc;
    public float _sellPrice;
    public Color _maskColor = Color.white;
    public GameObject _picPrefab;
    public GameObject _maskPrefab;
    public GameObject _instancePrefab;
    public GameObject _dropPrefab;

    public static ItemType GetItemType(ItemData data)
    {
        // An IAP offer's "0" item is no item: no kind (the store card's attribute list is empty).
        return data == null ? 0 : (ItemType)data._type;
    }

    public GameObject PicPrefab
    {
        get { return LoadPrefab(ref _picPrefab, "_pic"); }
    }

    /// <summary>
    /// The mask is a sprite that screens tint with _maskColor.
    /// </summary>
    public GameObject MaskPrefab
    {
        get
        {
            if (_maskPrefab == null)
            {
                PackedSprite mask = Resources.Load("Items/" + _nameId + "_mask", typeof(PackedSprite)) as PackedSprite;
                _maskPrefab = mask == null ? null : mask.gameObject;
            }
            return _maskPrefab;
        }
    }

    public GameObject InstancePrefab
    {
        get { return LoadPrefab(ref _instancePrefab, string.Empty); }
    }

    public GameObject DropPrefab
    {
        get { return LoadPrefab(ref _dropPrefab, "_drop"); }
    }

    private GameObject LoadPrefab(ref GameObject prefab, string suffix)
    {
        if (prefab == null)
        {
            prefab = Resources.Load("Items/" + _nameId + suffix) as GameObject;
        }
        return prefab;
    }
}
