/*
 * Follows what the player sets out to do around a level, for analytics: whether the level's
 * recommended item was shown and bought, entering a level (arena or not) and how the level was
 * left (finished, time up or given up). Each step is kept in Records and printed.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntentionManager
{
    private static IntentionManager _instance = null;

    public bool isCombatFinish = false;

    private bool _isArena = false;
    private bool _isBuyRecommend = false;
    private bool _isTimeUp = false;
    private bool _inCombat = false;
    private List<string> _records = new List<string>();

    public static IntentionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IntentionManager();
            }
            return _instance;
        }
    }

    public bool IsArena
    {
        get { return _isArena; }
        set { _isArena = value; }
    }

    public bool IsBuyRecommned
    {
        get { return _isBuyRecommend; }
        set { _isBuyRecommend = value; }
    }

    public bool IsTimeUp
    {
        get { return _isTimeUp; }
        set { _isTimeUp = value; }
    }

    public List<string> Records
    {
        get { return _records; }
    }

    public void onEnterLevelRecommend()
    {
        _isBuyRecommend = false;
        Record("level_recommend_show");
    }

    public void onExitLevelRecommend(string recommendItemId)
    {
        Record((_isBuyRecommend ? "level_recommend_buy:" : "level_recommend_skip:") + recommendItemId);
    }

    public void onEnterCombat()
    {
        _inCombat = true;
        isCombatFinish = false;
        _isTimeUp = false;
        Record("enter_combat:" + StageId() + (_isArena ? ":arena" : string.Empty) + (_isBuyRecommend ? ":recommended" : string.Empty));
    }

    /// <summary>
    /// Only the first call after onEnterCombat is recorded; the recommend flag is spent with it.
    /// </summary>
    public void onExitCombat()
    {
        if (!_inCombat)
        {
            return;
        }
        _inCombat = false;
        string result = isCombatFinish ? "finish" : (_isTimeUp ? "time_up" : "give_up");
        Record("exit_combat:" + StageId() + ":" + result);
        _isBuyRecommend = false;
    }

    private string StageId()
    {
        return GameManager.Instance != null ? GameManager.Instance.SelectedStageId : string.Empty;
    }

    private void Record(string intention)
    {
        _records.Add(intention);
        Debug.Log("Intention: " + intention);
    }
}
