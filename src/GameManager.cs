/*
 * Acts as the long-lived hub that the rest of the game reaches through the static Instance
 * property. Awake starts the ad, notification, wallet and social plugins, builds the lookup
 * managers from inspector-assigned tables, loads the save file into a PlayerProfile and picks
 * graphics quality from the CPU core count and GPU name. Scene flow is a small state machine:
 * GotoState only records the request, LateUpdate applies it and loads scenes in OnStateChanged,
 * and OnLevelWasLoaded then runs OnEnterState. Saving works the same deferred way, with Save
 * setting a flag that LateUpdate turns into SaveImmediately. The rest are lookups over the tables
 * for scoring, titles, towers, special equipment, sales and the coin buff.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;


using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    //////////////////////////////////////
    #region Static members
    //////////////////////////////////////
    private const int EQUIP_MAX = 10;
    /// <summary>
    /// Version tags written to the save. Only curVersion is read in the shown code, and
    /// AddCurrentVersion appends it to the saved Versions list.
    /// </summary>
    public static string VER_1 = "1";
    public static string VER_3 = "3";
    public static string VER_4 = "4";
    public static string VER_5 = "5";
    public static string VER_6 = "6";
    public static string VER_7 = "7";
    public static string VER_8 = "8";

    /// <summary>
    /// Tag recorded in _versions on every save, so the saved list holds each tag that has saved
    /// this profile at least once.
    /// </summary>
    public static string curVersion = VER_8;

    private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";

    /// <summary>
    /// Arena reward flags. _canSelfGetArenaReward is recomputed by setGetArenaRewardFlag each time
    /// a COMBAT transition is requested, and _canOtherGetArenaReward is only changed from outside
    /// through its property.
    /// </summary>
    private bool _canOtherGetArenaReward = false;
	private bool _canSelfGetArenaReward = false;

	public bool CanSelfGetArenaReward
	{
		get { return _canSelfGetArenaReward; }
		set { _canSelfGetArenaReward = value; }
	}

	public bool CanOtherGetArenaReward
	{
		get { return _canOtherGetArenaReward; }
		set { _canOtherGetArenaReward = value; }
	}

    /// <summary>
    /// Read by InstanceObject to decide whether new characters and enemies get a network component,
    /// and by OnApplicationPause to hold back resume ads during invite-based multiplayer.
    /// </summary>
    private GameMode _gameMode = GameMode.SinglePlay;

    public GameMode SelectedGameMode {
        get { return _gameMode; }
        set { _gameMode = value; }
    }
    
    /// <summary>
    /// Scene loader assigned in the inspector. OnStateChanged sends every scene switch through it,
    /// and OnLevelWasLoaded asks it whether a load is still in progress before running the
    /// enter-state logic.
    /// </summary>
    public SceneManager _sceneManager;
	private bool _backToLevelSelect = false;

	public bool BackToLevelSelect
	{
		get { return _backToLevelSelect; }
		set { _backToLevelSelect = value; }
	}

	/// <summary>
	/// Crash refund amount. Awake reads the separate "CrashHc" PlayerPrefs key, credits that amount
	/// through GWalletHelper, then zeroes the key so the refund is paid once.
	/// </summary>
	private int _crashHc = 0;
	public int CrashHc
	{
		get { return _crashHc; }
		set { _crashHc = value; }
	}

	/// <summary>
	/// Cleared while the tutorial level is being played and set again when Start goes to HOME.
	/// </summary>
	private bool _needShowPlayHaven = true;
    public bool NeedShowPlayHaven
    {
        get { return _needShowPlayHaven; }
        set { _needShowPlayHaven = value; }
    }

    private bool _firstEnterMainMenu = true;
    public bool FirstEnterMainMenu
    {
        get { return _firstEnterMainMenu; }
        set { _firstEnterMainMenu = value; }
    }
    
	private bool _needTryShowFailRecommendInStore = false;
	public bool NeedTryShowFailRecommendInStore
	{
		get { return _needTryShowFailRecommendInStore; }
		set { _needTryShowFailRecommendInStore = value; }
	}

    /// <summary>
    /// Every version tag that has saved this profile. Load clears and refills the list from the
    /// save, and Save adds curVersion before writing it back.
    /// </summary>
    private List<string> _versions = new List<string>();
    public List<string> Versions
    {
        get { return _versions; }
    }

    /// <summary>
    /// Linear search, so the list never holds curVersion twice, however many saves happen.
    /// </summary>
    private void AddCurrentVersion()
    {
        foreach (string ver in _versions)
        {
            if (ver.Equals(curVersion))
            {
                return;
            }
        }

        _versions.Add(curVersion);
    }

    /******************************************************
     * save list tool
     * ***************************************************/ 
    public void SaveList(SaveObject saveObject, List<string> list, string name)
    { 
        SaveArray arrayTmp = new SaveArray();
        foreach (string s in list)
        { 
            arrayTmp.Add(s);
        }
        saveObject[name] = arrayTmp;
    }

    public void LoadList(SaveObject saveObject, List<string> list, string name)
    {
        SaveArray arrayTmp = saveObject[name] as SaveArray;
        if (arrayTmp != null)
        {
            foreach (string s in arrayTmp)
            {
                list.Add(s);
            }
        }
    }

    private int _otherDragonPoint = 0;
    public int OtherDragpnPoint 
    { 
        get { return _otherDragonPoint; }
        set { _otherDragonPoint = value; }
    }
    
    /// <summary>
    /// Cached singleton. Awake sets it, OnDestroy clears it, and the Instance getter looks it up
    /// again whenever it is null or refers to a destroyed object.
    /// </summary>
    private static GameManager _instance = null;
    private PlayerProfile _playerProfile;

    public PlayerProfile PlayerProfile
    {
        get
        {
            return _playerProfile;
        }
    }

    /// <summary>
    /// Not owned here: forwards to the combat controller's manager, so it can only be used while a
    /// CombatController instance exists.
    /// </summary>
    public EnemyManager EnemyManager
    {
        get
        {
            return CombatController.Instance.EnemyManager;
        }
    }

    /// <summary>
    /// Enemy data for two-player games, built from _enemyDataList2. GetEnemyDataManager picks it
    /// only when the player count is exactly 2.
    /// </summary>
    public EnemyDataManager EnemyDataManager2
    {
        get
        {
            return _enemyDataManager2;
        }
    }

    public EnemyDataManager EnemyDataManager
    {
        get
        {
            return _enemyDataManager;
        }
    }
  
    #endregion

    /// <summary>
    /// Both pause-restart times are public inspector values and are not read anywhere in the shown
    /// code.
    /// </summary>
    public float _pauseRestartMinimumTime = 60; // 60s = 30 + 30(store)
    public float _developmentPauseRestartMinimumTime = 10;

    //------------------------------
    //resource
    #region Resource
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    private GameObject[] _equipmentPrefabs = new GameObject[EQUIP_MAX];

    #endregion
    #endregion

//------------------------------
    //database
    #region Database
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    private float _pauseStartTime = 0;
    /// <summary>
    /// Inspector-assigned item tables. Awake wraps them in _itemDatabase, and ClearItemList walks
    /// them directly to drop prefab references.
    /// </summary>
    public ItemDataList[] _itemDataList;
    private ItemDatabase _itemDatabase;
    
    public EnemyDataBase _enemyDataList;
    public EnemyDataBase _enemyDataList2;
    private EnemyDataManager _enemyDataManager2;
    private EnemyDataManager _enemyDataManager;
    
    public LevelDataBase _levelDataBase;
    public LevelEnemyCacheConfig _levelCacheEnemyCfg;
    /// <summary>
    /// Per-level cache rules read by IsEnemyNeedCache. While it is null, no enemy gets its cache
    /// flag set by this class.
    /// </summary>
    private LevelCacheEnemyData _currlevelCacheEnemyData = null;
    private LevelManager _levelManager;

    
    public MapDataBase[] _mapDataBaseList;
    private MapManager _mapManager;
    
	public TowerDataBase _towerDataBase;

    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////
    public ItemDatabase ItemDatabase
    {
        get { return _itemDatabase; }
    }

    public StoreDatabase StoreDatabase
    {
        get { return _itemDatabase.StoreDatabase; }
    }

    #region clear
    /// <summary>
    /// Runs only when asset bundles are enabled. The branch body is empty, so it currently has no
    /// effect.
    /// </summary>
    public void ClearEnemyList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
        }
    }

    public void ClearSoundClip()
    {
        // The null check on AppManager comes first, so these clear methods do nothing when
        // AppManager is absent.
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            SoundManager.Instance.ClearSoundClipResource();
        }
    }

    /// <summary>
    /// With bundles enabled, nulls the four prefab references on every item in every list, so later
    /// code must reload them before use. ClearResource calls this on each COMBAT and HOME
    /// transition.
    /// </summary>
    public void ClearItemList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            foreach(ItemDataList itemList in _itemDataList)
            {
                foreach (ItemData itemData in itemList.Items)
                {
                    itemData._picPrefab = null;
                    itemData._instancePrefab = null;
                    itemData._dropPrefab = null;
                    itemData._maskPrefab = null;
                }
            }
        }
    }

    /// <summary>
    /// Forwards to IAPManager only when bundles are enabled, like the other clear methods.
    /// </summary>
    public void ClearStoreDataList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            IAPManager.Instance.ClearStoreDataList();
        }

    }

    #endregion

    /// <summary>
    /// Set from outside. IsEnemyNeedCache reads it while enemies are prepared.
    /// </summary>
    public LevelCacheEnemyData CurrlevelCacheEnemyData
    {
        get { return _currlevelCacheEnemyData; }
        set { _currlevelCacheEnemyData = value; }
    }
    public LevelManager LevelManager
    {
        get { return _levelManager; }
    }

	public MapManager MapManager
	{
		get { return _mapManager; }
	}

    #endregion
    #endregion
//------------------------------
    //runtime values
    #region Combat
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    CombatConfig _combatConfig = new CombatConfig();
    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////
    public CombatConfig CombatConfig
    {
        get { return _combatConfig; }
    }
    #endregion
#endregion

//------------------------------
    //current data
#region CurrentData
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    private CurrentLvlData _currentLvlData;
    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////
    public CurrentLvlData CurLvlData
    {
        get { return _currentLvlData; }
    }
    #endregion
#endregion

//------------------------------
    //gameconst
