/*
 * Reads boss-challenge level settings from a data asset and tracks per-level completions in the
 * player profile. Levels are addressed by array position, and getIndex maps a level id to its
 * stored _index. checkReset resets completion counts once the daily refresh time has passed.
 */
using UnityEngine;
using System;

public class BossRushManager : MonoBehaviour 
{
	//=====SINGLETON=========================================================================

	private static BossRushManager _instance = null;

	public static BossRushManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(BossRushManager)) as BossRushManager;

			return _instance;
		}
	}
	
    //=====PUBLIC VARIABLES=========================================================================

    public BossRushLevelDataList _levelDatas;

    //=====MONO METHODS=========================================================================

    void Awake() 
    {
    	_instance = this;
    }

	// Use this for initialization
	void Start () 
	{
	}
	
	void OnDestroy()
	{
		_instance = null;
	}

    //=====PUBLIC METHODS=========================================================================

    public string getLevelId(int index)
    {
        return _levelDatas.Levels[index]._levelId;
    }

    public int getBossTimeStep(int levelIndex, int stepIndex)
    {
        return _levelDatas._levels[levelIndex]._bossTimeStep[stepIndex];
    }

    public void checkReset()
    {
        // Uses local time. With refresh at 05:00, a last refresh at yesterday 05:00 and now at
        // 09:30 gives last < today 05:00 < now, so counts reset with today's cut time. At 04:00
        // nothing happens yet.
        DateTime lastRefreshTime = GameManager.Instance.PlayerProfile.LastBossRushRefreshTime;
        DateTime now = System.DateTime.Now;

        DateTime cutTime = new DateTime(now.Year, now.Month, now.Day, _levelDatas._refreshHour, _levelDatas._refreshMin, 0);
        if (DateTime.Compare(now, cutTime) < 0)
            cutTime = cutTime.AddDays(-1);

        if (DateTime.Compare(lastRefreshTime,cutTime) < 0 &&
            DateTime.Compare(now, cutTime) > 0 )//if (last < cut < now) reset
        {
            GameManager.Instance.PlayerProfile.resetBossRush(cutTime);
            return;
        }
    }

    void Update() 
    {
    }

    public int getFinishCount(int index)
    {
        return GameManager.Instance.PlayerProfile.getBossRushCount(index);
    }

    public void finishLevel(int index)
    {
        // When try to accumulate the count of finish Boss Rush level, by checking the remain Times
        // won't accumulate if there's no count remain
        if (getRemainTimes(index) > 0)
        {
            GameManager.Instance.PlayerProfile.addBossRushCount(index);
        }
    }

    /// <summary>
    /// Returns the level's _index field, not its array position, and -1 when no level has this id.
    /// </summary>
    public int getIndex(string id)
    {
        foreach (BossRushLevelData data in _levelDatas.Levels)
        {
            if (id == data._levelId)
            {
                return data._index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Hard currency wins whenever _rewardHc is nonzero: 0 HC and 500 SC returns 500 with isHc
    /// false.
    /// </summary>
    public int getReward(out bool isHc, int index)
    {
        BossRushLevelData data = _levelDatas.Levels[index];
        isHc = (data._rewardHc != 0);
        return (isHc) ? data._rewardHc : data._rewardSc;
    }

    public int getMaxFinishTimes(int index)
    {
        return _levelDatas.Levels[index]._maxFinishTime;
    }

    /// <summary>
    /// Max minus done, so 3 allowed and 1 finished leaves 2; finishLevel stops counting once this
    /// reaches 0.
    /// </summary>
    public int getRemainTimes(int index)
    {
        return getMaxFinishTimes(index) - getFinishCount(index);
    }

    public string getRank(int index)
    {
        return GameManager.Instance.PlayerProfile.GetLevelRank(_levelDatas.Levels[index]._levelId);
    }
}
