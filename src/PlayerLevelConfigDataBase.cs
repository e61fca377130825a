/*
 * Asset holding the player level table, indexed by level (row 0 is unused): the experience a
 * level needs, the player's HP at it and the gems a revive costs.
 */
using UnityEngine;
using System;

public class PlayerLevelConfigDataBase : ScriptableObject
{
    [Serializable]
    public class PlayerLevelConfigData
    {
        public int _xp;
        public int _hp;
        public int _reviveHcCost;
    }

    public PlayerLevelConfigData[] _dataTable = new PlayerLevelConfigData[0];
}
