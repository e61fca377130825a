/*
 * The levels of the level table keyed by id (case-insensitive). Levels of a tower are ordered
 * by difficulty (Normal, Hard, then Endless and others) and floor: that is the order they are
 * played and unlocked in. Answers the next level, the tutorial level, the furthest unlocked
 * level of the towers or of a dungeon, and keeps whether the endless-mode unlock message of a
 * tower was shown (in PlayerPrefs).
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelManager
{
    private const string ENDLESS_UNLOCK_SHOWED_KEY = "EndlessUnlockShowed_";

    private LevelDataBase _levelDataBase;
    private Dictionary<string, LevelData> _database = new Dictionary<string, LevelData>(StringComparer.OrdinalIgnoreCase);

    public LevelManager(LevelDataBase levelDataBase)
    {
        _levelDataBase = levelDataBase;
        foreach (LevelData data in levelDataBase._dataTable)
        {
            if (_database.ContainsKey(data._levelId))
            {
                Logger.logError(LOG_TYPE.LevelManager, "Duplicated level found in database: " + data._levelId);
                continue;
            }
            _database.Add(data._levelId, data);
        }
    }

    public LevelData this[string id]
    {
        get
        {
            LevelData data;
            if (id != null && _database.TryGetValue(id, out data))
            {
                return data;
            }
            return null;
        }
    }

    private static int DifficultyOrder(string difficulty)
    {
        switch ((difficulty ?? string.Empty).ToUpper())
        {
            case "NORMAL": return 0;
            case "HARD": return 1;
            case "ENDLESS": return 2;
            default: return 3;
        }
    }

    /// <summary>
    /// The tower's levels in play order; a stable sort, so equal keys keep the table order.
    /// </summary>
    public List<LevelData> GetSortedLevelList(string towerId)
    {
        List<LevelData> list = new List<LevelData>();
        foreach (LevelData data in _levelDataBase._dataTable)
        {
            if (string.Equals(data._towerId, towerId, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(data);
            }
        }
        List<LevelData> sorted = new List<LevelData>(System.Linq.Enumerable.ThenBy(
            System.Linq.Enumerable.OrderBy(list, l => DifficultyOrder(l._difficulty)), l => l._floor_Id));
        return sorted;
    }

    /// <summary>
    /// The level played after levelId in its tower; the last level (or an unknown id) gives
    /// levelId itself.
    /// </summary>
    public string GetNextLevel(string levelId)
    {
        LevelData level = this[levelId];
        if (level == null)
        {
            return levelId;
        }
        List<LevelData> list = GetSortedLevelList(level._towerId);
        int index = list.IndexOf(level);
        if (index >= 0 && index + 1 < list.Count)
        {
            return list[index + 1]._levelId;
        }
        return levelId;
    }

    public string GetTutorialLevel()
    {
        foreach (LevelData data in _levelDataBase._dataTable)
        {
            if (data._isTutorial)
            {
                return data._levelId;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The furthest unlocked level of the towers that are not dungeons, towers taken in their
    /// order; empty when none is unlocked.
    /// </summary>
    public string GetLastLockedLevel()
    {
        string result = string.Empty;
        List<TowerData> towers = new List<TowerData>(GameManager.Instance._towerDataBase._dataTable);
        towers.Sort((a, b) => a._index.CompareTo(b._index));
        foreach (TowerData tower in towers)
        {
            if (!tower._isDungeon)
            {
                string last = GetLastLockedLevel_Dungeon(tower._towerId);
                if (last != string.Empty)
                {
                    result = last;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The furthest unlocked level of one tower; empty when none is unlocked.
    /// </summary>
    public string GetLastLockedLevel_Dungeon(string towerId)
    {
        string result = string.Empty;
        foreach (LevelData data in GetSortedLevelList(towerId))
        {
            if (GameManager.Instance.PlayerProfile.IsLevelUnLocked(data._levelId))
            {
                result = data._levelId;
            }
        }
        return result;
    }

    /// <summary>
    /// True when levelId is the last Normal level of its tower, after which endless mode opens.
    /// </summary>
    public bool IsNormalModeLast(string levelId)
    {
        LevelData level = this[levelId];
        if (level == null || DifficultyOrder(level._difficulty) != 0)
        {
            return false;
        }
        LevelData last = null;
        foreach (LevelData data in GetSortedLevelList(level._towerId))
        {
            if (DifficultyOrder(data._difficulty) == 0)
            {
                last = data;
            }
        }
        return last == level;
    }

    public bool IsEndLessModeUnlockMessageShowed(string levelId)
    {
        return PlayerPrefs.GetInt(ENDLESS_UNLOCK_SHOWED_KEY + TowerOf(levelId), 0) == 1;
    }

    public void SetEndlessModeUnlockShowed(string levelId)
    {
        PlayerPrefs.SetInt(ENDLESS_UNLOCK_SHOWED_KEY + TowerOf(levelId), 1);
        PlayerPrefs.Save();
    }

    private string TowerOf(string levelId)
    {
        LevelData level = this[levelId];
        return level == null ? levelId : level._towerId;
    }
}
