/*
 * Upgrade cost rows for dragon equipment, one per element level: the element amount needed, a
 * success rate and a price, each exposed through a read-only property. The asset below keeps all
 * rows in one table.
 */
using UnityEngine;
using System;

//=====SERIALIZABLE CLASSES=========================================================================
[Serializable]
public class DragonEquipmentUpgradeCostData
{
    public int _elementLevel;
    public int _elementCost;
    public float _successRate;
    public Cost _price;

    public int ElementCost
    {
        get { return _elementCost; }
    }
    public float SuccessRate
    {
        get { return _successRate; }
    }

    public Cost Price
    {
        get { return _price; }
    }

}

//=====DATA CLASSES=========================================================================

public class DragonEquipmentUpgradeCostDataBase : ScriptableObject
{
    public DragonEquipmentUpgradeCostData[] _dataTable;
}
