/*
 * Serializable definition of one mission, stored in a MissionDataList asset and read through
 * getters. It holds the counter it tracks (Type plus the SubMissionType key), the TargetNumber to
 * reach, text keys, star levels, reward, icon, group and achievement id.
 */
using UnityEngine;

[System.Serializable]
public class MissionData {
    public string       _id;
    public MissionType  _type                   = MissionType.KillEnemy;
    public string       _subMissionType;
    /// <summary>
    /// A float, so the integer counters compared against it are converted; CollectCoins text casts
    /// it back to int.
    /// </summary>
    public float        _targetNumber           = 0;
	/// <summary>
	/// MissionManager starts a new database whenever this value changes between consecutive items.
	/// </summary>
	public int		    _group				    = 0;
    public string       _description;
    public int          _starLevel              = 0;
    public int          _finishStarLevel        = 0;
    public int          _reward                 = 0;
    public GameObject   _thumbIconPrefab        = null;
    public int          _order;
	public bool         _new                    = false;
	/// <summary>
	/// Empty or "0" means no platform achievement is reported.
	/// </summary>
	public string		_achievementId;

    public string Id { 
        get { 
            return _id; 
        } 
    }

    public MissionType Type {
        get {
            return _type;
        }
    }

    public string SubMissionType {
        get {
            return _subMissionType;
        }
    }

    public float TargetNumber {
        get {
            return _targetNumber;
        }
    }

    public string Description {
        get {
            return _description;
        }
    }

    public int StarLevel {
        get {
            return _starLevel;
        }
    }
    
    public int FinishStarLevel {
        get {
            return _finishStarLevel;
        }
    }

    public int Reward {
        get {
            return _reward;
        }
    }

    public GameObject ThumbIconPrefab {
        get {
            return _thumbIconPrefab;
        }
    }

    public int Order {
        get {
            return _order;
        }
    }

    /// <summary>
    /// The only property with a setter.
    /// </summary>
    public bool New {
        get {
            return _new;
        }
        set {
            _new = value;
        }
    }

    public string AchievementId {
        get {
            return _achievementId;
        }
    }
	
	public int Group {
		get {
			return _group;
		}
	}
}
