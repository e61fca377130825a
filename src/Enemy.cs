/*
 * One kind of enemy the combat scene can spawn: its data id, its prefab and whether the object
 * pool keeps released copies for reuse. EnemyManager holds the list; GameManager switches caching
 * on per level through IsEnemyNeedCache and SpawnEnemy acquires the prefab with that flag.
 */
using UnityEngine;

[System.Serializable]
public class Enemy
{
    public string _id;
    public GameObject _prefab;
    public bool _isNeedCache = false;

    public GameObject Prefab
    {
        get { return _prefab; }
    }

    /// <summary>
    /// The prefab's name, which is also the name network spawns send for this enemy.
    /// </summary>
    public string PrefabName
    {
        get { return _prefab != null ? _prefab.name : string.Empty; }
    }

    public bool IsNeedCache
    {
        get { return _isNeedCache; }
        set { _isNeedCache = value; }
    }
}
