/*
 * Static in-memory bag holding a coin count, an element count and equipment counts keyed by item
 * id. The state is shared by all callers and lives as long as the app domain; nothing here saves
 * it. It starts with 200 coins and 20 elements.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LootBag
{
    public static int _scCount = 200;
    public static int _elementCount = 20;
    public static Dictionary<string, int> _equipmentList = new Dictionary<string, int>();
    public static EquipAttributes _craftAttributes;

    public static bool _hasCraft = false;

    /// <summary>
    /// A negative count spends coins. The change is refused if it would take the total below zero,
    /// and the count is then left as it was; for example 200 + (-250) returns false.
    /// </summary>
    public static bool AddMoney(int count)
    {
        bool addSucess = false;
        if (_scCount + count >= 0)
        {
            _scCount += count;
            addSucess = true;
        }
        return addSucess;
    }

    /// <summary>
    /// Rebuilds the dictionary if it was set to null. A duplicate id raises its count by one
    /// instead of adding a new entry.
    /// </summary>
    public static void AddEquipment(string itemId)
    {
        if (_equipmentList == null)
        {
            _equipmentList = new Dictionary<string,int>();
        }
        if (_equipmentList.ContainsKey(itemId))
        {
            _equipmentList[itemId] = 1 + _equipmentList[itemId];
        }
        else
        {
            _equipmentList[itemId] = 1;
        }
    }

    /// <summary>
    /// Turns one copy of an item into one element. It fails if the id is missing or its count is
    /// zero, and a count that reaches zero stays in the dictionary.
    /// </summary>
    public static bool DeconstructEquipment(string itemId)
    {
        if (_equipmentList.ContainsKey(itemId) && _equipmentList[itemId]>=1)
        {
            _equipmentList[itemId]--;
            _elementCount++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the change only when the element total stays at or above zero.
    /// </summary>
    public static bool AddElement(int count)
    {
        if (_elementCount + count >= 0)
        {
            _elementCount += count;
            return true;
        }
        return false;
    }
}
