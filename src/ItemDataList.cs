/*
 * Asset holding item definitions, one array a kind (weapons, armours, elements and the other
 * items such as drugs); Items lists them all in that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataList : ScriptableObject
{
    public WeaponData[] _weapons = new WeaponData[0];
    public ArmorData[] _armors = new ArmorData[0];
    public ElementData[] _elements = new ElementData[0];
    public ItemData[] _items = new ItemData[0];

    public IEnumerable<ItemData> Items
    {
        get
        {
            foreach (ItemData data in _weapons) yield return data;
            foreach (ItemData data in _armors) yield return data;
            foreach (ItemData data in _elements) yield return data;
            foreach (ItemData data in _items) yield return data;
        }
    }
}
