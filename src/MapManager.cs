/*
 * The maps of every map table keyed by id (case-insensitive); null for an unknown id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MapManager
{
    /// <summary>
    /// Keys are compared ignoring case, so "Forest" and "forest" are the same map.
    /// </summary>
    private Dictionary<string, MapData> _database = new Dictionary<string, MapData>(StringComparer.OrdinalIgnoreCase);

    public MapManager(MapDataBase[] dataBases)
    {
        // A null table list leaves the manager empty, and every lookup returns null.
        if (dataBases == null)
        {
            return;
        }
        foreach (MapDataBase dataBase in dataBases)
        {
            foreach (MapData data in dataBase._dataTable)
            {
                // On a duplicate id the earliest table's entry wins; later ones are logged and
                // skipped.
                if (_database.ContainsKey(data._mapId))
                {
                    Logger.logError(LOG_TYPE.MapManager, "Duplicated map found in database: " + data._mapId);
                    continue;
                }
                _database.Add(data._mapId, data);
            }
        }
    }

    public MapData this[string id]
    {
        get
        {
            MapData data;
            // Dictionary lookups throw on a null key, so a null id is answered with null first.
            if (id != null && _database.TryGetValue(id, out data))
            {
                return data;
            }
            return null;
        }
    }
}
