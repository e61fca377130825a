/*
 * The combat scene's list of enemy kinds. Awake lets GameManager mark the kinds whose copies the
 * pool keeps for this level. GetEnemyWithId finds a kind by its data id, as GameManager.SpawnEnemy
 * asks, and GetEnemyWithPrefabName by the prefab name that network spawns carry.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public Enemy[] _enemies = new Enemy[0];

    void Awake()
    {
        if (GameManager.Instance == null)
        {
            return;
        }
        for (int i = 0; i < _enemies.Length; i++)
        {
            GameManager.Instance.IsEnemyNeedCache(ref _enemies[i]);
        }
    }

    /// <summary>
    /// Null when no kind has this id.
    /// </summary>
    public Enemy GetEnemyWithId(string id)
    {
        foreach (Enemy enemy in _enemies)
        {
            if (enemy != null && enemy._id == id)
            {
                return enemy;
            }
        }
        return null;
    }

    public Enemy GetEnemyWithPrefabName(string prefabName)
    {
        foreach (Enemy enemy in _enemies)
        {
            if (enemy != null && enemy.PrefabName == prefabName)
            {
                return enemy;
            }
        }
        return null;
    }
}
