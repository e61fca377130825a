/*
 * Holds one group of missions twice: as the ordered list given to the constructor, which sets the
 * order of progression, and as a dictionary keyed by Id for lookups. setCurrentMission walks the
 * list to find the first mission that is not both finished and claimed, and getCurrentMission
 * returns it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Data structures for mission data used to store in a dictionary in DataBase.
/// </summary>
public class MissionDataBase : IEnumerable<MissionData> {
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	
    private Dictionary<string, MissionData> _database;

    public MissionDataBase(List<MissionData> list) {
        _database = new Dictionary<string, MissionData>();
        _missionList = list;
		_currentMission = 0;
        foreach (var item in list) {
            try {
                // Dictionary.Add throws on a repeated Id, so the first entry is kept and the error
                // logged, while the list still holds both items.
                _database.Add(item.Id, item);
            } catch {
                Debug.LogError("Duplicated item found in database: " + item._id);
            }
        }
    }
	
	public MissionData this[string id] {
        get {
            if (id == null) Debug.LogError("mission name == null");
            MissionData retval;
            if (_database.TryGetValue(id, out retval)) {
                return retval;
            } else {
                return null;
            }
        }
    }
	
	public int Count () {
		return _database.Count;	
	}
    public Dictionary<string, MissionData> Database {
        get {
            return _database;
        }
    }
    public List<MissionData> DataList {
        get {
            return _missionList;
        }
    }
    public IEnumerator<MissionData> GetEnumerator() {
        // Enumerates the dictionary values, whose order does not follow the list order.
        return _database.Values.GetEnumerator();
    }
    private List<MissionData> _missionList;
    private int _currentMission;
    public MissionData getCurrentMission() {
        return _missionList[_currentMission];
    }
    public int getCurrentMissionIndex() {
        return _currentMission;
    }
    /// <summary>
    /// Example: with three missions where the first two are finished and claimed, the loop stops at
    /// the third and the index is 2. If all three are done, the final decrement also leaves it on
    /// the last one, index 2.
    /// </summary>
    public void setCurrentMission() {
        _currentMission = 0;
        foreach (MissionData data in _missionList) {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id) && GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
                _currentMission++;
            } else {
                return;
            }
        }
        _currentMission--;
    }
    /// <summary>
    /// Counts finished missions in list order but stops right after the first finished FinishTower
    /// mission that is still unclaimed. For example, finished A, unclaimed tower B and finished C
    /// give 2.
    /// </summary>
    public int getSpecialCount() {
        int count = 0;
        foreach (MissionData data in _missionList) {
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id)) {
                count++;
                if (data.Type == MissionType.FinishTower && !GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id)) {
					return count;
				}	
            }
        }
        return count;
    }
}
