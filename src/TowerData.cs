/*
 * One tower of the tower select screen: id, name string id, order (_index), whether it is a
 * dungeon (unlocked by player level) and the level and previous tower its unlock text names.
 */
using System;

[Serializable]
public class TowerData
{
    public string _towerId;
    public string _towerName;
    public int _index;
    public bool _isDungeon;
    public int _unlockLevel;
    public string preTowerId;
    public string unlockDescStringId;
}
