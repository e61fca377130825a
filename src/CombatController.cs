/*
 * The hub of the combat scene. Awake registers the single instance; Start spawns the local player
 * at _playerspawn, wires the HUD to the profile and the player's health and rage, connects the
 * pause, bag and potion buttons, and starts the boss-rush countdown in arena levels. Enemies come
 * in wave groups from the map's SpawnPointInfo points: the ENEMY_SPAWN trigger with a group's id
 * spawns its first wave, each wave follows when the one before is dead, and a cleared group opens
 * its door. With every main group cleared the level is won and the summary shown; a dead player
 * gets the revive window. There is no physics engine, so Update itself tells trigger zones when a
 * player walks in or out, and the warriors and enemies when their bodies overlap. A dead unit leaves
 * the level once it has faded out. It also keeps the level and wave timers, the camera states asked
 * for by triggers and the dragon, and the calls the pause, revive, summary and network screens
 * make on combat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombatController : MonoBehaviour
{
    /// <summary>
    /// The combat bag's item card parts: the background prefab per rarity and the count text.
    /// </summary>
    [System.Serializable]
    public class CombatBag
    {
        public GameObject[] _bgColorPrefabs = new GameObject[0];
        public GameObject _textNumber;

        /// <summary>
        /// Rarity 1 is the first background; a rarity past the list takes the last one.
        /// </summary>
        public GameObject GetBgColorPrefab(int rareColor)
        {
            if (_bgColorPrefabs.Length == 0)
            {
                return null;
            }
            int idx = Mathf.Clamp(rareColor - 1, 0, _bgColorPrefabs.Length - 1);
            return _bgColorPrefabs[idx];
        }
    }

    /// <summary>
    /// Random numbers shared by every peer of a match: a table drawn once from BULLET_RANDOM_SEED,
    /// read through a per-unit position, so the same seed gives the same rolls everywhere.
    /// </summary>
    public class BulletRandomPool
    {
        public const int POOL_SIZE = 256;
        private float[] _values = new float[POOL_SIZE];
        private System.Random _pointRandom;

        public BulletRandomPool(float seed)
        {
            System.Random random = new System.Random((int)(seed * 1000f));
            for (int i = 0; i < POOL_SIZE; i++)
            {
                _values[i] = (float)random.NextDouble();
            }
            _pointRandom = new System.Random((int)(seed * 1000f) + 1);
        }

        /// <summary>
        /// A start position for a new unit.
        /// </summary>
        public int GetRndPoint()
        {
            return _pointRandom.Next(POOL_SIZE);
        }

        /// <summary>
        /// The value at point, in [0, 1); point moves on to the next one.
        /// </summary>
        public float Next(ref int point)
        {
            point = ((point % POOL_SIZE) + POOL_SIZE) % POOL_SIZE;
            float value = _values[point];
            point = (point + 1) % POOL_SIZE;
            return value;
        }
    }

    /// <summary>
    /// Dragon fight settings: the damage share taken per boss stage.
    /// </summary>
    [System.Serializable]
    public class DragonData
    {
        public float[] DragonDamagePercent = new float[] { 1f };
    }

    /// <summary>
    /// The on-screen stick: the player's StickAction is connected to it, and the host or touch
    /// input reports presses through Stick.
    /// </summary>
    public class JoyStick : MonoBehaviour
    {
        public delegate void StickPress(bool isPress, Vector3 dir);
        public StickPress StickPressAction;

        public void ConnectionFunction(StickPress sp)
        {
            StickPressAction += sp;
        }

        public void Stick(bool isPress, Vector3 dir)
        {
            // As ButtonInput.ButtonAction: without input (dead, finished) only a let-go passes.
            if (isPress && !CombatController.Instance.PlayerAcceptInput)
            {
                return;
            }
            if (StickPressAction != null)
            {
                StickPressAction(isPress, dir);
            }
        }

        void OnDestroy()
        {
            StickPressAction = null;
        }
    }

    // Enemies of arena levels are this much bigger.
    public const float EnemyCommonScaleFactor = 1.2f;
    public static float BULLET_RANDOM_SEED = 0f;
    public static bool _inPause = false;

    private static CombatController _instance = null;

    public HUD _hud;
    public ButtonInput _buttonInput;
    public JoyStick _joyStick;
    public PauseWindow _pauseWindow;
    public ResurgeWindow _resurgeWindow;
    public CombatBag _combatBag = new CombatBag();
    public BulletRandomPool _bulletRndPool;
    public DragonData _dragonData = new DragonData();

    public GameObject PlayerPrefab;
    public GameObject PlayerDualPrefab;
    /// <summary>
    /// Names network spawns use for players: index 1 is PlayerPrefab, any other PlayerDualPrefab.
    /// </summary>
    public string[] _playerPrefabNames = new string[0];
    public GameObject _playerspawn;
    public GameObject _crystalWallGroupCollide;
    public GameObject _doorArrowPrefab;

    // Enemy groups from _dragonWaveGroupId up are spawned by the dragon, not by triggers, and are
    // not needed to win.
    public int _dragonWaveGroupId = 100;
    public int _dragonCrystalGroupId = 101;
    public string[] _dragonMessageIds = new string[0];
    public string _dragonPointLeaderboardId = "dragon_point";
    public bool _canUseGangnan = true;
    public bool _dragonNomalEnemy = false;
    public float _resurgeDelay = 2.0f;
    public float _summaryDelay = 2.0f;
    public int _bossRushAddTime = 30;

    public bool isShowingRecommendedIAPPopUp = false;
    public bool isShowingGiveUpPopUp = false;
    public bool isShowingResurgeWindow = false;

    private List<GameObject> _players = new List<GameObject>();
    private List<ActionController> _playerControllers = new List<ActionController>();
    private List<ActionController> _enemys = new List<ActionController>();
    private PlayerWarrior _playerController;
    private EnemyManager _enemyManager;
    private float[] _damagePercentFromPlayer = new float[2];
    private bool _playerAcceptInput = true;
    private bool _boxIsOpen = false;
    private bool _isFinished = false;
    private bool _isTimeUpShown = false;

    // Wave groups by trigger id; each group keeps its points by wave index.
    private Dictionary<int, List<SpawnPointInfo>> _groups = new Dictionary<int, List<SpawnPointInfo>>();
    private Dictionary<int, int> _groupWave = new Dictionary<int, int>();
    private Dictionary<int, List<GameObject>> _groupEnemies = new Dictionary<int, List<GameObject>>();
    private List<int> _mainGroups = new List<int>();
    private List<int> _clearedGroups = new List<int>();
    private List<int> _branchGroups = new List<int>();

    private bool _isWaveTimerOn = false;
    private float _waveTime = 0f;
    private GameObject _doorArrow;

    private Trigger[] _triggers = new Trigger[0];
    private List<KeyValuePair<Trigger, Collider>> _triggersInside = new List<KeyValuePair<Trigger, Collider>>();
    private List<KeyValuePair<Collider, Collider>> _bodiesTouching = new List<KeyValuePair<Collider, Collider>>();

    public static CombatController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CombatController)) as CombatController;
            }
            return _instance;
        }
    }

    #region properties
    public List<GameObject> Players { get { return _players; } }
    public List<ActionController> PlayerControllers { get { return _playerControllers; } }
    public List<ActionController> Enemys { get { return _enemys; } }

    /// <summary>
    /// The local player, set when spawned and again by the player itself in its Start.
    /// </summary>
    public PlayerWarrior PlayerController
    {
        get { return _playerController; }
        set { _playerController = value; }
    }

    public GameObject Player
    {
        get { return _playerController != null ? _playerController.gameObject : null; }
    }

    public EnemyManager EnemyManager
    {
        get
        {
            if (_enemyManager == null)
            {
                _enemyManager = GetComponent<EnemyManager>();
                if (_enemyManager == null)
                {
                    _enemyManager = FindObjectOfType(typeof(EnemyManager)) as EnemyManager;
                }
            }
            return _enemyManager;
        }
    }

    public PhotonView PhotonView
    {
        get { return GetComponent<PhotonView>(); }
    }

    public bool PlayerAcceptInput
    {
        get { return _playerAcceptInput; }
        set { _playerAcceptInput = value; }
    }

    public float[] DamagePercentFromPlayer { get { return _damagePercentFromPlayer; } }
    public bool DragonNomalEnemy { get { return _dragonNomalEnemy; } }
    public bool CanUseGangnan { get { return _canUseGangnan; } }
    public bool BoxIsOpen { get { return _boxIsOpen; } }
    #endregion

    void Awake()
    {
        _instance = this;
        _inPause = false;
        if (_bulletRndPool == null)
        {
            _bulletRndPool = new BulletRandomPool(BULLET_RANDOM_SEED);
        }
        ComboCounter.Instance.CurrentCount = 0;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.ResetScoreCounter();
            GameManager.Instance.PlayerProfile.TempInventory.Reset();
        }
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null && GameManager.Instance.PlayerProfile != null)
        {
            GameManager.Instance.PlayerProfile.OnXpPerCentChange -= OnXpPercentChange;
            GameManager.Instance.PlayerProfile.OnLevelUp -= OnLevelUp;
        }
        _inPause = false;
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Start()
    {
        FindSceneParts();
        CollectSpawnPoints();
        _triggers = FindObjectsOfType(typeof(Trigger)) as Trigger[];
        if (_triggers == null)
        {
            _triggers = new Trigger[0];
        }

        if (_buttonInput != null)
        {
            _buttonInput.ConnectionFunction(ButtonAction);
            RefreshPotionIcons();
        }

        if (GameManager.Instance != null)
        {
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            if (_hud != null)
            {
                _hud.SetLevelText(profile.CurrentLevel.ToString());
                _hud.SetXpPrecent(profile.CurrentXpPercent);
            }
            profile.OnXpPerCentChange += OnXpPercentChange;
            profile.OnLevelUp += OnLevelUp;
        }

        SpawnLocalPlayer();

        if (IsArenaLevel() && BossRushTimerController.Instance != null && BossRushManager.Instance != null)
        {
            int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
            if (index >= 0)
            {
                BossRushTimerController.Instance.ShouldRun = !NetworkManager.Instance.IsMultiplayerEnabled || NetworkManager.Instance._isServer;
                BossRushTimerController.Instance.startTimer(BossRushManager.Instance.getBossTimeStep(index, 0));
                BossRushTimerController.Instance.show();
            }
        }
    }

    void Update()
    {
        if (_isFinished || _inPause)
        {
            return;
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelPlayTime += Time.deltaTime;
        }
        if (_isWaveTimerOn)
        {
            _waveTime -= Time.deltaTime;
            if (_hud != null)
            {
                _hud.SetTimer(_waveTime);
            }
            if (_waveTime <= 0f)
            {
                // The wave ran out of time: the level is lost as if the player gave up.
                _isWaveTimerOn = false;
                MissionFinished(false, true);
                return;
            }
        }
        if (!_isTimeUpShown && !isShowingResurgeWindow && BossRushTimerController.Instance != null
            && BossRushTimerController.Instance.isShow() && BossRushTimerController.Instance.isFinish())
        {
            _isTimeUpShown = true;
            ShowResurgeWindow(true);
        }
        CheckTriggers();
        CheckBodies();
    }

    /// <summary>
    /// Screen parts left unset are taken from the scene; without a stick this object gets one.
    /// </summary>
    private void FindSceneParts()
    {
        if (_hud == null) _hud = FindObjectOfType(typeof(HUD)) as HUD;
        if (_buttonInput == null) _buttonInput = FindObjectOfType(typeof(ButtonInput)) as ButtonInput;
        if (_pauseWindow == null) _pauseWindow = FindObjectOfType(typeof(PauseWindow)) as PauseWindow;
        if (_resurgeWindow == null) _resurgeWindow = FindObjectOfType(typeof(ResurgeWindow)) as ResurgeWindow;
        if (_joyStick == null) _joyStick = FindObjectOfType(typeof(JoyStick)) as JoyStick;
        if (_joyStick == null) _joyStick = gameObject.AddComponent<JoyStick>();
    }

    #region players
    private void SpawnLocalPlayer()
    {
        if (PlayerPrefab == null || GameManager.Instance == null)
        {
            return;
        }
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        if (_playerspawn != null)
        {
            pos = _playerspawn.transform.position;
            SpawnPointInfo info = _playerspawn.GetComponent<SpawnPointInfo>();
            rot = info != null ? info.FaceRotation : _playerspawn.transform.rotation;
        }
        GameObject prefab = PlayerPrefab;
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled && NetworkManager.Instance.NID != 0 && PlayerDualPrefab != null)
        {
            prefab = PlayerDualPrefab;
        }
        GameObject player = GameManager.Instance.InstanceObject(prefab, pos, rot);
        // Known before its Start, which binds the dragon levels' indicator to Player at once.
        _playerController = player.GetComponent<PlayerWarrior>();
        // In a match the other peers make this player from its name (index 1 is PlayerPrefab,
        // 0 the dual one), as NetworkManager.OnRPCNetworkInstanceObjectByPhoton reads it.
        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && _playerPrefabNames.Length > 1)
        {
            NetworkManager.Instance.BindNetworkComponent(player, _playerPrefabNames[prefab == PlayerPrefab ? 1 : 0], pos, rot);
        }
    }

    /// <summary>
    /// HUD feed from each player: health fraction now and before; a loss flashes the local head.
    /// </summary>
    public void OnPlayerHPChange(int nid, float percent, float prePercent)
    {
        if (_hud == null)
        {
            return;
        }
        _hud.changeHpValue(nid, percent);
        if (percent < prePercent && _playerController != null && nid == _playerController._NID)
        {
            _hud.HeadFlash(true);
        }
    }

    public void OnPowerPointChange(int nid, float percent)
    {
        if (_hud != null)
        {
            _hud.changeEnergyValue(nid, percent);
        }
    }

    public void OnSetNickNameText(int nid, string nickName)
    {
        if (_hud != null)
        {
            _hud.SetNickNameText(nid, nickName);
        }
    }

    public void OnSetDetailInfo(int nid)
    {
        if (_hud != null)
        {
            _hud.SetDetailInfo(nid);
        }
    }

    private void OnXpPercentChange(float percent)
    {
        if (_hud != null)
        {
            _hud.SetXpPrecent(percent);
        }
    }

    private void OnLevelUp(int level)
    {
        if (_hud != null)
        {
            _hud.SetLevelText(level.ToString());
        }
    }

    public void EnemyDeadAddXp(int xp)
    {
        if (GameManager.Instance != null && xp > 0)
        {
            GameManager.Instance.PlayerProfile.AddXP(xp);
        }
    }

    public void ShowFloatUpRageRecover(float value)
    {
        if (MessageController.Instance != null)
        {
            MessageController.Instance.AddMessage("+" + ((int)value).ToString());
        }
    }

    /// <summary>
    /// Only the local player's final death opens the revive window; a death covered by an
    /// automatic revive, or a partner's, does not.
    /// </summary>
    public void PlayerDeadNotification(bool isMine, bool isEnd)
    {
        if (!isMine || !isEnd || _isFinished)
        {
            return;
        }
        PlayerAcceptInput = false;
        StartCoroutine(ShowResurgeAfterDelay());
    }

    private IEnumerator ShowResurgeAfterDelay()
    {
        yield return new WaitForSeconds(_resurgeDelay);
        if (!_isFinished)
        {
            ShowResurgeWindow(false);
        }
    }

    private void ShowResurgeWindow(bool isTimeUp)
    {
        isShowingResurgeWindow = true;
        PlayerAcceptInput = false;
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.pause();
        }
        if (_resurgeWindow != null)
        {
            _resurgeWindow.Show(isTimeUp);
        }
    }

    private void HideResurgeWindow()
    {
        isShowingResurgeWindow = false;
        if (_resurgeWindow != null)
        {
            _resurgeWindow.MoveOut();
        }
        PlayerAcceptInput = true;
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.resume();
        }
    }

    public void Revive()
    {
        HideResurgeWindow();
        TutorialManager.Instance.OnReviveButton(true);
        if (_playerController != null)
        {
            _playerController.Resurge();
        }
    }

    public void GiveUp()
    {
        isShowingResurgeWindow = false;
        if (_resurgeWindow != null)
        {
            _resurgeWindow.MoveOut();
        }
        MissionFinished(false, true);
    }

    /// <summary>
    /// Pays for extra boss-rush time, then the fight goes on with the countdown refilled.
    /// </summary>
    public void addBossRushTime()
    {
        int cost = GameManager.Instance._gameConst.BossRushAddTimeCost;
        GWalletHelper.SubtractCurrency(cost, "DEBIT_IN_APP_PURCHASE", "Boss Rush Add Time");
        UseHcInGame(cost);
        HideResurgeWindow();
        _isTimeUpShown = false;
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.startTimer(_bossRushAddTime);
        }
    }

    public void SyncBossRushTime()
    {
        if (NetworkManager.Instance == null || !NetworkManager.Instance.IsMultiplayerEnabled || BossRushTimerController.Instance == null)
        {
            return;
        }
        BossRushTimerController timer = BossRushTimerController.Instance;
        SendRPCToOthers("OnRPCSyncBossRushTime", timer.getCurrentTime(), timer.isShow(), timer.isStart());
    }

    [RPC]
    void OnRPCSyncBossRushTime(int time, bool isShow, bool isStart)
    {
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.sync(time, isShow, isStart);
        }
    }

    public void ShowReviveButton()
    {
        if (_buttonInput != null)
        {
            _buttonInput.SetButtonActive(ButtonInput.BUTTONID.SPECIAL, true);
        }
    }

    public void HideReviveButton()
    {
        if (_buttonInput != null)
        {
            _buttonInput.SetButtonActive(ButtonInput.BUTTONID.SPECIAL, false);
        }
    }

    /// <summary>
    /// Switches the camera to the next living player, for a dead player watching the match.
    /// </summary>
    public void ChangeCameraFollow()
    {
        CameraController camera = CameraController.Inst();
        if (camera == null || _players.Count == 0)
        {
            return;
        }
        foreach (GameObject player in _players)
        {
            if (player != null && player != Player)
            {
                camera.SetTarget(player.transform);
                return;
            }
        }
    }
    #endregion

    #region input
    /// <summary>
    /// The buttons the player does not handle: pause, bag and the two potions.
    /// </summary>
    private void ButtonAction(bool isPress, ButtonInput.BUTTONID buttonId)
    {
        if (!isPress)
        {
            return;
        }
        switch (buttonId)
        {
            case ButtonInput.BUTTONID.PAUSE:
                Pause();
                break;
            case ButtonInput.BUTTONID.BAG:
                ShowCombatBag();
                break;
            case ButtonInput.BUTTONID.POWER:
                UsePotion(0);
                break;
            case ButtonInput.BUTTONID.POWER2:
                UsePotion(1);
                break;
        }
    }

    /// <summary>
    /// Drinks one potion of the class (0 health, 1 rage) from the inventory.
    /// </summary>
    private void UsePotion(int drugClass)
    {
        if (_playerController == null || !_playerController.IsAlive || GameManager.Instance == null)
        {
            return;
        }
        PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
        ItemInventory potion = null;
        foreach (ItemInventory item in inventory.Inventory)
        {
            if (ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Drug && item.ItemData._class == drugClass && item.Amount > 0)
            {
                potion = item;
                break;
            }
        }
        if (potion == null)
        {
            return;
        }
        potion.Amount--;
        if (drugClass == 0)
        {
            _playerController.UsePotionAddHitPoint();
        }
        else
        {
            _playerController.UsePotionAddMana();
        }
        RefreshPotionIcons();
        GameManager.Instance.Save();
    }

    private void RefreshPotionIcons()
    {
        if (_buttonInput == null || GameManager.Instance == null)
        {
            return;
        }
        PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
        _buttonInput.SetHCIconState(0, inventory.GetDrugCount(0) > 0);
        _buttonInput.SetHCIconState(1, inventory.GetDrugCount(1) > 0);
    }

    public void ForceLockButton(ButtonInput.BUTTONID buttonId, float time)
    {
        if (_buttonInput != null)
        {
            _buttonInput.ForceLockButton(buttonId, time);
        }
    }

    /// <summary>
    /// Entering a tutorial block zone starts the block lesson.
    /// </summary>
    public static void OnTutorialBlock(Collider zone, Collider other, int triggerId, TRIGGER_STATE state)
    {
        if (state != TRIGGER_STATE.ENTER || Instance == null || TutorialManager.Instance.IsTutorialBlockFinish)
        {
            return;
        }
        TutorialManager.Instance.IsTutorialBlock = true;
    }

    /// <summary>
    /// An enemy attacks during the block lesson: the block button is pointed at.
    /// </summary>
    public void TutorialBlockReady(Vector3 enemyPos)
    {
        if (_buttonInput != null && !TutorialManager.Instance.IsTutorialBlockFinish)
        {
            _buttonInput.DestroyBlockArrow();
            _buttonInput.ShowBlockArrow();
        }
    }

    /// <summary>
    /// Holding block during the lesson finishes it.
    /// </summary>
    public void PressBlockButton()
    {
        if (!TutorialManager.Instance.IsTutorialBlock)
        {
            return;
        }
        TutorialManager.Instance.IsTutorialBlock = false;
        TutorialManager.Instance.IsTutorialBlockFinish = true;
        if (_buttonInput != null)
        {
            _buttonInput.DestroyBlockArrow();
        }
    }
    #endregion

    #region pause and currency
    public void Pause()
    {
        _inPause = true;
        Time.timeScale = 0f;
        if (_pauseWindow != null)
        {
            _pauseWindow.Show();
        }
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.pause();
        }
    }

    public void Resume()
    {
        _inPause = false;
        Time.timeScale = 1f;
        if (_pauseWindow != null)
        {
            _pauseWindow.MoveOut();
        }
        if (BossRushTimerController.Instance != null && !isShowingResurgeWindow)
        {
            BossRushTimerController.Instance.resume();
        }
    }

    public void GoIAPPopup()
    {
        IAPManager.Instance.ShowIapPurchaseConfirmHc();
    }

    /// <summary>
    /// Hard currency spent in combat leaves the profile at once and is also kept under "CrashHc",
    /// which the next start refunds if this level never ended; ClearCrashHc forgets it.
    /// </summary>
    public void UseHcInGame(int hc)
    {
        GameManager.Instance.PlayerProfile.AddHardCurrency(-hc);
        PlayerPrefs.SetInt("CrashHc", PlayerPrefs.GetInt("CrashHc", 0) + hc);
        PlayerPrefs.Save();
        GameManager.Instance.Save();
    }

    public void ClearCrashHc()
    {
        PlayerPrefs.SetInt("CrashHc", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Logs how far the waves got when the level is left; reason names why.
    /// </summary>
    public void CheckSendWaveEvent(string reason)
    {
        Debug.Log("Wave event " + reason + ": " + _clearedGroups.Count + "/" + _mainGroups.Count + " groups cleared in " + (GameManager.Instance != null ? GameManager.Instance.SelectedStageId : string.Empty));
    }
    #endregion

    #region bag and loot
    /// <summary>
    /// Opens the treasure box of the level: what was picked up is in the profile's temporary
    /// inventory.
    /// </summary>
    public void ShowCombatBag()
    {
        _boxIsOpen = true;
    }

    /// <summary>
    /// Moves the picked-up loot into the inventory; when the bag has no room the rest is sold and
    /// the player told.
    /// </summary>
    public void AlertAddItemToInventory()
    {
        PlayerProfile profile = GameManager.Instance.PlayerProfile;
        if (profile.TempInventory.Inventory.Count == 0)
        {
            return;
        }
        if (profile.TemInventoryCanAllAddToInventory())
        {
            profile.TempInventoryAddToInventory();
        }
        else
        {
            profile.TempInventoryDoSell();
            if (MessageController.Instance != null)
            {
                MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_WARNING_NOT_ENOUGH_INVENTORY"));
            }
        }
        if (HomeUIController.Instance != null)
        {
            HomeUIController.Instance.IsThereNewInInventory = true;
        }
        GameManager.Instance.Save();
    }
    #endregion

    #region waves
    private void CollectSpawnPoints()
    {
        SpawnPointInfo[] points = FindObjectsOfType(typeof(SpawnPointInfo)) as SpawnPointInfo[];
        if (points == null)
        {
            return;
        }
        foreach (SpawnPointInfo point in points)
        {
            if (_playerspawn != null && point.gameObject == _playerspawn)
            {
                continue;
            }
            if (point._enemyIds == null || point._enemyIds.Length == 0)
            {
                continue;
            }
            List<SpawnPointInfo> group;
            if (!_groups.TryGetValue(point._triggerId, out group))
            {
                group = new List<SpawnPointInfo>();
                _groups[point._triggerId] = group;
                if (point._triggerId < _dragonWaveGroupId)
                {
                    _mainGroups.Add(point._triggerId);
                }
            }
            group.Add(point);
        }
    }

    public static void EnemySpawnTrigger(Collider zone, Collider other, int triggerId, TRIGGER_STATE state)
    {
        if (state == TRIGGER_STATE.ENTER && Instance != null)
        {
            Instance.StartGroup(triggerId);
        }
    }

    /// <summary>
    /// A side path's group: it spawns like any other but is not needed to win.
    /// </summary>
    public static void BranchEnemySpawnTrigger(Collider zone, Collider other, int triggerId, TRIGGER_STATE state)
    {
        if (state == TRIGGER_STATE.ENTER && Instance != null)
        {
            if (!Instance._branchGroups.Contains(triggerId))
            {
                Instance._branchGroups.Add(triggerId);
                Instance._mainGroups.Remove(triggerId);
            }
            Instance.StartGroup(triggerId);
        }
    }

    /// <summary>
    /// Closes the doors of the group with this id behind the player.
    /// </summary>
    public static void CloseDoorTrigger(Collider zone, Collider other, int triggerId, TRIGGER_STATE state)
    {
        if (state != TRIGGER_STATE.ENTER || Instance == null)
        {
            return;
        }
        List<SpawnPointInfo> group;
        if (Instance._groups.TryGetValue(triggerId, out group))
        {
            foreach (SpawnPointInfo point in group)
            {
                if (point._door != null)
                {
                    point._door.SendMessage("OnDoorClose", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Tells the mechanism the zone belongs to that the player came in or went out.
    /// </summary>
    public static void ActiveMechanismTrigger(Collider zone, Collider other, int triggerId, TRIGGER_STATE state)
    {
        if (zone == null)
        {
            return;
        }
        Transform target = zone.transform.parent != null ? zone.transform.parent : zone.transform;
        target.gameObject.BroadcastMessage(state == TRIGGER_STATE.ENTER ? "OnMechanismActive" : "OnMechanismDeactive", triggerId, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only the owner of the enemies (the single player or the host) spawns; a group starts once.
    /// </summary>
    private void StartGroup(int groupId)
    {
        if (_groupWave.ContainsKey(groupId) || !_groups.ContainsKey(groupId))
        {
            return;
        }
        _groupWave[groupId] = -1;
        _groupEnemies[groupId] = new List<GameObject>();
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled && !NetworkManager.Instance._isServer)
        {
            return;
        }
        float timeLimit = 0f;
        foreach (SpawnPointInfo point in _groups[groupId])
        {
            timeLimit = Mathf.Max(timeLimit, point._timeLimit);
        }
        if (timeLimit > 0f)
        {
            _waveTime = timeLimit;
            _isWaveTimerOn = true;
        }
        SpawnNextWave(groupId);
    }

    /// <summary>
    /// Spawns the next wave index that has points; false when the group has none left.
    /// </summary>
    private bool SpawnNextWave(int groupId)
    {
        int current = _groupWave[groupId];
        int next = int.MaxValue;
        foreach (SpawnPointInfo point in _groups[groupId])
        {
            if (point._waveIndex > current && point._waveIndex < next)
            {
                next = point._waveIndex;
            }
        }
        if (next == int.MaxValue)
        {
            return false;
        }
        _groupWave[groupId] = next;
        foreach (SpawnPointInfo point in _groups[groupId])
        {
            if (point._waveIndex != next)
            {
                continue;
            }
            foreach (string enemyId in point._enemyIds)
            {
                GameObject enemy = GameManager.Instance.SpawnEnemy(enemyId, point.transform.position, point.FaceRotation);
                if (enemy == null)
                {
                    continue;
                }
                if (IsArenaLevel())
                {
                    enemy.transform.localScale *= EnemyCommonScaleFactor;
                }
                _groupEnemies[groupId].Add(enemy);
                ActionController controller = enemy.GetComponent<ActionController>();
                if (controller != null && !_enemys.Contains(controller))
                {
                    _enemys.Add(controller);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Every unit that dies reports here once it has faded out: it leaves the enemy list and the
    /// level (back to the pool it came from), and its group moves on once the wave is gone.
    /// </summary>
    public void ReceiveEnemyDead(GameObject obj)
    {
        ActionController controller = obj != null ? obj.GetComponent<ActionController>() : null;
        if (controller != null)
        {
            _enemys.Remove(controller);
            if (controller.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && GameManager.Instance != null)
            {
                GameManager.Instance.PlayerProfile.AddKill(GameManager.Instance.EnemyDataManager[controller._id]._type);
            }
        }
        List<int> groupIds = new List<int>(_groupEnemies.Keys);
        foreach (int groupId in groupIds)
        {
            List<GameObject> alive = _groupEnemies[groupId];
            if (!alive.Remove(obj) || alive.Count > 0)
            {
                continue;
            }
            if (!SpawnNextWave(groupId))
            {
                GroupCleared(groupId);
            }
        }
        GameObjectPool.Instance.Release(obj);
    }

    /// <summary>
    /// A unit started dying; KillCount counts them for the level.
    /// </summary>
    public void onReceiveEnemyKilled()
    {
        _killCount++;
    }

    public int KillCount
    {
        get { return _killCount; }
    }
    private int _killCount = 0;

    private void GroupCleared(int groupId)
    {
        _groupEnemies.Remove(groupId);
        // The flying dragon lands once its wave is dead, and leaves its crystal stage once the
        // crystals are broken.
        GameObject dragon = groupId == _dragonWaveGroupId || groupId == _dragonCrystalGroupId ? GameObject.FindWithTag("dragon") : null;
        if (dragon != null)
        {
            dragon.SendMessage(groupId == _dragonWaveGroupId ? "Land" : "GoToNextBossStage", SendMessageOptions.DontRequireReceiver);
        }
        _isWaveTimerOn = false;
        if (_hud != null)
        {
            _hud.SetTimer(-1);
        }
        OnRPCOpenDoors(groupId);
        // A match's other game spawns no waves of its own, so it opens its doors as the host does.
        SendRPCToOthers("OnRPCOpenDoors", groupId);
        if (!_clearedGroups.Contains(groupId))
        {
            _clearedGroups.Add(groupId);
        }
        foreach (int main in _mainGroups)
        {
            if (!_clearedGroups.Contains(main))
            {
                return;
            }
        }
        MissionFinished(true, true);
    }

    public void StopTimer(EW_Timer timer)
    {
        if (timer == EW_Timer.WAVE_LIMITED)
        {
            _isWaveTimerOn = false;
        }
    }

    public void SetDoorArrow(Transform door)
    {
        RemoveDoorArrow();
        if (_doorArrowPrefab == null || door == null)
        {
            return;
        }
        _doorArrow = Instantiate(_doorArrowPrefab, door.position, Quaternion.identity) as GameObject;
        Arrow arrow = _doorArrow.GetComponent<Arrow>();
        if (arrow != null && Player != null)
        {
            arrow.PlayerTransform = Player.transform;
            arrow.Self = door;
        }
    }

    public void RemoveDoorArrow()
    {
        if (_doorArrow != null)
        {
            Destroy(_doorArrow);
            _doorArrow = null;
        }
    }

    /// <summary>
    /// The prefab network spawns name, and whether the pool caches it.
    /// </summary>
    public GameObject GetEnemyPrefabByName(string prefabName, out bool isNeedCache)
    {
        isNeedCache = false;
        Enemy enemy = EnemyManager != null ? EnemyManager.GetEnemyWithPrefabName(prefabName) : null;
        if (enemy == null)
        {
            return null;
        }
        isNeedCache = enemy._isNeedCache;
        return enemy.Prefab;
    }

    /// <summary>
    /// Walks each player in the level (a match's other warrior too) through the trigger zones, as
    /// the physics engine would: a zone's box that a player enters gets OnTriggerEnter, and one it
    /// leaves OnTriggerExit.
    /// </summary>
    private void CheckTriggers()
    {
        foreach (GameObject player in _players)
        {
            CheckTriggers(player);
        }
    }

    private void CheckTriggers(GameObject player)
    {
        Collider playerCollider = player.collider;
        if (playerCollider == null)
        {
            return;
        }
        Vector3 pos = player.transform.position;
        foreach (Trigger trigger in _triggers)
        {
            if (trigger == null)
            {
                continue;
            }
            BoxCollider box = trigger.GetComponent<BoxCollider>();
            bool inside = box != null && box.enabled && trigger.gameObject.active && IsInside(box, pos);
            KeyValuePair<Trigger, Collider> entry = new KeyValuePair<Trigger, Collider>(trigger, playerCollider);
            bool wasInside = _triggersInside.Contains(entry);
            if (inside && !wasInside)
            {
                _triggersInside.Add(entry);
                trigger.OnTriggerEnter(playerCollider);
            }
            else if (!inside && wasInside)
            {
                _triggersInside.Remove(entry);
                trigger.OnTriggerExit(playerCollider);
            }
        }
    }

    /// <summary>
    /// Tells the warriors and enemies whose colliders overlap, as the physics engine would: each
    /// gets OnTriggerEnter with the other's collider, then OnTriggerStay every frame they still
    /// overlap, and OnTriggerExit once apart. CharController pushes a unit out of another with them.
    /// </summary>
    private void CheckBodies()
    {
        List<Collider> bodies = new List<Collider>();
        foreach (GameObject player in _players)
        {
            if (player != null && player.collider != null)
            {
                bodies.Add(player.collider);
            }
        }
        foreach (ActionController enemy in _enemys)
        {
            if (enemy != null && enemy.collider != null)
            {
                bodies.Add(enemy.collider);
            }
        }
        List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
        for (int i = 0; i < bodies.Count; i++)
        {
            for (int j = i + 1; j < bodies.Count; j++)
            {
                Collider a = bodies[i];
                Collider b = bodies[j];
                if (!a.enabled || !b.enabled || !a.bounds.Intersects(b.bounds))
                {
                    continue;
                }
                KeyValuePair<Collider, Collider> entry = new KeyValuePair<Collider, Collider>(a, b);
                string message = _bodiesTouching.Contains(entry) ? "OnTriggerStay" : "OnTriggerEnter";
                touching.Add(entry);
                a.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                b.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
        foreach (KeyValuePair<Collider, Collider> entry in _bodiesTouching)
        {
            if (!touching.Contains(entry) && entry.Key != null && entry.Value != null)
            {
                entry.Key.SendMessage("OnTriggerExit", entry.Value, SendMessageOptions.DontRequireReceiver);
                entry.Value.SendMessage("OnTriggerExit", entry.Key, SendMessageOptions.DontRequireReceiver);
            }
        }
        _bodiesTouching = touching;
    }

    private static bool IsInside(Collider box, Vector3 pos)
    {
        Vector3 c = box.bounds.center;
        Vector3 e = box.bounds.extents;
        return Mathf.Abs(pos.x - c.x) <= e.x && Mathf.Abs(pos.z - c.z) <= e.z;
    }
    #endregion

    #region level end
    /// <summary>
    /// Ends the level once. A win shows the summary after _summaryDelay; a loss goes home. With
    /// sync the other peers end theirs too.
    /// </summary>
    public void MissionFinished(bool isWin, bool isSync)
    {
        if (_isFinished)
        {
            return;
        }
        _isFinished = true;
        _isWaveTimerOn = false;
        PlayerAcceptInput = false;
        // A level ended while this player lay dead (a match's host won) takes the revive window away.
        if (isShowingResurgeWindow)
        {
            isShowingResurgeWindow = false;
            _resurgeWindow.MoveOut();
        }
        if (isSync)
        {
            SendRPCToOthers("OnRPCMissionFinished", isWin);
        }
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.pause();
        }
        if (!isWin)
        {
            CheckSendWaveEvent("lose");
            // After a lost level the store opens and recommends a purchase for it (HomeUIController).
            GameManager.Instance.GoToStore = true;
            GameManager.Instance.NeedTryShowFailRecommendInStore = true;
            BackHome();
            return;
        }
        RecordVictory();
        // The other game's summary shows this player's score and rank (OnRPCGetFinalScore).
        int timeScore, combatScore, lvlScore, comboScore, totalScore, passTime;
        string rank;
        GameManager.Instance.CountFinalScore(out timeScore, out combatScore, out lvlScore, out comboScore, out totalScore, out rank, out passTime);
        _playerController.SendRPC("OnRPCGetFinalScore", RPCMode.Others, totalScore, rank);
        if (IsArenaLevel() && BossRushManager.Instance != null)
        {
            int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
            if (index >= 0)
            {
                BossRushManager.Instance.finishLevel(index);
            }
        }
        CheckSendWaveEvent("win");
        StartCoroutine(ShowSummary());
    }

    /// <summary>
    /// The profile keeps the win, play time, best combo and the next level of the tower unlocked;
    /// a win of the floor a tower quest names (the tower's last) also opens the towers after it.
    /// </summary>
    private void RecordVictory()
    {
        GameManager gm = GameManager.Instance;
        string levelId = gm.SelectedStageId;
        PlayerProfile profile = gm.PlayerProfile;
        profile.MissionSuccess(levelId);
        profile.AddPlayTime(gm.LevelPlayTime);
        if (gm.MaxComboHit > profile.MaxCombo)
        {
            profile.MaxCombo = gm.MaxComboHit;
        }
        string nextLevelId = gm.LevelManager.GetNextLevel(levelId);
        if (nextLevelId != levelId)
        {
            profile.UnlockLevel(nextLevelId, 1);
        }
        foreach (MissionDataBase missions in MissionManager.Instance.Databases)
        {
            foreach (MissionData mission in missions.DataList)
            {
                if (mission.Type != MissionType.FinishTower || mission.SubMissionType != levelId)
                {
                    continue;
                }
                foreach (TowerData tower in gm._towerDataBase._dataTable)
                {
                    // Dungeons open by player level instead.
                    if (!tower._isDungeon && tower.preTowerId == gm.LevelManager[levelId]._towerId)
                    {
                        profile.UnlockTower(tower._towerId);
                    }
                }
            }
        }
    }

    [RPC]
    void OnRPCOpenDoors(int groupId)
    {
        foreach (SpawnPointInfo point in _groups[groupId])
        {
            if (point._door != null)
            {
                point._door.SendMessage("OnDoorActive", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    [RPC]
    void OnRPCMissionFinished(bool isWin)
    {
        MissionFinished(isWin, false);
    }

    private IEnumerator ShowSummary()
    {
        yield return new WaitForSeconds(_summaryDelay);
        if (BossRushTimerController.Instance != null)
        {
            BossRushTimerController.Instance.hide();
        }
        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && MultiSummaryController.Instance != null)
        {
            MultiSummaryController.Instance.ShowVictory();
        }
        else if (SummaryUIController.Instance != null)
        {
            SummaryUIController.Instance.ShowVictory(
                Button("IDS_BUTTON_INVENTORY", "BackInventory"),
                Button("IDS_SKILL", "GoToSkill"),
                Button("IDS_BUTTON_NEXT_LEVEL", "GoToNext"),
                GameManager.Instance.PlayerProfile.TempInventory.Inventory.Count > 0);
        }
        GameManager.Instance.Save();
    }

    private ButtonConfig Button(string textId, string method)
    {
        ButtonConfig config = new ButtonConfig();
        config._text = LanguageTextManager.GetString(textId);
        config.script = this;
        config._method = method;
        return config;
    }

    [RPC]
    void OnRPCRemoteQuit()
    {
        if (MessageController.Instance != null)
        {
            MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_POPUP_DISCONNECTED_WITH_HOST"));
        }
    }

    public void BackHome()
    {
        GoHome(null);
    }

    public void BackInventory()
    {
        GoHome("inventory");
    }

    public void GoToSkill()
    {
        GoHome("skill");
    }

    public void BackToStore()
    {
        GoHome("store");
    }

    public void BackToGCLobby()
    {
        GoHome("gclobby");
    }

    public void GoToNext()
    {
        GoHome("levelselect");
    }

    /// <summary>
    /// Leaves combat for HOME; panel names the home screen to open, which HomeUIController opens
    /// from GameManager's GoTo flags once the home scene has started.
    /// </summary>
    private void GoHome(string panel)
    {
        _inPause = false;
        ClearCrashHc();
        if (SummaryUIController.Instance != null)
        {
            SummaryUIController.Instance.Hide();
        }
        GameManager gm = GameManager.Instance;
        switch (panel)
        {
            case "inventory":
                gm.GoToInventory = true;
                break;
            case "skill":
                gm.GoToSkill = true;
                break;
            case "store":
                gm.GoToStore = true;
                break;
            case "gclobby":
                gm.GoToGCLobby = true;
                break;
            case "levelselect":
                gm.GoToLevelSelect = true;
                break;
        }
        gm.GotoState(GameManager.State.HOME);
    }
    #endregion

    #region dragon and arena
    public bool IsDragonLevel()
    {
        return GameManager.Instance != null && GameManager.Instance.IsDragonLevel();
    }

    public bool IsArenaLevel()
    {
        return GameManager.Instance != null && GameManager.Instance.IsArenaLevel();
    }

    public DragonData GetDragonData()
    {
        return _dragonData;
    }

    public void ShowDragonMessage(int stage)
    {
        if (stage >= 0 && stage < _dragonMessageIds.Length && !string.IsNullOrEmpty(_dragonMessageIds[stage]) && MessageController.Instance != null)
        {
            MessageController.Instance.AddMessage(LanguageTextManager.GetString(_dragonMessageIds[stage]));
        }
    }

    public void SpawnDragonWaveEnemys()
    {
        _groupWave.Remove(_dragonWaveGroupId);
        StartGroup(_dragonWaveGroupId);
    }

    public void SpawnDragonCrystal()
    {
        _groupWave.Remove(_dragonCrystalGroupId);
        StartGroup(_dragonCrystalGroupId);
    }

    public void SendDragonDamagePercentToClient()
    {
        SendRPCToOthers("OnRPCDragonDamagePercent", _damagePercentFromPlayer[0], _damagePercentFromPlayer[1]);
    }

    [RPC]
    void OnRPCDragonDamagePercent(float p0, float p1)
    {
        _damagePercentFromPlayer[0] = p0;
        _damagePercentFromPlayer[1] = p1;
    }

    public void ReportDragonPointLeaderboard()
    {
        Social.ReportScore(GameManager.Instance.PlayerProfile.DragonPoint, _dragonPointLeaderboardId, delegate(bool success)
        {
            Debug.Log("Dragon point report " + (success ? "sent" : "failed"));
        });
    }
    #endregion

    #region camera
    /// <summary>
    /// Sets the camera here and on the other peers.
    /// </summary>
    public void ChangeCameraState(EW_CAMERA_TYPE type, int subType, string focusName)
    {
        OnRPCChangeCameraState((int)type, subType, focusName);
        SendRPCToOthers("OnRPCChangeCameraState", (int)type, subType, focusName);
    }

    /// <summary>
    /// NORMAL blends back to the default camera; the focus types blend to the FeatureCamera on
    /// the object named focusName, and a missing one leaves the camera as it is. subType is the
    /// blend time in seconds.
    /// </summary>
    [RPC]
    public void OnRPCChangeCameraState(int type, int subType, string focusName)
    {
        CameraController camera = CameraController.Inst();
        if (camera == null)
        {
            return;
        }
        FeatureCamera feature = null;
        if ((EW_CAMERA_TYPE)type != EW_CAMERA_TYPE.NORMAL && !string.IsNullOrEmpty(focusName))
        {
            GameObject focus = GameObject.Find(focusName);
            if (focus == null)
            {
                return;
            }
            feature = focus.GetComponent<FeatureCamera>();
            if (feature == null)
            {
                return;
            }
        }
        camera.SetFeatureCamera(feature, subType, null, string.Empty);
    }
    #endregion

    private void SendRPCToOthers(string method, params object[] args)
    {
        if (NetworkManager.Instance == null || !NetworkManager.Instance.IsMultiplayerEnabled)
        {
            return;
        }
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            PhotonView view = PhotonView;
            if (view != null)
            {
                view.RPC(method, PhotonTargets.Others, args);
            }
        }
        else if (networkView != null)
        {
            networkView.RPC(method, RPCMode.Others, args);
        }
    }
}