#region GameConst
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    public GameConst _gameConst;
    /// <summary>
    /// Raw cost tables set in the inspector. Awake wraps each one in an
    /// EquipmentUpdateCostDataBase, and the properties below expose only the wrappers.
    /// </summary>
    public EquipmentUpdateCostDataList _equipmentUpdateCostDataList;
    private EquipmentUpdateCostDataBase _equipmentUpdateCostDataBase;

    public EquipmentUpdateCostDataList _armorEquipmentUpdateCostDataList;
    private EquipmentUpdateCostDataBase _armorEquipmentUpdateCostDataBase;

    /// <summary>
    /// Indexed directly by forge count in GetDragonEquipmentUpgradeCostData, one table for weapons
    /// and one for armor.
    /// </summary>
    public DragonEquipmentUpgradeCostDataBase _dragonEquipmentUpgradeDataBase;
    public DragonEquipmentUpgradeCostDataBase _dragonArmorUpgradeDataBase;
    
    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////
    public GameConst LateGameConst
    {
        get { return _gameConst; }
    }

    public EquipmentUpdateCostDataBase EquipmentUpdateCostDataBase
    {
        get { return _equipmentUpdateCostDataBase; }
    }

    public EquipmentUpdateCostDataBase ArmorEquipmentUpdateCostDataBase
    {
        get { return _armorEquipmentUpdateCostDataBase; }
    }


    /// <summary>
    /// Returns the row at position forgeTime in the weapon or armor table. A missing table or an
    /// index outside 0..Length-1 gives null instead of an exception. For example, forgeTime 0
    /// returns the first row, and forgeTime equal to the table length returns null.
    /// </summary>
    public DragonEquipmentUpgradeCostData GetDragonEquipmentUpgradeCostData(int forgeTime, bool isWeapon)
    {
        DragonEquipmentUpgradeCostData dragonEquipmentUpgradeCostData = null;
        if (isWeapon)
        {
            if ((null != _dragonEquipmentUpgradeDataBase) && (forgeTime >= 0) && (forgeTime < _dragonEquipmentUpgradeDataBase._dataTable.Length))
            {
                dragonEquipmentUpgradeCostData = _dragonEquipmentUpgradeDataBase._dataTable[forgeTime];
            }
        }
        else
        {
            if ((null != _dragonArmorUpgradeDataBase) && (forgeTime >= 0) && (forgeTime < _dragonArmorUpgradeDataBase._dataTable.Length))
            {
                dragonEquipmentUpgradeCostData = _dragonArmorUpgradeDataBase._dataTable[forgeTime];
            }
        }

        return dragonEquipmentUpgradeCostData;
    }

    /// <summary>
    /// True if any skill upgrade is available now. It is the union of the dash, block and charge
    /// checks below: the three dash upgrades are always tested, and the defense and charge upgrades
    /// only once the matching skill key is in SkillUnlock.
    /// </summary>
    public bool IsShowNewSkillUpgradeTip()
    {
        if (GetSkillNextUnlockLevel("dash_special"))
        {
            return true;
        }
        if (GetSkillNextUnlockLevel("dash_damage"))
        {
            return true;
        }
        if (GetSkillNextUnlockLevel("dash_rage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_special"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_damage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_rage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_special"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_damage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_rage"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Dash upgrades need no unlock key, unlike the block and charge checks.
    /// </summary>
    public bool IsNewDashSkillUpgradeTip()
    {
        if (GetSkillNextUnlockLevel("dash_special"))
        {
            return true;
        }
        if (GetSkillNextUnlockLevel("dash_damage"))
        {
            return true;
        }
        if (GetSkillNextUnlockLevel("dash_rage"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The &amp;&amp; short-circuits, so GetSkillNextUnlockLevel is not called for defense upgrades
    /// until the defense skill is unlocked.
    /// </summary>
    public bool IsNewBlockSkillUpgradeTip()
    {
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_special"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_damage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_rage"))
        {
            return true;
        }
        return false;
    }
    public bool IsNewChargeSkillUpgradeTip()
    {
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_special"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_damage"))
        {
            return true;
        }
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_rage"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Despite its name, returns whether the next upgrade level of upgradeKey can be bought at the
    /// player's current level. Upgrade level 4 or higher always gives false. Otherwise it finds the
    /// first row whose _attributeId equals the key and whose _index is one above the current level,
    /// and compares CurrentLevel with that row's _levelLock. Example: upgrade level 2 looks for
    /// _index 3; a _levelLock of 10 gives true from player level 10. No matching row gives false.
    /// </summary>
    public bool GetSkillNextUnlockLevel(string upgradeKey)
    {
        int currentLv = Instance.PlayerProfile.GetSkillUpgradLevel(upgradeKey);
        if (currentLv >= 4)
        {
            return false;
        }
        int next_lv = currentLv + 1;
        string upgradeId = (upgradeKey + "_" + next_lv.ToString());
        foreach (SkillUpgradeDataBase dataBase in _skillUpgradeDataBase)
        {
            foreach (SkillUpgradeData data in dataBase._dataTable)
            {
                if (upgradeKey == data._attributeId)
                {
                    if (data._index == (currentLv + 1))
                    {
                        // The first matching row decides the result, so any later duplicate rows
                        // for the same key and index are ignored.
                        if (Instance.PlayerProfile.CurrentLevel >= data._levelLock)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return false;
    }
    #endregion
#endregion

//------------------------------
    //outcome storage
    #region GamePlay
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    private float _levelPlayTime = 0;
    /// <summary>
    /// Score inputs filled in by other code during a level and cleared by ResetScoreCounter.
    /// </summary>
    private int _damageTotal = 0;
    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////
    public float LevelPlayTime
    {
        get { return _levelPlayTime; }
        set { _levelPlayTime = value; }
    }

    public int DamageTotal
    {
        get { return _damageTotal; }
        set { _damageTotal = value; }
    }
    #endregion
    #endregion

//------------------------------
    //popup message
    #region Popup message
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    string _popupMessage;
    ButtonConfig _midButtonConfig;
    ButtonConfig _closeButtonConfig;
    #endregion

    /// <summary>
    /// Stops any pending popup wait first, so only the newest message is shown if several arrive
    /// before the popup manager is ready. The string form of StartCoroutine is what lets
    /// StopCoroutine find it by name.
    /// </summary>
    public void ShowStateMessagePopup(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig = null)
    {
        StopCoroutine("WaitShowMessagePopup");
        _popupMessage = message;
        _midButtonConfig = midButtonConfig;
        _closeButtonConfig = closeButtonConfig;
        StartCoroutine("WaitShowMessagePopup");
    }

    IEnumerator WaitShowMessagePopup()
    {
        // Polls once a second until the popup manager exists and reports Started. There is no
        // timeout, so the wait lasts until that happens or this object is destroyed.
        while (StateMessagePopupManager.Instance == null || !StateMessagePopupManager.Instance.Started)
        {
            yield return new WaitForSeconds(1);
        }        
        StateMessagePopupManager.Instance.ShowGeneralPopup(_popupMessage, _midButtonConfig, _closeButtonConfig);
    }
    #endregion

//------------------------------
    //heap
    #region GotGameData
    //////////////////////////////////////
    #region variables
    //////////////////////////////////////
    private DeviceInfo _deviceInfo;
    /// <summary>
    /// Highest combo in the current level. CountFinalScore multiplies it by GSPerComboIncrease, and
    /// ResetScoreCounter sets it back to 0.
    /// </summary>
    private int _maxComboHit = 0;
    #endregion

    //////////////////////////////////////
    #region properties
    //////////////////////////////////////

    public void PlayerIsHit()
    {
    }

    /// <summary>
    /// Compares the exact string "Endless", while the SelectedStageId setter uppercases before
    /// comparing, so the two can disagree on differently cased data.
    /// </summary>
    public bool IsEndlessLevel()
    {
        return LevelManager[SelectedStageId]._difficulty == "Endless";
    }

    /// <summary>
    /// _deviceInfo.isHighResolution is set in Awake when the screen is wider than 1000 pixels or
    /// the machine name contains "standalone".
    /// </summary>
    public float GetFovFactor()
    {
        return _deviceInfo.isHighResolution ? _gameConst.FovFactorForHightRes : _gameConst.FovFactorForLowRes;
    }

    public int GetDeviceLevel()
    {
        return _deviceInfo.DeviceLevel;
    }

    public int GetShadowLevel()
    {
        return _deviceInfo.shadowLevel;
    }

    public int MaxComboHit
    {
        get { return _maxComboHit; }
        set { _maxComboHit = value; }
    }

    /// <summary>
    /// Zeroes the three score inputs so CountFinalScore only counts the next level.
    /// </summary>
    public void ResetScoreCounter()
    {
        MaxComboHit = 0;
        LevelPlayTime = 0;
        DamageTotal = 0;
    }

    /// <summary>
    /// Splits the level result into time, combo, level and combat parts, sums them into totalScore
    /// (never below 0), and ranks the total as a percentage of the best possible score. Loop count
    /// multiplies the time and level parts but not the combo or combat parts. It reads CurLvlData
    /// and LateGameConst, so the level must be selected through SelectedStageId first.
    /// </summary>
    public void CountFinalScore(out int timeScore, out int combatScore, out int lvlScore, out int comboScore, out int totalScore, out string rank, out int lvlPassTime)
    {
        totalScore = 0;
        int curScore = 0;
        // The time part is the time goal minus the time spent beyond a grace share of the goal,
        // times points per second. Example: goal 100, GSFullTimeScore 0.5 and play time 80 give
        // (int)(100 - (80 - 50)) = 70 seconds, times GSPerSecond. A level with no time goal scores
        // 0 here.
        if (CurLvlData.CurrentLevelData._timeGoal > 0)
        {
            curScore = ((int)(CurLvlData.CurrentLevelData._timeGoal - (LevelPlayTime - (CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSFullTimeScore)))) * LateGameConst.GSPerSecond;
        }

        // Overtime can push the time part below zero, so it is clamped to 0 before the loop
        // multiplier is applied.
        if (curScore < 0)
        { 
            curScore = 0;
        }

        // Loop count is 0 outside loop-based endless levels, and the parts are then left
        // unmultiplied. A count of 2 doubles them.
        if (CurLvlData.CurrentLoopCount > 0 )
        { 
            curScore = curScore * CurLvlData.CurrentLoopCount;
        }

        timeScore = curScore;
        totalScore += curScore;

        curScore = MaxComboHit * LateGameConst.GSPerComboIncrease;
        comboScore = curScore;
        totalScore += curScore;

        curScore = CurLvlData.CurrentLevelData._reward;
        if (CurLvlData.CurrentLoopCount > 0)
        {
            curScore = curScore * CurLvlData.CurrentLoopCount;
        }
        lvlScore = curScore;
        totalScore += curScore;

        // DamageTotal times GSPerHitReduce is added as it is, so the sign of that constant decides
        // whether damage taken raises or lowers the total.
        curScore = DamageTotal * LateGameConst.GSPerHitReduce;
        combatScore = curScore;
        totalScore += curScore;

        // Only the final sum is clamped. A negative combat part can still cancel out positive
        // parts before this point.
        if (totalScore < 0)
        {
            totalScore = 0;
        }

        lvlPassTime = (int)LevelPlayTime;

        // Best possible score: the level reward, the full combo bonus and the whole time goal at
        // GSPerSecond, with the reward and time terms scaled by the loop count when it is above 0.
        // Example: reward 500, GSMaxComboCount 50 at 10 points, goal 100 at 10 points and no loops
        // give 500 + 500 + 1000 = 2000.
        int maxScore;
        if (CurLvlData.CurrentLoopCount > 0)
        {
            maxScore = CurLvlData.CurrentLevelData._reward * CurLvlData.CurrentLoopCount + LateGameConst.GSMaxComboCount * LateGameConst.GSPerComboIncrease
            + CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSPerSecond * CurLvlData.CurrentLoopCount;
        }
        else
        {
            maxScore = CurLvlData.CurrentLevelData._reward + LateGameConst.GSMaxComboCount * LateGameConst.GSPerComboIncrease
            + CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSPerSecond;
        }
        // totalScore is a percentage of maxScore. Each threshold is tested with a strict
        // greater-than, from the highest rank down, so a ratio exactly on a threshold falls to the
        // next lower rank. If maxScore is 0, a positive total gives infinity and the top rank,
        // while a zero total gives NaN, which fails every test and gets GS_RANK_6.
        float ratio = ((float)totalScore / (float)maxScore) * 100;
        if (ratio > LateGameConst.GS_SSS_STANDARD)
        {
            rank = LateGameConst.GS_RANK_1;
        }
        else if (ratio > LateGameConst.GS_SS_STANDARD)
        {
            rank = LateGameConst.GS_RANK_2;
        }
        else if (ratio > LateGameConst.GS_S_STANDARD)
        {
            rank = LateGameConst.GS_RANK_3;
        }
        else if (ratio > LateGameConst.GS_A_STANDARD)
        {
            rank = LateGameConst.GS_RANK_4;
        }
        else if (ratio > LateGameConst.GS_B_STANDARD)
        {
            rank = LateGameConst.GS_RANK_5;
        }
        else
        {
            rank = LateGameConst.GS_RANK_6;
        }

        // The breakdown is written only while the debug console is active, and the outputs above
        // do not depend on it.
        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("Time Score = " + timeScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Combat score = " + combatScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Level score = " + lvlScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Combo score = " + comboScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Total score = " + totalScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("rank = " + rank.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("level pass time = " + lvlPassTime.ToString(), EW_OUTPUT_TYPE.SCORE);
        }
    }

    #endregion
    #endregion

	// Initialization
	#region Initialization
		//////////////////////////////
		#region Monobehaviour functions
		//////////////////////////////

		private State _currentState = State.INTRO;
		/// <summary>
		/// INTRO until the first applied transition. _previousState is set only when LateUpdate
		/// applies a change, and BackToPreviousState reads it.
		/// </summary>
		public State CurrentState { get { return _currentState; } }
		private State _previousState;
		public State PreviousState { get { return _previousState; } }
		private State _nextState;
		/// <summary>
		/// Set together with _nextState by GotoState and consumed in LateUpdate, so a state request
		/// takes effect at the end of the frame. A second request in the same frame replaces the
		/// first.
		/// </summary>
		private bool _changeState;
		/// <summary>
		/// Set by Save and cleared by LateUpdate when it calls SaveImmediately, so many Save calls
		/// in one frame write once.
		/// </summary>
		private bool _savePending;
		private bool _dontSave;
		/// <summary>
		/// Subscribers are told after OnEnterState's own handling, once the new state's scene has
		/// finished loading.
		/// </summary>
		public Action<State> EventOnEnterState;
		private string[] addScenes;

        /// <summary>
        /// Only stored and returned by its property in this class.
        /// </summary>
        private int _gCInviteState = 0;
	    public int GCInviteState
	    {
	        get { return _gCInviteState; }
	        set { _gCInviteState = value; }
	    }

        private bool _isSinglePlayer;
        private bool _isDungeon;
        private string _selectedStageId;
        private string _selectedTowerId;
        private bool _fromMultiPlayer;
        private bool _gotoInventory;
        private bool _gotoStore;
        private bool _gotoLevelSelect;
        private bool _gotoLobby;
        private bool _gotoGCLobby;
        private bool _gotoTowerSelect;
        private bool _gotoSkill;
        private bool _gotoOption;
        private bool _gotoDragonTitle;

        public bool IsSinglePlayer
        {
            get { return _isSinglePlayer; }
            set { _isSinglePlayer = value; }
        }

        public bool IsDungeon
        {
            get { return _isDungeon; }
        }

        /// <summary>
        /// Setting a stage also loads its LevelData into CurLvlData and sets the dungeon and
        /// endless fields. The id must exist in LevelManager, and LevelManager must already be
        /// built, which Awake does before Start sets the first stage.
        /// </summary>
        public string SelectedStageId
        {
            get { return _selectedStageId; }
            set
            {
                _selectedStageId = value;
                LevelData levelData = Instance.LevelManager[_selectedStageId];
                CurLvlData.CurrentLevelData = levelData;
                // Endless levels mark the stage as a dungeon. Towers dungeon_04 and dungeon_05 get
                // no endless scaling and loop count 0. Other endless levels take their scaling row
                // from the endless table and use floor minus one as the loop count: floor 3 gives
                // 2 loops, which scale scores and enemy stats in CountFinalScore and
                // GetCurrentEndlessInfo.
                if (levelData._difficulty.ToUpper() == "ENDLESS")
                {
                    _isDungeon = true;
                    if (levelData._towerId == "dungeon_04" || levelData._towerId == "dungeon_05")
                    {
                        CurLvlData.CurrentEndlessData = null;
                        CurLvlData.CurrentLoopCount = 0;
                    }
                    else
                    {
                        CurLvlData.CurrentEndlessData = GetEndLessLevelData(_selectedStageId);
                        CurLvlData.CurrentLoopCount = levelData._floor_Id - 1;
                    }
                }
                else
                {
                    _isDungeon = false;
                    CurLvlData.CurrentEndlessData = null;
                    CurLvlData.CurrentLoopCount = 0;
                }
            }
        }

        public string SelectedTowerId
        {
            get { return _selectedTowerId; }
            set { _selectedTowerId = value; }
        }

        public bool FromMultiPlayer
        {
            get { return _fromMultiPlayer; }
            set { _fromMultiPlayer = value; }
        }

        public bool GoToInventory
        {
            get { return _gotoInventory; }
            set { _gotoInventory = value; }
        }

        public bool GoToStore
        {
            get { return _gotoStore; }
            set { _gotoStore = value; }
        }

        public bool GoToLevelSelect
        {
            get { return _gotoLevelSelect; }
            set { _gotoLevelSelect = value; }
        }

        public bool GoToLobby
        {
            get { return _gotoLobby; }
            set { _gotoLobby = value; }
        }

        public bool GoToGCLobby
        {
            get { return _gotoGCLobby; }
            set { _gotoGCLobby = value; }
        }

        public bool GotoTowerSelect
        {
            get { return _gotoTowerSelect; }
            set { _gotoTowerSelect = value; }
        }

        public bool GoToSkill
        {
            get { return _gotoSkill; }
            set { _gotoSkill = value; }
        }

        public bool GoToOption
        {
            get { return _gotoOption; }
            set { _gotoOption = value; }
        }

        public bool GoToDratonTitle
        {
            get { return _gotoDragonTitle; }
            set { _gotoDragonTitle = value; }
        }

        /// <summary>
        /// Adds the item with exactly three attribute pairs read from indices 0 to 2, so both
        /// arrays need at least three entries. An unknown item id adds nothing.
        /// </summary>
        public void cheatAddItemToInventory(string itemId, string[] paramType, float[] paramValue)
        {
            ItemData itemData = ItemDatabase[itemId];
            if (itemData != null)
            {
                EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
                for (int i = 0; i < 3; i++)
                {
                    attList.AddParam(paramType[i], paramValue[i], true);
                }
                PlayerProfile.PlayerInventory.AddItem(itemData, null, attList);
            }
        }

		/// <summary>
		/// Unity overloads the bool conversion, so !_instance also catches an instance that was
		/// destroyed but not yet cleared. In either case the getter searches the scene again, and
		/// the result is null if no GameManager exists.
		/// </summary>
		public static GameManager Instance
		{
			get
			{
				if (_instance == null || !_instance)
					_instance = (GameManager)FindObjectOfType(typeof(GameManager));
				return _instance;
			}
		}

        /// <summary>
        /// Writes the save before the singleton is cleared. SaveImmediately returns false without
        /// writing if the profile is already null or DontSave is set.
        /// </summary>
        public void OnDestroy()
        {
            SaveImmediately();
            _instance = null;
        }

        /// <summary>
        /// Unlocks every level (with the value 1 passed to UnlockLevel) and every tower in the
        /// tables. Nothing is written to disk until the next save.
        /// </summary>
        public void CheatUnlockAllLevel()
        {
            foreach (LevelData level in _levelDataBase._dataTable)
            {
                _playerProfile.UnlockLevel(level._levelId, 1);
            }
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                _playerProfile.UnlockTower(tower._towerId);
            }

        }

        /// <summary>
        /// Case-insensitive match on the level id. The first match wins, and null is returned when
        /// there is none.
        /// </summary>
        public EndlessData GetEndLessLevelData(string levelId)
        {
            EndlessData result = null;
            foreach (EndlessData data in _endlessDataTable._dataTable)
            {
                if (data._levelId.ToUpper() == levelId.ToUpper())
                {
                    result = data;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Drops the item, level and profile references before destroying the object. Because
        /// _playerProfile is now null, the save in OnDestroy returns without writing.
        /// </summary>
        public void CheatCrash()
        {
            _itemDatabase = null;
            _levelManager = null;
            _playerProfile = null;

            DestroyImmediate(this.gameObject);
        }


		public int LodLevel {
    	    get { return _lodLevel; }
    	}
        /// <summary>
        /// Callback for the notification prompt shown in Awake, which passes this method's name to
        /// the alert. The code must parse as an integer or Convert.ToInt32 throws. -1 turns
        /// notifications on and -2 off, both saving the choice under "AndroidNotifications" and
        /// logging it as an analytics event, while -3 and any other value change nothing.
        /// </summary>
        void onNotificationAlert(string info) {
            Debug.Log("Unity: customCallback: " + info);
            int result = Convert.ToInt32(info);
            if (result == -1) {
                Debug.Log("Positive!");
                ANotificationManager.SetEnabled(true);
                PlayerPrefs.SetString("AndroidNotifications", "true");
                PlayerPrefs.Save();

                AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "true");
            } else if (result == -2) {
                Debug.Log("Negative!");
                ANotificationManager.SetEnabled(false);
                PlayerPrefs.SetString("AndroidNotifications", "false");
                PlayerPrefs.Save();
                AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "false");
            } else if (result == -3) {
                Debug.Log("Neutral!");
            }
        }

        /// <summary>
        /// Maps the quality tier chosen in Awake to a label: tiers 0 and 1 are "low_end", and 2 and
        /// above are "high_end".
        /// </summary>
        public string DeviceLevel {
            get {
                if (_lodLevel < 2) {
                    return "low_end";
                }
                return "high_end";
            }
        }

        /// <summary>
        /// Start-up order matters here. The ad and notification plugins are started first.
        /// _instance is set before the managers are built, the managers before Load() fills the
        /// profile, and the profile before the crash refund and the device checks. The coin buff
        /// times are parsed before the coroutine that uses them starts.
        /// </summary>
        public void Awake()
        {
			AJavaTools.Init();
			AJavaTools.Util.VerifySignature();
			
			// Initalize Mobile App Tracking
			AStats.MobileAppTracking.Init();

            // Initialize Ad Controller Manager
            AAds.Init();

			// Initialize Tapjoy
			AAds.Tapjoy.Init(name, "640x100");
			// EQUIP_MAX is 10 here, so the banner padding is a tenth of the screen width. The GGN
			// button and the other banner below use the same value.
			AAds.Tapjoy.SetPadding(0, 0, Screen.width / EQUIP_MAX, 0);

            // Initialize PlayHaven
            AAds.PlayHaven.Init(this.name);

            // Initialize ChartBoost
            AAds.ChartBoost.Init();

			// Initalize custom
			AAds.Custom.Init("vipViewBenefits", name, "vipvb" , string.Empty);
			// These custom keys must match the keys onCustomTap tests, because taps come back
			// tagged with them.
			AAds.Custom.Init("vipFreeZenmetorCredits", name, "vipfreeglucredits", string.Empty);
			AAds.Custom.Init("goVip", name, "govipoff", "govipon");

            // Initialize Push Notifications
			bool value = false;
			// On first launch a missing preference counts as enabled. On later launches only a
			// stored "true" enables notifications, and anything else disables them.
			if (AJavaTools.Util.IsFirstLaunch()) {
				if (PlayerPrefs.GetString("AndroidNotifications", "true").Equals("true")) {
					value = true;
				}
			} else {
				if (PlayerPrefs.GetString("AndroidNotifications").Equals("true")) {
					value = true;
				} else {
					value = false;
				}
			}

			ANotificationManager.Init(String.Empty);
            ANotificationManager.SetEnabled(value);

			// Show User Notificaitons prompt on first launch
			if (AJavaTools.Util.IsFirstLaunch()) {
            	AJavaTools.UI.ShowAlert(name, "onNotificationAlert", LanguageTextManager.GetString("IDS_NOTIFICATIONS"), LanguageTextManager.GetString("IDS_NOTIFICATION_TEXT"), LanguageTextManager.GetString("IDS_BUTTON_OK"), LanguageTextManager.GetString("IDS_BUTTON_NO"), String.Empty);
			}

            // Initialize GWallet
            GWalletHelper.SetupPrestitial("prestital", "benefits", "bronze", "silver", "gold", "platinum");
            GWalletHelper.SetupGGN("ggnbuttonoff", "ggnbadge", "ggnbutton");
            GWalletHelper.SetupGGNButton((Screen.width / EQUIP_MAX), (Screen.width / EQUIP_MAX), 85);
            GWalletHelper.SetupGGNBadge((Screen.width / 25), (Screen.width / 25), 51);
            gameObject.AddComponent<GWalletHelper>();

			// Initialize Amazon Ads (if needed)
			string buildType = AJavaTools.Properties.GetBuildType();
			// This extra banner is set up only for the build type it names, with the same
			// tenth-of-width padding.
			if (buildType == "amazon") {
				AAds.Amazon.Init("600x90");
				AAds.Amazon.SetPadding(0, 0, Screen.width / EQUIP_MAX, 0);
			}

            Application.targetFrameRate = 60;

			_playerWithDual = true;
			// Set here so that Instance, used by the SelectedStageId setter and other managers,
			// returns this object without a scene search from this point on.
			_instance = this;
            // Copies download settings from GameConst into PlayerPrefs and saves, so other code
            // can read them from preferences without a reference to this object.
            PlayerPrefs.SetString("_versionUrl", _gameConst._versionUrl);
            PlayerPrefs.SetInt("_useVersionUrl", _gameConst._useVersionUrl ? 1 : 0);
            PlayerPrefs.SetString("_bundleS3Url", _gameConst._bundleS3Url);
            PlayerPrefs.SetString("_bundleCDNUrl", _gameConst._bundleCDNUrl);
            PlayerPrefs.SetInt("_useS3WhenCdnFail", _gameConst._useS3WhenCdnFail ? 1 : 0);
            PlayerPrefs.Save();

            _itemDatabase = new ItemDatabase(_itemDataList);
            _enemyDataManager = new EnemyDataManager(_enemyDataList);
            _enemyDataManager2 = new EnemyDataManager(_enemyDataList2);
            _levelManager = new LevelManager(_levelDataBase);
            _mapManager = new MapManager(_mapDataBaseList);
            // The profile must exist before Load, because Load(SaveObject, SaveDocument) fills it
            // in place rather than creating it.
            _playerProfile = new PlayerProfile(_equipmentPrefabs, _levelTable);
            _currentLvlData = new CurrentLvlData();
            _equipmentUpdateCostDataBase = new EquipmentUpdateCostDataBase(_equipmentUpdateCostDataList);
            _armorEquipmentUpdateCostDataBase = new EquipmentUpdateCostDataBase(_armorEquipmentUpdateCostDataList);

            // Loads the save file, or starts a new game from _initialGameSave if no file is found.
            Load();

			// A positive stored amount is credited once, then the key is reset and saved so a
			// restart does not pay it again.
			int hc = PlayerPrefs.GetInt("CrashHc", 0);
			if (hc > 0)
			{
                GWalletHelper.AddCurrency(hc, "CREDIT_IN_GAME_AWARD", "Refund for crash");
				PlayerPrefs.SetInt("CrashHc", 0);
				PlayerPrefs.Save();
			}
            
			string deviceName = DeviceNameChecker.GetMachineName();
			// This settings-based level is overwritten by _lodLevel further down, so only the CPU
			// and GPU checks decide the final device level.
			int deviceLevel = DeviceNameChecker.GetDeviceLevelFromSetting(_lodSettings);

			// More than two cores gives the highest shader cap, 2x antialiasing and tier 4.
			// Exactly two cores gives a middle cap and tier 3. Single-core devices get the lowest
			// cap with no antialiasing, and the GPU name then chooses tier 2 for the listed names
			// or tier 0 for any other.
			if (SystemInfo.processorCount > 2)
			{
				Shader.globalMaximumLOD = 550;
				QualitySettings.antiAliasing = 2;
				_lodLevel = 4;
			}
			else if (SystemInfo.processorCount == 2)
			{
				Shader.globalMaximumLOD = 450;
				QualitySettings.antiAliasing = 2;
				_lodLevel = 3;
			}
			else 
			{
				Debug.Log ("SystemInfo.graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
				switch (SystemInfo.graphicsDeviceName)
				{
				case "PowerVR SGX 543":
				case "Mali-400 MP":
				case "Adreno 205":
				case "Adreno (TM) 220":
				case "Adreno 220":
                case "ULP GeForce":
                case "NVIDIA Tegra":
                case "NVIDIA Tegra 3":
					Shader.globalMaximumLOD = 250;
					QualitySettings.antiAliasing = 0;
					_lodLevel = 2;
					break;
				default:
					Shader.globalMaximumLOD = 250;
					QualitySettings.antiAliasing = 0;
					_lodLevel = 0;
					break;
				}
			}
			Debug.Log ("QualitySettings.antiAliasing: " + QualitySettings.antiAliasing);
			Debug.Log ("Shader.globalMaximumLOD: " + Shader.globalMaximumLOD);
			Debug.Log ("_lodLevel: " + _lodLevel);
			// From here on, the device level used for the effect toggle and _deviceInfo is the
			// tier picked above.
			deviceLevel = _lodLevel;

			if (Debug.isDebugBuild)
			{
				Debug.Log("Device:" + deviceName + "   Level:" +deviceLevel);
			}
            if (Screen.width > 1000 || deviceName.Contains("standalone"))
            {
                Debug.Log("isHighResolution is set to true for core = " + SystemInfo.processorCount);
                _deviceInfo.isHighResolution = true;
            }
            else
            {
                Debug.Log("isHighResolution is set to false for core = " + SystemInfo.processorCount);
                _deviceInfo.isHighResolution = false;
            }
            // Shadow level is always 0, so GetShadowLevel returns 0 after Awake.
            _deviceInfo.shadowLevel = 0;
			_deviceInfo.DeviceLevel = deviceLevel;
            Debug.Log("_deviceInfo.shadowLevel: " + _deviceInfo.shadowLevel);
            // The blade slide effect is on when the device tier reaches GameConst's threshold. A
            // threshold of 3, for example, enables it on dual-core and larger devices.
            BladeSlide.isEffectOn = (deviceLevel >= _gameConst.BladeSlideEnableLevel);

			// Only this build type counts toward the full-screen ad on launch; OnApplicationPause
			// applies the same rule on resume.
			if ("google" == AJavaTools.Properties.GetBuildType()) {
				showFeaturedApp();
			}
			// Asks the Tapjoy plugin for the balance and then clears it. The reply is handled in
			// onTapjoyPointsReceived.
			AAds.Tapjoy.GetPoints();
			AAds.Tapjoy.ClearPoints();

			//////Google Game Center
			if (Social.Active != null) {
	            if (!Social.localUser.authenticated) {
	                Social.localUser.Authenticate((success) => {
	                    if (success) {
	                        Debug.Log("SocialPlatform Authentication successful");
	                    } else {
	                        Debug.Log("SocialPlatform Authentication failed");
	                    }
	                });
	            }

			 }

            // Buff times are parsed once here, so later changes to the time strings in GameConst
            // take effect only after a restart. The coroutine rechecks the buff every second while
            // this object lives.
            forceDoubleCoin = false;
            InitCoinBuff();
            StartCoroutine(UpdateCoinBuff());
        }

        
        /// <summary>
        /// Exactly two players use the second enemy table. Any other count, including 0 or more
        /// than 2, falls back to the single-player table.
        /// </summary>
        public EnemyDataManager GetEnemyDataManager(int playerCount)
        {
            if (playerCount == 1)
            {
                return _enemyDataManager;
            }
            else if (playerCount == 2)
            {
                return _enemyDataManager2;
            }
            else
            {
                return _enemyDataManager;
            }
        }

		/**
		 * Gets the current player count
		 */
		public int GetPlayerCount()
		{
            // Outside multiplayer the count is always 1. In multiplayer it is the count recorded
            // when the level started, so a player leaving mid-level does not change which enemy
            // table is used.
            if (NetworkManager.Instance.IsMultiplayerEnabled)
			{
				return NetworkManager.Instance.PlayerCountStartLevel;
			}
			return 1;
		}
        
        /// <summary>
        /// Only ever sets the flag to true. It never clears a flag already set, and with no cache
        /// data it just returns the enemy's current value. With _cacheAll every enemy is cached;
        /// otherwise an enemy whose PrefabName is in the group list is cached.
        /// </summary>
        public bool IsEnemyNeedCache(ref Enemy enemy)
        {
            if (CurrlevelCacheEnemyData != null)
            {
                if (CurrlevelCacheEnemyData._cacheAll)
                {
                    enemy.IsNeedCache = true;
                }
                else
                {
                    for (int i = 0; i < CurrlevelCacheEnemyData._cacheEnemyPrefabNameGroup.Length; i++)
                    {
                        if (CurrlevelCacheEnemyData._cacheEnemyPrefabNameGroup[i].Equals(enemy.PrefabName))
                        {
                            enemy.IsNeedCache = true;
                        }
                    }
                }
            }
            return enemy.IsNeedCache;
        }
        
        /// <summary>
        /// Takes the prefab from EnemyManager but the stats from the table matching the player
        /// count. It returns null when the id has no stats, before anything is taken from the pool.
        /// The pooled object is returned at once, while attributes, arrow, health bar and name are
        /// attached later in OnBind.
        /// </summary>
        public GameObject SpawnEnemy(string _id, Vector3 pos, Quaternion rotation)
        {
            Enemy targetEnemy = EnemyManager.GetEnemyWithId(_id);
            EnemyDataManager enemyDataManager = GetEnemyDataManager(GetPlayerCount());
            EnemyData data = enemyDataManager[_id];

            if (data == null)
            {
                Logger.logError(LOG_TYPE.GameManager, "SpawnEnemy:" + _id);
                return null;
            }

            GameObject newGameobj = GameObjectPool.Instance.Acquire(targetEnemy.Prefab, pos, rotation, targetEnemy._isNeedCache);
            
            IObjectEW ewObj = newGameobj.GetComponent<IObjectEW>();
            // A network-synced enemy in multiplayer gets its setup through the "OnRPCBind" RPC
            // sent to all peers, so each client binds its own copy. Otherwise the setup runs
            // locally in the OnBind coroutine.
            if(NetworkManager.Instance.IsMultiplayerEnabled && ewObj.IsNetworkSyncEnabled)
            {
                ewObj.SendRPC("OnRPCBind", RPCMode.All, _id);
            }
            else
            {
                StartCoroutine(OnBind(newGameobj, _id));
            }

            return newGameobj;
        }

        /// <summary>
        /// Builds a fresh AttributeList from the enemy data, then spawns the controller with it and
        /// attaches an arrow, a health bar and, for elites, a name label, all taken from pools. It
        /// repeats the data lookup, so a missing id ends the coroutine without touching the object.
        /// </summary>
        public IEnumerator OnBind(GameObject go, string _id)
        {
            EnemyDataManager enemyDataManager = GetEnemyDataManager(GetPlayerCount());
            EnemyData data = enemyDataManager[_id];

            if (data == null)
            {
                Logger.logError(LOG_TYPE.GameManager, "SpawnEnemy:" + _id);
                yield break;
            }
            
            AttributeList attributeList = ScriptableObject.CreateInstance<AttributeList>();
            attributeList.name = _id + "_AttributeList";
            attributeList.setData(data);

            
            ActionController controller = go.GetComponent<ActionController>();
            // The rest of the setup runs one frame later, after the controller is fetched and
            // before Spawn is called.
            yield return null;//Important!!!

            bool isElite = false;
            // Both checks are case-sensitive substring tests on the data's type string: a type
            // containing "elite" marks an elite, and one containing "_N" selects the
            // normal-texture variant.
            if (data._type.Contains("elite"))
            {
                isElite = true;
            }

            bool isUseNormalTex = false;
            if (data._type.Contains("_N"))
            {
                isUseNormalTex = true;
            }
            controller.IsElite = isElite;
            controller.IsUseNormalTex = isUseNormalTex;
            controller.Spawn(attributeList, _id);
            // set arrow
            if (!_id.Contains("Boss_d4_dragon"))
            {
                GameObject arrowPrefab = ArrowManager.Instance.ArrowUp;
                GameObject arrowObj = GameObjectPool.Instance.AcquireLocal(arrowPrefab, Vector3.zero, Quaternion.identity);
                Arrow arrow = arrowObj.GetComponent<Arrow>();
                arrow.PlayerTransform = CombatController.Instance.Player.transform;
                controller.SetArrow(arrow);
            }
            // set blood bar
            int bloorBarId = isElite ? 1 : 0;
            if (CombatController.Instance.IsDragonLevel())
            {
                if (_id.Contains("Boss_d4_dragon"))
                {
                    bloorBarId = 3;
                }
                else if (_id.Contains("Dragon_crystal"))
                {
                    bloorBarId = 2;
                }
            }
            GameObject bloorBarPrefab = BloodBarManager.Instance.GetBloodBar(bloorBarId);
            GameObject bloorBarObj = GameObjectPool.Instance.AcquireLocal(bloorBarPrefab, Vector3.zero, Quaternion.identity);
            EZBloodBar bloorBar = bloorBarObj.GetComponent<EZBloodBar>();
            controller.SetBloodBar(bloorBar);
            // Bars flagged as dragon bars are moved under the HUD's dragon bar parent instead of
            // following the enemy.
            if (bloorBar._dragonBloodBar)
            {
                bloorBar.SetHudParent(CombatController.Instance._hud._dragonBloodBar);
            }
            // set name if characher is elite
            if (isElite && !_id.Contains("Boss_d4_dragon"))
            {
                GameObject monsterNameObj = GameObjectPool.Instance.AcquireLocal(MonsterNameManager.Instance.GetNamePrefab(), Vector3.zero, Quaternion.identity);
                MonsterName monsterName = monsterNameObj.GetComponent<MonsterName>();
                monsterName.SetName(LanguageTextManager.GetString(data._name));
                controller.SetMonsterName(monsterName);
            }
        }

        public GameObject InstanceObjectLocal(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject newGameObj = Instantiate(prefab, position, rotation) as GameObject;
            return newGameObj;
        }

        /// <summary>
        /// Unlike InstanceObjectLocal, in multiplayer this also registers characters and enemies
        /// with NetworkManager under the prefab's name. Other object types, and all objects in
        /// single play, stay local.
        /// </summary>
        public GameObject InstanceObject(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject newGameObj = Instantiate(prefab, position, rotation) as GameObject;

            IObjectEW ewObj = newGameObj.GetComponent<IObjectEW>();
            if (SelectedGameMode == GameMode.Multiplay && ewObj)
            {
                if (ewObj.ObjectType == EW_OBJECT_TYPE.OBJ_CHARACTER || ewObj.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
                {
                    NetworkManager.Instance.BindNetworkComponent(newGameObj, prefab.name, position, rotation);
                }
            }
            
            return newGameObj;
        }
        
        /**
         * timer: destory objet after seconds timer
         */
        public void DestoryObject(GameObject obj, float timer)
        {
            Destroy(obj, timer);
        }

        public void DestoryObject(GameObject obj)
        {
            DestoryObject(obj, 0);
        }

        /// <summary>
        /// Runs as a coroutine and resumes one frame after Awake. It then sets the default tower
        /// and stage and sends the player to HOME or to the tutorial level.
        /// </summary>
        public IEnumerator Start() 
		{
			yield return null;

            FlurryManager.Instance.SendEvent_enterpointScene_loaded();
			// Makes the first scene switch use the full loading screen. OnStateChanged clears the
			// flag after that first switch.
			_isFirstLoading = true;
			SelectedTowerId = "tower_01";
			SelectedStageId = "tower_01_level_01_normal";

            
            // A player who finished the tutorial level goes to HOME, and to the inventory first if
            // the UI tutorial is not done. Otherwise the tutorial level starts in single play with
            // this device not acting as the network server.
            if (TutorialManager.Instance.IsTutorialLevelFinish)
            {
                TutorialManager.Instance.IsTutorialLevel = false;
                
                if (!TutorialManager.Instance.IsTutorialUIFInish)
                {
                    TutorialManager.Instance.IsTutorialUI = true;
                    GameManager.Instance.GoToInventory = true;
                }
                GameManager.Instance.GotoState(GameManager.State.HOME);
                FlurryManager.Instance.SendEvent_mainmenu();
                GameManager.Instance.NeedShowPlayHaven = true;
            }
            else
            {
                GameManager.Instance.NeedShowPlayHaven = false;
                IsSinglePlayer = true;

                if (NetworkManager.Instance)
                {
                    NetworkManager.Instance._isServer = false;
                }

                TutorialManager.Instance.IsTutorialLevel = true;
                SelectedStageId = LevelManager.GetTutorialLevel();
                GameManager.Instance.GotoState(GameManager.State.COMBAT);
            }

            GameCenterBinding.authenticateLocalPlayer();

            // Hard currency still held in the profile is moved into the wallet helper's local
            // balance and cleared from the profile, so it is transferred only once.
            if (PlayerProfile._currentHardCurrency > 0)
            { 
                GWalletHelper.LocalHardCurrency = PlayerProfile._currentHardCurrency;
                PlayerProfile._currentHardCurrency = 0;
            }
        }

	    private bool _isFirstLoading;

        /// <summary>
        /// Scene loads that happen while SceneManager is still in its loading sequence are ignored,
        /// so OnEnterState runs once the scene manager has finished, not for each intermediate
        /// scene.
        /// </summary>
        public void OnLevelWasLoaded(int level)
        {
            //not in the syncing process
            if (!_sceneManager.IsLoadingScene())
            {
                OnEnterState(_currentState);
            }
        }
        #endregion

        /// <summary>
        /// The state change is applied before any pending save, so a save requested by
        /// GotoState(COMBAT) is written in the same frame the transition is applied.
        /// </summary>
        void LateUpdate()
        {
            if (_changeState)
            {
                _changeState = false;
                _previousState = _currentState;
                _currentState = _nextState;
                OnStateChanged(_currentState);
            }

            if (_savePending)
            {
                _savePending = false;
                SaveImmediately();
            }
        }

		/// <summary>
		/// Going to the background saves at once, since the app may not be resumed. On resume the
		/// same build-type rule for the featured ad applies, the Tapjoy balance is checked again,
		/// and the launch ad may be shown.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
            if (!pause)
            {
                string buildType = AJavaTools.Properties.GetBuildType();
                if (buildType == "google") {
                    showFeaturedApp();
                }
                AAds.Tapjoy.GetPoints();
                AAds.Tapjoy.ClearPoints();
            }
            if (pause)
            {
                SaveImmediately();
            }
            else 
            {
                    // Resume ads are shown only after intro and both tutorials are done, and not
                    // during an in-app purchase. They are also withheld while on HOME in multiplay
                    // using the invite connection mode, where all three conditions below must hold
                    // together to block them.
                    if (CurrentState != State.INTRO
                        && TutorialManager.Instance.IsTutorialLevelFinish
                        && TutorialManager.Instance.IsTutorialUIFInish
                        && !IAPManager.Instance._isPurchaseTransactionning)
                    {
                        // multiplay fool_proof
                        if (CurrentState != State.HOME 
                            || NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE
                            || SelectedGameMode != GameMode.Multiplay)
                        {
                            PluginManager.Instance.ShowPlayHaven_LaunchGame();
							CheckTapjoyPoint();
                        }
                    }
            }
        }

        /**
         * May overwrite current state change
         */
        public void GotoState(State state)
        {
            if (_currentState != state)
            {
                _nextState = state;
                _changeState = true;
                if (state == State.COMBAT)
                {
                    // Must run before the combat scene loads, while _selectedStageId still names
                    // the stage being entered.
                    setGetArenaRewardFlag();

                    // save the game to prevent the block message when enter game
                    Save();

                    // FlurryACA:
                    if (IntentionManager.Instance != null)
                    {
                        IntentionManager.Instance.onEnterCombat();
                    }
                }

            }

            if (state == State.INTRO)
            {
                if (PluginManager.Instance != null)
                {
                    PluginManager.Instance.ShowAd(false);
                }
            }
        }

        /// <summary>
        /// A stage found in the boss-rush list allows the arena reward only while it has remaining
        /// tries above 0. Any other stage, where getIndex gives a negative index, never allows it.
        /// </summary>
        private void setGetArenaRewardFlag()
        {
            // set flag whether can get arena reward
            int indexInArena = BossRushManager.Instance.getIndex(_selectedStageId);
            if (indexInArena >= 0)
            {
				_canSelfGetArenaReward = BossRushManager.Instance.getRemainTimes(indexInArena) > 0; 
                // FlurryACA:
                if (IntentionManager.Instance != null)
                {
                    IntentionManager.Instance.IsArena = true;
                }
            }
            else
            {
                // FlurryACA:
                if (IntentionManager.Instance != null)
                {
                    IntentionManager.Instance.IsArena = false;
                }
				_canSelfGetArenaReward = false;
            }
        }

        /**
         * Always change state
         */        
        public void GotoState(State state, bool force)
        {
            _nextState = state;
            _changeState = true;

            if (state == State.INTRO)
            {
                if (PluginManager.Instance != null)
                {
                    PluginManager.Instance.ShowAd(false);
                }
            }
        }

        /// <summary>
        /// Runs before every COMBAT and HOME scene switch. The profile's actions and materials are
        /// cleared, and the enemy, item, sound and store clears run only when bundles are enabled.
        /// </summary>
        public void ClearResource()
        {
            Instance.PlayerProfile.ClearAction();

            if(MaterialManager.Instance != null)
            {
                MaterialManager.Instance.Clear();
            }
            Instance.ClearEnemyList();

            Instance.ClearItemList();

            Instance.ClearSoundClip();
            Instance.ClearStoreDataList();
        }

        /**
         * Handles the state change
         */
        void OnStateChanged(State state)
        {
            switch (state)
            {
                case State.INTRO:
                    break;
                case State.COMBAT:
                    // With no stage chosen the transition stops here. The state has still changed,
                    // but no scene loads and no resources are cleared.
                    if (SelectedStageId == null)
                    {
                        return;
                    }

                    ClearResource();


				    // Resolves each map id in the level's map group through MapManager. The first
				    // map's scene becomes the main scene, with "combatScene" loaded alongside it,
				    // so every level needs at least one map.
				    _combatConfig._level = LevelManager[SelectedStageId];
				    int mapCount = _combatConfig._level._mapGroup.Length;
				    _combatConfig._map = new MapData[mapCount];
				    for (int i = 0; i < mapCount; i++)
				    {
				        _combatConfig._map[i] = MapManager[_combatConfig._level._mapGroup[i]];
				    }

                    addScenes = new string[1];
                    addScenes[0] = "combatScene";

				    string nextSceneName = _combatConfig._map[0]._sceneId;
                    // The very first switch after start-up uses the full loading screen. Later
                    // combat loads use the quick one and later home loads use the menu one.
                    if (_isFirstLoading)
                    {
                        _isFirstLoading = false;
                        _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, nextSceneName, addScenes); 
                    }
                    else
                    {
                        _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, nextSceneName, addScenes);
                    }
                    break;
                case State.HOME:
                    ClearResource();
                    if (_isFirstLoading)
                    {
                        _isFirstLoading = false;
                        _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "WorldMap_first_playable"); 
                    }
                    else
                    {
                        _sceneManager.GotoScene(SceneManager.LoadingIndication.MENU_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "WorldMap_first_playable");
                    }
                    break;
            }
        }

        /*
         * Initiate stuff from the state.
         * Note: Careful not to do about hierarchy stuff, as some will be initiated after the loading scene is loaded.
         */
        void OnEnterState(State state)
        {
            switch (state)
            {
                case State.INTRO:
                    break;
                case State.HOME:
                    SoundManager.Instance.PlayBGM("map_full.mp3", 0.5f);
                    break;
                case State.COMBAT:
                    TutorialManager.Instance.IsTutorialUI = false;
                    break;
            }
            if (EventOnEnterState != null) EventOnEnterState(state);
        }

        /**
         * Reverts back to previous state
         */
        void BackToPreviousState()
        {
            GotoState(_previousState);            
        }

        /// <summary>
        /// The save file lives in the app's files folder under a fixed name. Load reads it, and
        /// SaveImmediately and SaveToICloud write it.
        /// </summary>
        static string SaveFilePath
		{
			get { return Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "savegame"); }
		}

        [ContextMenu("New Game")]
        public void NewGame()
        {
            SaveDocument document = _initialGameSave.Document;
            Load(document.Root, document);
			
			_firstInstallVersion = GetUserInfo.GetCurrentVersionString();
        }

        /// <summary>
        /// Save() should be called when game state needs to be saved eventually.
        /// <para>Note: It is not guaranteed to save immediately.The data is saved sometime between 
        /// the end of the frame and the application quit, excluding the period of the wait for network connection. 
        /// Call SaveImmediately() if it needs to ensure the save is done.</para>
        /// </summary>
        public void Save()
        {
            _savePending = true;
        }

        public bool DontSave
        {
            get { return _dontSave; }
            set { _dontSave = value; }
        }

        /// <summary>
        /// SaveImmediately() will save all game states right away.
        /// </summary>
        [ContextMenu("Save Game")]
        public bool SaveImmediately()
        {
			if (_playerProfile == null)
			{
				return false;
			}

            if (_dontSave)
            {
                return false;
            }

            SaveDocument document = new SaveDocument();
            // Version is always written as 0. Changes to the save layout are tracked through the
            // saved Versions list instead.
            document.Version = 0;
            Save(document.Root, document);

            if (document.Save(SaveFilePath))
            {
				AJavaTools.Backup.DataChanged();

                if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                {
                    ConsoleManager.Instance.OutputToConsole("save success", EW_OUTPUT_TYPE.SAVE);
                }
                return true;
            }
            
            if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
            {
                ConsoleManager.Instance.OutputToConsole("save fail", EW_OUTPUT_TYPE.SAVE);
            }
            return false;
        }

        /// <summary>
        /// Runs the same serialize-and-write steps to the same file as SaveImmediately but skips
        /// the null-profile check, so it needs an existing profile. Only the console messages
        /// differ.
        /// </summary>
        public bool SaveToICloud()
        {
            if(_dontSave)
            {
                return false;
            }

            SaveDocument document = new SaveDocument();
            document.Version = 0;
            Save(document.Root, document);

            if (document.Save(SaveFilePath))
            {
                AJavaTools.Backup.DataChanged();

                if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                {
                    ConsoleManager.Instance.OutputToConsole("icloud save success", EW_OUTPUT_TYPE.SAVE);
                }
                return true;
            }
            else
            {
                if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                {
                    ConsoleManager.Instance.OutputToConsole("icoud save fail", EW_OUTPUT_TYPE.SAVE);
                }
                return false;
            }
        }

        /// <summary>
        /// Load() will load the save file. It will start a new game if there is no save file.
        /// </summary>
        /// <returns>true if load game, false if start new game.</returns>
        [ContextMenu("Load Save Game")]
        public bool Load()
        {
            SaveDocument document = SaveDocument.Load(SaveFilePath);
            if (document != null)
            {
                Load(document.Root, document);
                return true;
            }
            else
            {
                NewGame();
                return false;
            }
        }

        /// <summary>
        /// Writes the install version, the version list (after adding curVersion), the profile and
        /// the tutorial progress, each under its own key. Load expects the same keys.
        /// </summary>
        protected void Save(SaveObject saveObject, SaveDocument document)
        {
			saveObject["firstInstallVersion"] = _firstInstallVersion;

            AddCurrentVersion();
            SaveList(saveObject, _versions, "Versions");

            SaveObject playerProfileObj = new SaveObject();
            _playerProfile.Save(playerProfileObj, document);
            saveObject[SAVE_TAG_PLAYER_PROFILE] = playerProfileObj;

            SaveObject tutorialObj = new SaveObject();
            TutorialManager.Save(tutorialObj, document);
            saveObject["Tutorial"] = tutorialObj;
        }

        protected void Load(SaveObject saveObject, SaveDocument document)
        {
			// An older save without this key keeps the current value: the field default, or the
			// value NewGame just set.
			if (saveObject["firstInstallVersion"] != null) {
				_firstInstallVersion = (string)saveObject["firstInstallVersion"];
			}

            // Cleared first so entries left from an earlier load or a new game are not mixed into
            // the saved list.
            _versions.Clear();
            LoadList(saveObject, _versions, "Versions");

			// The as casts give null for a missing or wrongly typed entry, and that null is passed
			// straight to the profile and tutorial loaders.
			_playerProfile.Load(saveObject[SAVE_TAG_PLAYER_PROFILE] as SaveObject, document);
            TutorialManager.Load(saveObject["Tutorial"] as SaveObject, document);
        }
        #endregion
        
        /// <summary>
        /// Scans all items without stopping, so when several elements share a level the last one's
        /// hard-currency price wins. It returns 0 when none matches.
        /// </summary>
        public int GetElementHcPrice(int level)
        {
            int result = 0;
            foreach(ItemData data in ItemDatabase)
            {
                ItemData.ItemType type = ItemData.GetItemType(data);
                if (type == ItemData.ItemType.Element && data._level == level)
                {
                    result = data._buyPriceHc;
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetElementHcPrice, this stops at the first element of the given level.
        /// </summary>
        public ItemData GetElementData(int level)
        {
            ItemData result = null;
            foreach (ItemData data in ItemDatabase)
            {
                ItemData.ItemType type = ItemData.GetItemType(data);
                if (type == ItemData.ItemType.Element && data._level == level)
                {
                    result = data;
                    break;
                }
            }
            return result;
        }

        public ItemData GetDragonElementData()
        {
            ItemData result = null;
            foreach (ItemData data in ItemDatabase)
            {
                ItemData.ItemType type = ItemData.GetItemType(data);
                if (type == ItemData.ItemType.Element && data._nameId == "element_dragon")
                {
                    result = data;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Scales stat slots in place for endless loops: each slot is multiplied by 1 plus its
        /// endless rate times the loop count. Example: rate 0.1 with 2 loops multiplies the slot by
        /// 1.2. Each index is paired with the endless field written beside it, so the array needs
        /// at least 34 entries. With loop count 0 nothing changes, and it returns true in every
        /// case.
        /// </summary>
        public bool GetCurrentEndlessInfo(float[] hitParams)
        {
            if (CurLvlData.CurrentLoopCount > 0)
            {
                hitParams[0] = hitParams[0] * (1 + CurLvlData.CurrentEndlessData._hp * CurLvlData.CurrentLoopCount);
                hitParams[6] = hitParams[6] * (1 + CurLvlData.CurrentEndlessData._attack * CurLvlData.CurrentLoopCount);
                hitParams[5] = hitParams[5] * (1 + CurLvlData.CurrentEndlessData._defence * CurLvlData.CurrentLoopCount);

                hitParams[8] = hitParams[8] * (1 + CurLvlData.CurrentEndlessData._fireAttack * CurLvlData.CurrentLoopCount);
                hitParams[7] = hitParams[7] * (1 + CurLvlData.CurrentEndlessData._fireResist * CurLvlData.CurrentLoopCount);

                hitParams[10] = hitParams[10] * (1 + CurLvlData.CurrentEndlessData._posionAttack * CurLvlData.CurrentLoopCount);
                hitParams[9] = hitParams[9] * (1 + CurLvlData.CurrentEndlessData._posionResist * CurLvlData.CurrentLoopCount);

                hitParams[14] = hitParams[14] * (1 + CurLvlData.CurrentEndlessData._iceAttack * CurLvlData.CurrentLoopCount);
                hitParams[13] = hitParams[13] * (1 + CurLvlData.CurrentEndlessData._iceResist * CurLvlData.CurrentLoopCount);
                
                hitParams[12] = hitParams[12] * (1 + CurLvlData.CurrentEndlessData._thunderAttack * CurLvlData.CurrentLoopCount);
				hitParams[11] = hitParams[11] * (1 + CurLvlData.CurrentEndlessData._thunderResist * CurLvlData.CurrentLoopCount);
                
                hitParams[33] = hitParams[33] * (1 + CurLvlData.CurrentEndlessData._exp * CurLvlData.CurrentLoopCount);
                hitParams[32] = hitParams[32] * (1 + CurLvlData.CurrentEndlessData._thresholdMax * CurLvlData.CurrentLoopCount);
                
            }
            return true;
        }

        
        /// <summary>
        /// Returns false with level_data set to null when LevelManager has no level with that id.
        /// </summary>
        public bool ResolveLevelData(string level_id, out LevelData level_data)
        {
            level_data = Instance.LevelManager[level_id];
            
            if (level_data == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns localized tower and level names and the raw difficulty with " Mode" appended. An
        /// unknown id sets all three outputs to null and returns false.
        /// </summary>
        public bool ResolveLevelInfo(string level_id, out string strTowerName, out string strLevelName, out string strDifficulty)
        {
            LevelData level_data = Instance.LevelManager[level_id];

            if (level_data == null)
            {
                strTowerName = null;
                strLevelName = null;
                strDifficulty = null;
                return false;
            }

            strTowerName = LanguageTextManager.GetString(level_data._towerName);
            strLevelName = LanguageTextManager.GetString(level_data._name);
            strDifficulty = level_data._difficulty + " Mode";

            return true;
        }

        /// <summary>
        /// Returns an empty string for an unknown tower id, otherwise the localized name of the
        /// first match.
        /// </summary>
        public string GetTowerName(string towerId)
        {
            string towerName = string.Empty;
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                if (tower._towerId.Equals(towerId))
                {
                    towerName = LanguageTextManager.GetString(tower._towerName);
                    break;
                }
            }
            return towerName;
        }

        /// <summary>
        /// The level must exist, since _name is read from the lookup result with no null check.
        /// </summary>
        public string GetLevelName(string levelId)
        {
            string levelName = LanguageTextManager.GetString(LevelManager[levelId]._name);
            return levelName;
        }

        [HideInInspector]
        public bool _playerWithDual = true;

        public TowerData GetTowerData(string towerId)
        {
			TowerData data = null;
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                if (tower._towerId.Equals(towerId))
                {
                    data = tower;
                    break;
                }
            }
            return data;
        }
        
        /// <summary>
        /// Moves to the tower whose index is one higher. An unknown current id has index 0, so it
        /// resolves to the tower with index 1. Past the last tower the result is an empty string.
        /// </summary>
        public string GetNextTowerId(string curTowerId)
        {
            int index = GetTowerIndex(curTowerId);
            int nextIndex = index + 1;
            return GetTowerId(nextIndex);                
        }

        public int GetTowerIndex(string towerId)
        {
            int index = 0;
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                if (tower._towerId.Equals(towerId))
                {
                    index = tower._index;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Dungeon towers are skipped. The loop does not stop at a match, so if several non-dungeon
        /// towers share an index the last one wins.
        /// </summary>
        public string GetTowerId(int index)
        {
            string towerId = string.Empty;
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                if (tower._index == index && !tower._isDungeon)
                {
                    towerId = tower._towerId;
                }
            }

            return towerId;
        }

        [ContextMenu("CheckTapjoyPoint")]
        public void CheckTapjoyPoint()
        {
        }

        #region Double coin skill
        /// <summary>
        /// When set, CheckCoinBuff turns the buff on at 200 regardless of GameConst or the clock.
        /// Awake resets it to false.
        /// </summary>
        public bool forceDoubleCoin;
        private DateTime _coinBuffStartTime;
        private DateTime _coinBuffEndTime;

        private bool _isCoinBuffOn = false;
	    public bool IsCoinBuffOn
	    {
            get { return _isCoinBuffOn; }
	    }

        /// <summary>
        /// Coin percentage applied by the buff: 100 with the buff off, 200 when forced, and
        /// GameConst's coinBuffEffect during the configured window.
        /// </summary>
        private int _coinBuffEffect = 100;
        public int CoinBuffEffect
        {
            get { return _coinBuffEffect; }
        }

	    /// <summary>
	    /// Parses the window from comma-separated strings in GameConst using TimeUtils. It is
	    /// called once from Awake, before the coroutine that checks the window starts.
	    /// </summary>
	    public void InitCoinBuff()
	    {
			_coinBuffStartTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst.coinBuffStartTime, ",");
	    	_coinBuffEndTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst.coinBuffEndTime, ",");
	    }

        public void CheckCoinBuff()
        {
            if (forceDoubleCoin)
            {
                _isCoinBuffOn = true;
                _coinBuffEffect = 200;
            }
            else
            {
                if (LateGameConst.isCoinBuffOn)
                {
                    DateTime curTime = DateTime.Now;
					// The window includes both ends and is compared with DateTime.Now, the
					// device's local clock, unlike the sale checks, which use
					// TimeUtils.GetPSTDateTime.
					if (curTime.CompareTo(_coinBuffEndTime) <= 0 && curTime.CompareTo(_coinBuffStartTime) >= 0)
                    {
                        _isCoinBuffOn = true;
                        _coinBuffEffect = LateGameConst.coinBuffEffect;
                    }
                    else
                    {
                        _isCoinBuffOn = false;
                        _coinBuffEffect = 100;
                    }
                }
                else
                {
                    _isCoinBuffOn = false;
                    _coinBuffEffect = 100;
                }
            }
        }

        /// <summary>
        /// Runs until this object is destroyed, so IsCoinBuffOn and CoinBuffEffect lag the clock by
        /// at most about a second.
        /// </summary>
        private IEnumerator UpdateCoinBuff()
        {
            while (true)
            {
                CheckCoinBuff();
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Checks the window alone and not the GameConst flag, so a countdown is shown whenever the
        /// clock is inside the window. Outside it, a forced buff gives an empty string and anything
        /// else gives "00:00".
        /// </summary>
        public string GetDoubleCoinBuffTimeStr()
        {
            DateTime curTime = DateTime.Now;
            if (curTime.CompareTo(_coinBuffEndTime) <= 0 && curTime.CompareTo(_coinBuffStartTime) >= 0)
            {
                TimeSpan span = _coinBuffEndTime.Subtract(curTime);
                return TimeUtils.GetTimeStringForDoubleCoinBuff(span);
            }
            else
            {
                if (forceDoubleCoin)
                {
                    return string.Empty;
                }
                else
                {
                    return "00:00";
                }
            }
        }
        #endregion Double coin skill

        /// <summary>
        /// Determines whether the item Id is a equipment with special ability.
        /// </summary>
        /// <returns><c>true</c> if this instance is special equipment the specified itemId; otherwise, <c>false</c>.</returns>
        /// <param name="itemId">Item identifier.</param>
        public bool IsSpecialEquipment(string itemId)
        {
            bool result = false;
            foreach (SpecialEquipment special in _specialEquipmentList._dataTable)
            {
                if (special._itemId.Equals(itemId))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// Determines whether the item Id is a equipment with special ability.
        /// </summary>
        /// <returns><c>true</c> if this instance is special equipment the specified itemId; otherwise, <c>false</c>.</returns>
        /// <param name="itemId">Item identifier.</param>
        public bool IsSpecialEquipment(string itemId, ref EQUIPMENT_SKILL_TYPE eST)
        {
            eST = EQUIPMENT_SKILL_TYPE.NORMAL;
            bool result = false;
            foreach (SpecialEquipment special in _specialEquipmentList._dataTable)
            {
                if (special._itemId.Equals(itemId))
                {
                    eST = special._equipment_skill_type;
                    result = true;
                    break;
                }
            }
            return result;
        }

        public string GetSpecialEquipmentDesc(string itemId)
        {
            string result = string.Empty;
            foreach (SpecialEquipment special in _specialEquipmentList._dataTable)
            {
                if (special._itemId.Equals(itemId))
                {
                    result = LanguageTextManager.GetString(special._description);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the ratio and value only on a match, so callers keep their own initial values
        /// when this returns false.
        /// </summary>
        public bool GetSpecialEquipmentInfo(string itemId, ref float skillRatio, ref float skillValue)
        {
            bool result = false;
            foreach (SpecialEquipment special in _specialEquipmentList._dataTable)
            {
                if (special._itemId.Equals(itemId))
                {
                    skillRatio = special._ratio;
                    skillValue = special._value;
                    result = true;
                    break;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Builds one "towerId: n" line per tower and logs it. A locked tower shows 0. An unlocked
        /// tower shows the highest _floor_Id among its unlocked levels, never less than 1. Example:
        /// unlocked floors 1, 2 and 4 give 4. Tower ids are matched without regard to case.
        /// </summary>
        public string GetLevelProgressStr()
        {
            string result = string.Empty;
            foreach (TowerData tower in _towerDataBase._dataTable)
            {
                result += tower._towerId;

                if (!PlayerProfile.IsTowerUnLocked(tower._towerId))
                {
                    result += ": 0";
                }
                else
                {
                    
                    int finishedLvl = 1;
                    foreach (LevelData level in _levelDataBase._dataTable)
                    {
                        if (level._towerId.ToUpper() == tower._towerId.ToUpper())
                        {
                            if (PlayerProfile.IsLevelUnLocked(level._levelId)
                                && level._floor_Id > finishedLvl)
                            {
                                finishedLvl = level._floor_Id;
                            }
                        }
                    }

                    result += ": " + finishedLvl;
                }
                result += "\n";
            }
            Logger.log(LOG_TYPE.LevelProgress, result);
            return result;
        }

        /// <summary>
        /// True as soon as any id is special equipment of the GANGNUM_STYLE_DANCE type. Special
        /// items of other types are passed over, and an empty array gives false.
        /// </summary>
        public bool HasGangumEquipment(string[] itemIds)
        {
            EQUIPMENT_SKILL_TYPE eST = EQUIPMENT_SKILL_TYPE.NORMAL;
            bool result = false;
            foreach (string itemId in itemIds)
            {
                result = IsSpecialEquipment(itemId, ref eST);
                if (result && eST == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE)
                {
                    result = true;
                    break;
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checks ownership through the inventory by item id, so any GANGNUM_STYLE_DANCE special
        /// item the player holds gives true.
        /// </summary>
        public bool IsOwnGangumEquipment()
        {
            bool result = false;
            foreach (SpecialEquipment special in _specialEquipmentList._dataTable )
            {
                bool getHas = _playerProfile.PlayerInventory.HasItemWithId(special._itemId);
                if (getHas && special._equipment_skill_type == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE)
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the combat config, which OnStateChanged fills on the first COMBAT transition.
        /// Before that _level may still be unset, and the check would then fail with a null
        /// reference.
        /// </summary>
        public bool IsDragonLevel()
        {
            if (_combatConfig._level._towerId == "dungeon_04")
            {
                return true;
            }

            return false;
        }

        public bool IsArenaLevel()
        {
            if (_combatConfig._level._towerId == "dungeon_05")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the level without regard to case, picks the single- or multiplayer award list, and
        /// returns the points for the matching rank, again without regard to case. If no level and
        /// rank pair matches, the result is 0.
        /// </summary>
        public int GetDragonPointAward(string levelId, string rank, bool isMultiPlayer)
        {
            foreach (DragonLevelAwardData levelData in _dragonLevelAwardDataBase._dataTable)
            {
                // find the right level
                if (levelData._levelID.ToUpper() == levelId.ToUpper())
                {
                    // find the right rank
                    DragonAwardPair[] rankDataArray = null;
                    if (isMultiPlayer)
                    {
                        rankDataArray = levelData._multiPlayerDragonPointAwardArray;
                    }
                    else
                    {
                        rankDataArray = levelData._singlePlayerDragonPointAwardArray;
                    }
                    
                    foreach (DragonAwardPair rankData in rankDataArray)
                    {
                        if (rank.ToUpper() == rankData._rank.ToUpper())
                        {
                            return rankData._dragonPointAward;
                        }
                    }
                }
            }
            return 0;
        }

        public DragonTitleData GetCurrentTitleData()
        {
            int curPoint = PlayerProfile.DragonPoint;
            return GetDragonTitleData(curPoint);
        }

        /// <summary>
        /// Returns the title with the largest _pointsNeed that does not exceed point. On equal
        /// needs the later row wins, since the test is greater-or-equal. Example: needs of 0, 100
        /// and 300 with 250 points give the 100 title. With no row at or below point, the result is
        /// null.
        /// </summary>
        public DragonTitleData GetDragonTitleData(int point)
        {
            DragonTitleData resultData = null;
            int maxPoint = 0;
            foreach (DragonTitleData titleData in _dragonTitleDataBase._dataTable)
            {
                if (point >= titleData._pointsNeed && titleData._pointsNeed >= maxPoint )
                {
                    maxPoint = titleData._pointsNeed;
                    resultData = titleData;
                }
            }

            return resultData;
        }

        /// <summary>
        /// Stores 1 for the title. IsTitleAwarded treats only the value 1 as awarded.
        /// </summary>
        public void MarkTitleBeAwarded(string title)
        {
            _playerProfile.Titles[title] = 1;
        }

        public bool IsTitleAwarded(string title)
        {
            if (_playerProfile.Titles.ContainsKey(title))
            {
                if (_playerProfile.Titles[title] == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the title for the current points with the title for current plus newPoint by
        /// id. Both lookups must find a title, because _id is read from each result.
        /// </summary>
        public bool IsNewTitleUnlocked(int newPoint)
        {
            int curPoint = PlayerProfile.DragonPoint;
            DragonTitleData curTitleData = GetCurrentTitleData();
            DragonTitleData newTitleData = GetDragonTitleData(curPoint + newPoint);
            if (curTitleData._id != newTitleData._id)
            {
                return true;
            }
            return false;
        }

        public DragonTitleData GetDragonTitleData(string id)
        {
            foreach (DragonTitleData titleData in _dragonTitleDataBase._dataTable)
            {
                if (titleData._id == id)
                {
                    return titleData;
                }
            }
            return null;
        }

        /// <summary>
        /// Titles that need 0 points are skipped, so only earned titles with a real point
        /// requirement can count as unawarded.
        /// </summary>
        public bool IsAnyTitleUnAwarded()
        {
			int curPoint = PlayerProfile.DragonPoint;
            foreach (DragonTitleData titleData in _dragonTitleDataBase._dataTable)
            {
                if (curPoint >= titleData._pointsNeed && titleData._pointsNeed > 0)
                {
                    if (!IsTitleAwarded(titleData._id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches level ids without regard to case and returns null when none match.
        /// </summary>
        public LevelRecommendData GetLevelRecommendData(string levelId)
        {
            foreach (LevelRecommendData data in _levelRecommendDataBase._dataTable)
            {
                if (levelId.ToUpper().Equals(data._levelId.ToUpper()))
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// The sale runs only while its GameConst flag is on and the time is inside the inclusive
        /// window. The times are parsed again on every call, so changes to the strings take effect
        /// at once.
        /// </summary>
        public bool IsUpgradeItemScOnSale()
        {
            if (LateGameConst._upgradeItemOnSale_Sc)
            {
                DateTime startTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst._upgradeItemOnSaleStartTime_Sc, ",");
                DateTime endTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst._upgradeItemOnSaleEndTime_Sc, ",");
                DateTime nowTime = TimeUtils.GetPSTDateTime();
                if (nowTime.CompareTo(startTime) >= 0 && nowTime.CompareTo(endTime) <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsUpgradeItemHcOnSale()
        {
            if (LateGameConst._upgradeItemOnSale_Hc)
            {
                DateTime startTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst._upgradeItemOnSaleStartTime_Hc, ",");
                DateTime endTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst._upgradeItemOnSaleEndTime_Hc, ",");
                DateTime nowTime = TimeUtils.GetPSTDateTime();
                if (nowTime.CompareTo(startTime) >= 0 && nowTime.CompareTo(endTime) <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the leaderboard only with an active social platform, a reachable network and a
        /// signed-in user. In any other case it only logs.
        /// </summary>
        public void ShowGCLeaderboard()
        {
            Debug.Log("ShowGCLeaderboard");
            if (Social.Active != null && Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
                Debug.Log("ShowGCLeaderboard : show");
            }
            
        }

          // Tapjoy
        void onTapjoyPointsReceived(string info)
        {
            // Called by the Tapjoy plugin with the point count as text, which must parse as an
            // integer. Points are cleared on the Tapjoy side before being credited to the wallet,
            // and a popup reports the amount.
            int result = Convert.ToInt32(info);
            Debug.Log("Unity: onTapjoyPointsReceived: " + result);
			AAds.Tapjoy.ClearPoints();
            GWalletHelper.AddCurrency(result, "CREDIT_TAPJOY_AWARD", "Tapjoy");
            // The popup's button calls ClosePop on this object by name, which clears the flag set
            // below.
            PopupManager.Instance.ShowGeneralPopup(result + " " + LanguageTextManager.GetString("IDS_TAPJOY_AWARDED"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop" );
            if (HomeUIController.Instance)
            {
            	HomeUIController.Instance.isShowingAnyPopUp = true;
            }
        }

		/// <summary>
		/// Closes the popup and clears the home UI's popup flag set when the Tapjoy popup opened.
		/// </summary>
		void ClosePop()
		{
			PopupManager.Instance.Close();
            if (HomeUIController.Instance)
            {
            	HomeUIController.Instance.isShowingAnyPopUp = false;
            }
		}

        void onTapjoyOfferWallClosed(string info)
        {
            Debug.Log("Unity: onTapjoyOfferWallClosed: " + info);
            // After the offer wall closes, the PlayHaven placement "tj_closed" is shown.
            AAds.PlayHaven.Show("tj_closed");
        }

        // PlayHaven
        void onPlayHavenShouldMakePurchase(string info)
        {
            Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);
            
            // One product id opens the Tapjoy offer wall and reports the purchase back to
            // PlayHaven as done. Every other id is lowercased and sent as a normal in-app purchase
            // request.
            if (info.Equals("com.zenmetor.tapjoy")) {
		    	AAds.Tapjoy.Launch(false);

                AAds.PlayHaven.ReportResolution(info, 1, "buy");
            } else {
            	AInAppPurchase.RequestPurchase(info.ToLower(), String.Empty);
            }
        }

        // ChartBoost
        void onBrandBoostItemReady(string itemKey)
        {
            Debug.Log("Unity: onBrandBoostItemReady: " + itemKey);
        }

		// Custom
		void onCustomTap(string info)
		{
			// The tap info must have at least four '|'-separated parts (key, name, x, y), or the
			// indexing throws. x and y are parsed in the invariant culture, whatever the device's.
			string[] s = info.Split('|');
			string key = s[0];
			string name = s[1];
			float x = float.Parse(s[2], System.Globalization.CultureInfo.InvariantCulture);
			float y = float.Parse(s[3], System.Globalization.CultureInfo.InvariantCulture);
			Debug.Log("Unity: onCustomTap [" + key + "] " + name + " at (" + x + "," + y + ")");
			// The keys match the custom placements set up in Awake. Subscribers who tap the
			// free-credits button see the benefits page, and everyone else is sent to the VIP
			// offer.
			if (key.Equals("vipViewBenefits")) {
				GWalletHelper.LaunchGGNBenefits();
			} else if (key.Equals("vipFreeZenmetorCredits")) {
				if (GWallet.IsSubscriber())
				{
					GWalletHelper.LaunchGGNBenefits();
				}
				else
				{
					GWalletHelper.GoVIP();
				}
			} else if (key.Equals("goVip")) {
				GWalletHelper.GoVIP();
			}
		}
		
		/// <summary>
		/// Counts launches and resumes for non-subscribers in the profile and shows a full-screen
		/// ad every 3rd time in debug builds and every 8th time otherwise, then resets the count.
		/// Subscribers do not advance the count.
		/// </summary>
		private void showFeaturedApp() {
			if (!GWallet.IsSubscriber()) {
				_playerProfile.FeaturedAppCount++;
				if (Debug.isDebugBuild) {
					if (_playerProfile.FeaturedAppCount == 3) {
						_playerProfile.FeaturedAppCount = 0;
						AAds.Tapjoy.ShowFullScreenAd();
					}
				} else {
					if (_playerProfile.FeaturedAppCount == 8) {
						_playerProfile.FeaturedAppCount = 0;
						AAds.Tapjoy.ShowFullScreenAd();
					}
				}
			}
		}

        // GWallet
        void onGWalletSubscriptionRecommendationsChanged()
        {
            Debug.Log("onGWalletSubscriptionRecommendationsChanged()");

            // Refreshes the store list only if a store UI exists in the scene, starting the
            // refresh coroutine on this object.
            StoreUIController storeUIController = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;
            if (storeUIController != null)
            {
                Debug.Log("StoreUIController In UpdateList");
                StartCoroutine(storeUIController.UpdateList());
            }
        }

        void onGWalletBillingRecommendationsChanged()
        {
            GWalletHelper.Log("onGWalletBillingRecommendationsChanged()");

            Debug.Log("onGWalletSubscriptionRecommendationsChanged()");

            // Does the same store refresh as the subscription callback.
            StoreUIController storeUIController = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;
            if (storeUIController != null)
            {
                Debug.Log("StoreUIController In UpdateList");
                StartCoroutine(storeUIController.UpdateList());
            }
        }

        void onGWalletBalanceChanged()
        {
            Debug.Log("[GWH] onGWalletBalanceChanged()");
        }

    

        #region static variables

        /// <summary>
        /// Starts as an empty array, so GetSkillNextUnlockLevel loops safely and returns false when
        /// no tables are assigned in the inspector.
        /// </summary>
        public SkillUpgradeDataBase[] _skillUpgradeDataBase = new SkillUpgradeDataBase[0];
        #endregion

        /// <summary>
        /// Searched linearly by every special-equipment lookup. Each method returns at the first
        /// row whose _itemId matches.
        /// </summary>
        public SpecialEquipmentList _specialEquipmentList;
        public DragonLevelAwardDataBase _dragonLevelAwardDataBase;
        public DragonTitleDataBase _dragonTitleDataBase;
        public LevelRecommendDataBase _levelRecommendDataBase;

        /// <summary>
        /// Default save loaded by NewGame when there is no save file or a new game is started from
        /// the context menu.
        /// </summary>
        public SaveDocumentAsset _initialGameSave;

		//////////////////////////////
		#region player
		//////////////////////////////
		//player prefab factory
		private GameObject _player;
        private ActionController _playerController;
        //player data list
        public PlayerLevelConfigDataBase _levelTable;
        /// <summary>
        /// Searched by GetEndLessLevelData whenever an endless stage other than dungeon_04 or
        /// dungeon_05 is selected.
        /// </summary>
        public EndlessDataBase _endlessDataTable;
        
		#endregion

		

    	#region Device Level Detection
    	    //////////////////////////////
	        #region variables
	        //////////////////////////////
	        public DeviceLODSetting _lodSettings;
	        /// <summary>
	        /// Quality tier chosen in Awake: 4, 3, 2 or 0. It is exposed through LodLevel and the
	        /// DeviceLevel label and is copied into _deviceInfo.DeviceLevel.
	        /// </summary>
	        private int _lodLevel;

			/// <summary>
			/// Hidden from the inspector but still serialized. Load replaces it only when the save
			/// has the key, and NewGame sets it to the running version.
			/// </summary>
			[HideInInspector]
			public string _firstInstallVersion = "b_2.1.0";
	        #endregion
    	#endregion

    /// <summary>
    /// Inspector-editable pair of a state and an audio clip, exposed through read-only properties.
    /// </summary>
    [Serializable]
    public class StateTransitionSounds
    {
        public State _state;
        public AudioClip _onEnter;

        public State State
        {
            get { return _state; }
        }

        public AudioClip OnEnter
        {
            get { return _onEnter; }
        }
    }

    /// <summary>
    /// Held by value in _deviceInfo. Awake writes its fields directly on that field, and the Get
    /// methods read them back.
    /// </summary>
    private struct DeviceInfo
    {
        public bool isHighResolution;
        public int DeviceLevel;
        public int shadowLevel;
    }

    /// <summary>
    /// SinglePlay is the default in _gameMode. Multiplay turns on network binding in
    /// InstanceObject.
    /// </summary>
    public enum GameMode
    {
        SinglePlay = 0,
        Multiplay = 1,
        LOCAL = SinglePlay,
        Training = 2,
    }

    /// <summary>
    /// Result callback type that takes a single success flag.
    /// </summary>
    public delegate void ICloudResult(bool results);

    /// <summary>
    /// INTRO is the starting state. Only COMBAT and HOME load scenes in OnStateChanged, and
    /// requesting INTRO hides ads in both GotoState overloads.
    /// </summary>
    public enum State
    {
        INTRO = 0,
        COMBAT = 1,
        HOME = 2,
    }
}
