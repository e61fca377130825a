/*
 * Asset with all boss-challenge levels and the daily hour and minute when completion counts reset.
 */
using UnityEngine;

//=====DATA CLASSES=========================================================================

public class BossRushLevelDataList : ScriptableObject
{
    public BossRushLevelData[] _levels;
    public int _refreshHour;
    public int _refreshMin;

    public BossRushLevelData[] Levels
    {
        get { return _levels; }
    }
}
