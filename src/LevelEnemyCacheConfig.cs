/*
 * Asset holding the enemy cache rules of the levels.
 */
using UnityEngine;

public class LevelEnemyCacheConfig : ScriptableObject
{
    public LevelCacheEnemyData[] _dataTable = new LevelCacheEnemyData[0];
}
