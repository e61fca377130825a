/*
 * Asset holding the loot group each monster rolls from when it dies.
 */
using UnityEngine;
using System;

public class MonsterLootDataBase : ScriptableObject
{
    [Serializable]
    public class MonsterLootData
    {
        public string _monsterId;
        public RollData[] _lootGroup = new RollData[0];
    }

    public MonsterLootData[] _dataTable = new MonsterLootData[0];
}
