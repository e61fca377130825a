/*
 * One level of a tower: ids and name string ids, difficulty ("Normal", "Hard", "Endless"),
 * floor number, the maps it plays on (the first map's scene is loaded), its time goal and
 * reward for scoring, the store offer recommended for it, and whether it is the tutorial level.
 */
using System;

[Serializable]
public class LevelData
{
    public string _levelId;
    public string _name;
    public string _towerId;
    public string _towerName;
    public string _difficulty;
    public int _floor_Id;
    public string[] _mapGroup = new string[0];
    public int _timeGoal;
    public int _reward;
    public string recommendWeaponStoreId;
    public bool _isTutorial;
}
