/*
 * Asset holding what an equipment upgrade costs, a row per item level and rarity colour with
 * the coin and gem price of each forge (index = forged times).
 */
using UnityEngine;
using System;

public class EquipmentUpdateCostDataList : ScriptableObject
{
    [Serializable]
    public class EquipmentUpdateCostData
    {
        public int _level;
        public int _rareColor;
        public int[] _scCost = new int[0];
        public int[] _hcCost = new int[0];
    }

    public EquipmentUpdateCostData[] _dataTable = new EquipmentUpdateCostData[0];
}
