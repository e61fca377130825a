/*
 * For each level id, lists dragon-point awards keyed by rank string, separately for single-player
 * and multiplayer play. The asset below holds one such row per level in its table.
 */
using UnityEngine;
using System;

//=====SERIALIZABLE CLASSES=========================================================================

[Serializable]
public class DragonAwardPair
{
    public string _rank;
    public int _dragonPointAward;
}

[Serializable]
public class DragonLevelAwardData
{
    public string _levelID;
    public DragonAwardPair[] _singlePlayerDragonPointAwardArray;
    public DragonAwardPair[] _multiPlayerDragonPointAwardArray;
}

//=====DATA CLASSES=========================================================================

public class DragonLevelAwardDataBase : ScriptableObject
{
    public DragonLevelAwardData[] _dataTable;
}
