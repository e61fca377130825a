/*
 * Enemy rows of one EnemyDataBase keyed by id (case-insensitive); the indexer gives null for an
 * unknown id or a missing table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnemyDataManager
{
    private Dictionary<string, EnemyData> _database = new Dictionary<string, EnemyData>(StringComparer.OrdinalIgnoreCase);

    public EnemyDataManager(EnemyDataBase dataBase)
    {
        if (dataBase == null || dataBase._dataTable == null)
        {
            return;
        }
        foreach (EnemyData data in dataBase._dataTable)
        {
            if (_database.ContainsKey(data._id))
            {
                Debug.LogError("Duplicated enemy found in database: " + data._id);
                continue;
            }
            _database.Add(data._id, data);
        }
    }

    public EnemyData this[string id]
    {
        get
        {
            EnemyData data;
            if (id != null && _database.TryGetValue(id, out data))
            {
                return data;
            }
            return null;
        }
    }
}
