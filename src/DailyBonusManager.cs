/*
 * Decides on each check whether a new login streak day has been reached, using the last claim time
 * and streak count stored in the player profile. If so, it grants that day's reward, saves, and
 * asks DailyBonusUIControler to show the cards. The streak advances only after at least a day
 * since the last claim and restarts after two days or more. The instance is set in Awake or found
 * on first use.
 */
using UnityEngine;
using System;

//=====MONO=========================================================================

public class DailyBonusManager : MonoBehaviour
{
	//=====SINGLETON=========================================================================

	private static DailyBonusManager _instance = null;

	public static DailyBonusManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(DailyBonusManager)) as DailyBonusManager;

			return _instance;
		}
	}

    //=====PUBLIC VARIABLES=========================================================================

    public DailyBonusDataList _dataBase;

    //=====PUBLIC PROPERTIES=========================================================================

    public DailyBonusDataList DataList
    {
		get{ return _dataBase; }
    }
    public int DailyBonusCombo
    {
		get{ return _dailyBonusCombo; }
    }

    //=====PRIVATE VARIABLES=========================================================================

    private DateTime _lastDailyBonusTime;
    /// <summary>
    /// -1 means the profile has never claimed; otherwise it holds the current streak day, starting
    /// at 1.
    /// </summary>
    private int _dailyBonusCombo = -1;

    //=====MONO METHODS=========================================================================

    private void Awake()
    {
        _instance = this;
    }
    
    //=====PUBLIC METHODS=========================================================================

    public void CheckDailyBonus()
    {
        // Takes UTC time, the same clock whose values are stored back as the last claim time.
        DateTime t = DateTime.UtcNow;
        CheckDailyBonus(t);
    }
    
    //=====PRIVATE METHODS=========================================================================

    private bool CheckDailyBonus(DateTime now)
    {
        // Returns true when a streak day was counted; the public overload discards it. Profile
        // time and combo are copied into fields first.
        if (GameManager.Instance == null)
        {
            return false;
        }
        _lastDailyBonusTime = GameManager.Instance.PlayerProfile.LastDailyBonusTime;
        _dailyBonusCombo = GameManager.Instance.PlayerProfile.DailyBonusCombo;
            
        // First claim ever: day 1 with reward Items[0]. The profile fields change even when no UI
        // controller exists, but the reward, save and display happen only when one does.
        if (_dailyBonusCombo == -1)
        {
            _lastDailyBonusTime = now;
            GameManager.Instance.PlayerProfile.LastDailyBonusTime = now;
            GameManager.Instance.PlayerProfile.DailyBonusCombo = 1;
            _dailyBonusCombo = 1;

            if (DailyBonusUIControler.Instance != null)
            {
                var data = Instance._dataBase.Items[_dailyBonusCombo-1];
                ApplyReward(data);
                GameManager.Instance.Save();
                DailyBonusUIControler.Instance.ShowDailyBonus(_dailyBonusCombo);
            }
                
            return true;
        }
        
        // With a last claim on Mon 10:00, Tue 09:00 is 23 h and does nothing, and Tue 11:00 is 25
        // h and takes combo 3 to 4. Wed 12:00 is 50 h, which first resets to 0 and then, being
        // over a day too, counts 1.
        TimeSpan timeSpan = now - _lastDailyBonusTime;
        if (timeSpan >= TimeSpan.FromDays(2))
        {
            GameManager.Instance.PlayerProfile.DailyBonusCombo = 0;
            _dailyBonusCombo = 0;
        }
        if (timeSpan >= TimeSpan.FromDays(1))
        {
            _dailyBonusCombo++;
            GameManager.Instance.PlayerProfile.DailyBonusCombo = _dailyBonusCombo;
            // The next claim is measured from now, so it needs another full 24 h rather than a new
            // calendar day.
            _lastDailyBonusTime = now;
            GameManager.Instance.PlayerProfile.LastDailyBonusTime = now;

            if (DailyBonusUIControler.Instance != null && Instance._dataBase.Items.Length > 0)
            {
                DailyBonusData data = null;
                // Streak days past the table reuse its last entry: with 7 entries, day 3 gets
                // Items[2] and days 7, 9 or 30 get Items[6].
                if (_dailyBonusCombo >= Instance._dataBase.Items.Length)
                {
                    data = Instance._dataBase.Items[Instance._dataBase.Items.Length-1];
                }
                else if (_dailyBonusCombo>0)
                {
                    data = Instance._dataBase.Items[_dailyBonusCombo-1];
                }
                else
                {
                    data = Instance._dataBase.Items[0];
                }
                ApplyReward(data);
                GameManager.Instance.Save();
                DailyBonusUIControler.Instance.ShowDailyBonus(_dailyBonusCombo);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Grants by type: soft currency on the profile, hard currency through the wallet helper, or
    /// items looked up by _itemId and added in _amount copies. Currency grants are also tracked,
    /// and null data or an unknown item id grants nothing.
    /// </summary>
    private void ApplyReward(DailyBonusData data)
    {
        if (data == null)
        {
            return;
        }

        if (data._type == DailyBonusRewardType.SC)
        {
            GameManager.Instance.PlayerProfile.AddSoftCurrency(data._amount);
            PluginManager.Instance.trackGainSc("Daily_Bonus", data._amount);
        }
        else if (data._type == DailyBonusRewardType.HC)
        {
			GWalletHelper.AddCurrency(data._amount, "CREDIT_IN_GAME_AWARD", "Daily Bonus");
            PluginManager.Instance.trackGainHc("HC_GAME", data._amount);
        }
        else if (data._type == DailyBonusRewardType.Item)
        {
        	ItemData itemData = GameManager.Instance.ItemDatabase[data._itemId];
        	if (itemData != null)
        	{
        		GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, data._amount);
        	}
        }
    }
}
