/*
 * Which enemies of a level keep their objects pooled: all of them, or those whose prefab name
 * is listed.
 */
using System;

[Serializable]
public class LevelCacheEnemyData
{
    public string _levelId;
    public bool _cacheAll;
    public string[] _cacheEnemyPrefabNameGroup = new string[0];
}
