/*
 * Asset holding the loot group of each dungeon level, keyed by the level id.
 */
using UnityEngine;
using System;

public class MapLootDataBase : ScriptableObject
{
    [Serializable]
    public class MapLootData
    {
        public string _mapId;
        public RollData[] _lootGroup = new RollData[0];
    }

    public MapLootData[] _dataTable = new MapLootData[0];
}
