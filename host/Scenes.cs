// The game's scenes as short lists of its components on named objects: the boot scene (the
// GameManager and the managers that live across scenes), the home map "WorldMap_first_playable",
// each level's map scene, "combatScene" and the skill camera preview. Load is the
// Application.SceneLoader. Inspector references are left to the Filler (blank placeholders,
// tables from data/) unless set here.
using System;
using UnityEngine;

public static class Scenes
{
    static readonly string[] HomePanels =
    {
        "HomePanel", "StorePanel", "InventoryPanel", "StageSelect", "LevelSelectPanel", "Options",
        "MissionPanel", "LobbyPanel", "RoomPanel", "GameCenterLobbyPanel", "ServerPanel",
        "SkillUpgradePanel", "EquipmentUpgradePanel", "WeaponUpgradePanel", "UpgradeSuccessPanel",
        "BlackSmithPanel", "DeconstructPanel", "DragonTitlePanel"
    };

    // The item name colours by rarity (weapon and armour _rareColor 1...5).
    static readonly Color[] RareColors = { Color.white, Color.green, Color.blue, new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };

    /// <summary>The first scene: registers the scene loader and wakes the GameManager (whose
    /// Start then asks for the tutorial level or the home map).</summary>
    public static void BuildBoot()
    {
        Application.SceneLoader = Load;
        // The Resources assets (the equipment pieces "Items/ID" and their drops "Items/ID_drop"):
        // prefabs laid out in data/prefabs/PATH.json, built once a boot; an item's art
        // "Items/ID_pic" without one is a blank sprite.
        System.Collections.Generic.Dictionary<string, GameObject> assets = new System.Collections.Generic.Dictionary<string, GameObject>();
        Resources.Assets = delegate(string path, Type t)
        {
            GameObject p;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (!assets.TryGetValue(path, out p))
                assets[path] = p = Character(path, name) ?? (path.EndsWith("_pic") ? Prefab(name, null, typeof(PackedSprite)) : null);
            return p == null || t == typeof(UnityEngine.Object) || t == typeof(GameObject) ? p : (UnityEngine.Object)p.GetComponent(t);
        };
        SceneBuild s = new SceneBuild();
        // SceneManager keeps this root (DontDestroyOnLoad), and with it the managers under it,
        // which wake after the GameManager has built its tables and loaded the save.
        GameManager gm = s.Add<GameManager>("GameManager");
        gm._sceneManager = s.Add<SceneManager>("GameManager");
        // Its tables come from data/ by class name (the Filler), the second ones of a class here.
        gm._enemyDataList2 = Assets.Load<EnemyDataBase>("EnemyDataBase2");
        gm._armorEquipmentUpdateCostDataList = Assets.Load<EquipmentUpdateCostDataList>("EquipmentUpdateCostDataList_Armor");
        gm._dragonArmorUpgradeDataBase = Assets.Load<DragonEquipmentUpgradeCostDataBase>("DragonEquipmentUpgradeCostDataBase_Armor");
        // The loading tips (string ids) that SceneManager shows while a scene loads.
        s.Add<TipManager>("GameManager")._loadingTips = new string[] { "IDS_LOADING_TIP_01", "IDS_LOADING_TIP_02", "IDS_LOADING_TIP_03" };
        s.Obj("GameManager/LoadingTip", typeof(LoadingTip));
        s.Obj("GameManager/AppManager", typeof(AppManager));
        // The ads placements that the store, tutorial and offers show.
        PluginManager plugins = s.Add<PluginManager>("GameManager/PluginManager");
        plugins._PlayHavenPlacementMoregame = "more_games";
        plugins._PlayHavenPlacementLaunchgame = "game_launch";
        plugins._PlayHavenPlacementStoreLaunch = "store_launch";
        plugins._PlayHavenPlacementTjclosed = "tapjoy_closed";
        plugins._PlayHavenPlacementIapCancelledInStore = "iap_cancelled_in_store";
        plugins._PlayHavenPlacementTutorialStart = "tutorial_start";
        plugins._PlayHavenPlacementTutorialEnd = "tutorial_end";
        plugins._PlayHavenPlacementLevelCompleted = "level_completed";
        s.Add<NetworkManager>("GameManager/NetworkManager")._networkSyncComponentPrefab = NetworkSyncComponent();
        s.Obj("GameManager/NetworkManager", typeof(PhotonView), typeof(NetworkView));
        // A player hosts a Game Center match unless he accepts an invite (the inspector's value).
        s.Add<NetworkManager>("GameManager/NetworkManager")._isGCHost = true;
        s.Obj("GameManager/IAPManager", typeof(IAPManager));
        s.Obj("GameManager/StoreDataManager", typeof(StoreDataManager));
        s.Obj("GameManager/GiftManager", typeof(GiftManager));
        s.Obj("GameManager/IAPRecommendManager", typeof(IAPRecommendManager));
        s.Obj("GameManager/DailyBonusManager", typeof(DailyBonusManager));
        s.Obj("GameManager/MissionManager", typeof(MissionManager));
        s.Obj("GameManager/BossRushManager", typeof(BossRushManager));
        s.Obj("GameManager/SoundManager", typeof(SoundManager));
        s.Obj("GameManager/TutorialManager", typeof(TutorialManager));
        s.Obj("GameManager/ZenmetorPushManager", typeof(ZenmetorPushManager));
        s.Obj("GameManager/FlurryBehaviourScript", typeof(FlurryBehaviourScript));
        s.Obj("GameManager/GCReceiver", typeof(GCReceiver));
        s.Obj("GameManager/GameCenterMultiplayerEventListener", typeof(GameCenterMultiplayerEventListener));
        s.Add<StateMessagePopupManager>("GameManager/StateMessagePopupManager")._generalPopupPrefab = Prefab("GeneralPopup", null, typeof(GeneralPopupControl));
        s.Finish();
        // Photon's settings name the first server of the game's list (Game Center's link goes there).
        PhotonNetwork.PhotonServerSettings.ServerAddress = gm.LateGameConst.PHOTON_SERVER_ADDRESS[0];
    }

    /// <summary>The scene loader: builds the named scene's objects.</summary>
    public static void Load(string scene)
    {
        SceneBuild s = new SceneBuild();
        if (scene == "WorldMap_first_playable") Home(s);
        else if (scene == "combatScene") Combat(s);
        else if (scene == "SkillCameraEditorScene") SkillCameraEditor(s);
        else if (scene == "TestGetUserInfoLib") s.Obj("TestGetUserInfoLib", typeof(TestGetUserInfoLib));
        else Map(s, scene);
        s.Finish();
    }

    // ---------------- the home map ----------------

    static void Home(SceneBuild s)
    {
        s.Obj("MainCamera", typeof(Camera)).tag = "MainCamera";
        UICamera(s);
        s.Obj("Ground", typeof(CollisionTile));
        s.Obj("Managers", typeof(MaterialManager));
        s.Obj("CameraAnchors/towerSelection", typeof(TowerViewAnimation));
        // The warrior shown on the map: its collider, its idle, showing-off and run clips (single
        // and dual wield), its animated model and the attack_offset node its moves read.
        s.Obj("PlayerSimple", typeof(PlayerSimple), typeof(BoxCollider));
        s.Add<StateBase>("PlayerSimple")._stateCodeInfo = new StateCodeInfo[]
        {
            new StateCodeInfo { _state = EW_STATE_LIST.STATE_IDLE, _aniName = new string[] { "idle", "idle_dual" } },
            new StateCodeInfo { _state = EW_STATE_LIST.STATE_IDLE_1, _aniName = new string[] { "idle_1", "idle_1_dual" } },
            new StateCodeInfo { _state = EW_STATE_LIST.STATE_RUN, _aniName = new string[] { "run", "run_dual" } },
        };
        s.Obj("PlayerSimple/model", typeof(Animation), typeof(AnimationViewer));
        s.Obj("PlayerSimple/attack_offset");
        Popups(s);

        // The home screen: a panel manager over its screens; the home panel's buttons are set
        // in the inspector to call HomeUIController.
        HomeUIController home = s.Add<HomeUIController>("HomeUI");
        // Its panels wake with the scene, then all but the first one are dismissed. Each screen's
        // controls sit in the panel that shows them; the store and inventory tabs bring in theirs.
        UIPanelManager panels = s.Add<UIPanelManager>("HomeUI");
        foreach (string p in HomePanels) s.Obj("HomeUI/" + p, typeof(UIPanel));
        panels.initialPanel = s.Add<UIPanel>("HomeUI/HomePanel");
        (home._storeTab = s.Add<UIPanelTab>("HomeUI/_storeTab")).panel = s.Add<UIPanel>("HomeUI/StorePanel");
        (home._inventoryTab = s.Add<UIPanelTab>("HomeUI/_inventoryTab")).panel = s.Add<UIPanel>("HomeUI/InventoryPanel");
        home._inventoryBack = s.Add<UIButton>("HomeUI/InventoryPanel/_inventoryBack");
        home._storeBack = s.Add<UIButton>("HomeUI/StorePanel/_storeBack");
        home._upgradeBack = s.Add<UIButton>("HomeUI/EquipmentUpgradePanel/_upgradeBack");
        // The options screen: a panel manager over its Sound, Server (the server picker, with its
        // button list) and About pages, each brought in by its tab.
        OptionsController options = s.Add<OptionsController>("HomeUI/Options");
        options._itemCardPrefab = Prefab("AboutCard", null);
        s.Add<UIPanelManager>("HomeUI/Options").initialPanel = s.Add<UIPanel>("HomeUI/Options/SoundPanel");
        (options._soundTab = s.Add<UIPanelTab>("HomeUI/Options/_soundTab")).panel = s.Add<UIPanel>("HomeUI/Options/SoundPanel");
        (options._serverTab = s.Add<UIPanelTab>("HomeUI/Options/_serverTab")).panel = s.Add<UIPanel>("HomeUI/Options/ServerPanel");
        (options._aboutTab = s.Add<UIPanelTab>("HomeUI/Options/_aboutTab")).panel = s.Add<UIPanel>("HomeUI/Options/AboutPanel");
        In(s, options, "HomeUI/Options/SoundPanel", "_musicButton", "_soundButton", "_soundText1", "_soundText2",
            "_notificationButton", "_notificationText", "_hideItemInStoreButton", "_hideItemInStoreText");
        In(s, options, "HomeUI/Options/AboutPanel", "_aboutText", "_aboutList", "_privacyButton");
        GameObject serverButton = Prefab("ServerButton", "Button", typeof(UIStateToggleBtn));
        s.Add<UIPanel>("HomeUI/Options/ServerPanel");
        ServerCfgController optionsServer = s.Add<ServerCfgController>("HomeUI/Options/ServerPanel");
        optionsServer._serverBtnPrefab = serverButton;
        // This page has no OK (ServerCfgController.Awake wires one only where there is one): a
        // tapped server is kept at once, and the player stays in the options.
        s.Then(delegate
        {
            UnityEngine.Object.DestroyImmediate(optionsServer._okButton.gameObject);
            optionsServer._okButton = null;
        });
        s.Obj("HomeUI/Options/ServerPanel/ServerList", typeof(UIScrollList));
        // The server picker asked before the first lobby: a home panel of its own, with OK.
        home._serverCfg = s.Add<UIPanel>("HomeUI/ServerPanel");
        s.Add<ServerCfgController>("HomeUI/ServerPanel")._serverBtnPrefab = serverButton;
        s.Obj("HomeUI/ServerPanel/ServerList", typeof(UIScrollList));
        s.Button("HomeUI/HomePanel/SinglePlayButton", home, "GoToSinglePlay");
        s.Button("HomeUI/HomePanel/StoreButton", home, "GoToStore");
        s.Button("HomeUI/HomePanel/InventoryButton", home, "GoToInventory");
        s.Button("HomeUI/HomePanel/SkillButton", home, "GoToSkillUpgrade");
        s.Button("HomeUI/HomePanel/QuestButton", home, "GoToQuest");
        s.Button("HomeUI/HomePanel/OptionsButton", home, "GoToOption");
        // The main menu writes the home buttons' labels.
        MainMenuController menu = s.Add<MainMenuController>("HomeUI/HomePanel/MainMenu");
        menu._singlePlayerText = s.Add<SpriteText>("HomeUI/HomePanel/SinglePlayButton/label");
        menu._shopText = s.Add<SpriteText>("HomeUI/HomePanel/StoreButton/label");
        menu._inventoryText = s.Add<SpriteText>("HomeUI/HomePanel/InventoryButton/label");
        menu._skillText = s.Add<SpriteText>("HomeUI/HomePanel/SkillButton/label");
        menu._questText = s.Add<SpriteText>("HomeUI/HomePanel/QuestButton/label");
        menu._btnQuestExclamationGreen = s.Obj("HomeUI/HomePanel/QuestButton/exclamationGreen", typeof(PackedSprite));
        menu._btnQuestExclamationYellow = s.Obj("HomeUI/HomePanel/QuestButton/exclamationYellow", typeof(PackedSprite));

        // Tower select: a button over each tower of the tower table.
        StageSelectController stages = s.Add<StageSelectController>("HomeUI/StageSelect/StageSelectUI");
        TowerDataBase towers = GameManager.Instance._towerDataBase;
        int count = towers == null ? 0 : towers._dataTable.Length;
        stages._towerSelectButtonControllers = new TowerSelectButtonController[count];
        for (int i = 0; i < count; i++)
        {
            string id = towers._dataTable[i]._towerId;
            TowerSelectButtonController b = s.Add<TowerSelectButtonController>("HomeUI/StageSelect/Tower_" + id);
            b._towerId = id;
            b._isDungeon = towers._dataTable[i]._isDungeon;
            stages._towerSelectButtonControllers[i] = b;
        }

        LevelSelectController levels = s.Add<LevelSelectController>("HomeUI/LevelSelectPanel/LevelSelectUI");
        levels._panel = s.Add<UIPanel>("HomeUI/LevelSelectPanel");
        levels._levelSelectButtons = s.Many<UIButton>(levels, "_levelSelectButtons", 10);
        levels._levelFinishedIcon = s.Many<PackedSprite>(levels, "_levelFinishedIcon", 10);
        levels._levelRankText = s.Many<SpriteText>(levels, "_levelRankText", 10);
        levels._dungeonTexts = s.Many<SpriteText>(levels, "_dungeonTexts", 10);
        levels._dragonLevelSelectButtons = s.Many<UIButton>(levels, "_dragonLevelSelectButtons", 5);
        levels._dragonLevelFinishedIcons = s.Many<PackedSprite>(levels, "_dragonLevelFinishedIcons", 5);
        levels._dragonLevelRankText = s.Many<SpriteText>(levels, "_dragonLevelRankText", 5);
        // A boss-rush stage button for each level of the boss rush table.
        BossRushManager rush = BossRushManager.Instance;
        levels._bossRushButtonControllers = s.Many<BossRushSelectButtonController>(levels, "_bossRushButtonControllers",
            rush == null || rush._levelDatas == null ? 0 : rush._levelDatas.Levels.Length);
        // The recommended item's background, one a rare colour (1...5).
        levels._weaponBg = s.Many<PackedSprite>(levels, "_weaponBg", 5);

        GameObject storeItem = Prefab("StoreItem", null, typeof(UIListItemContainer), typeof(StoreCardBoxController));
        storeItem.GetComponent<StoreCardBoxController>()._rareColors = RareColors;
        StoreUIController store = s.Add<StoreUIController>("HomeUI/StorePanel/StoreUI");
        store._storeItemPrefab = storeItem;
        // The screens' back buttons are the ones HomeUIController locks during the UI tutorial.
        store._buttonBack = home._storeBack;
        // The store's category filters are made in the filter panel that its filter button opens.
        StoreCategoryController category = s.Add<StoreCategoryController>("HomeUI/StorePanel/StoreCategoryUI");
        category._filterPrefab = Prefab("StoreFilter", null, typeof(StoreFilterHandler));
        category._filterPanel = s.Add<UIPanel>("HomeUI/StorePanel/StoreCategoryUI/_filterPanel");
        category._filterBaseAnchor = s.Obj("HomeUI/StorePanel/StoreCategoryUI/_filterPanel/_filterBaseAnchor").transform;
        InventoryController inventory = s.Add<InventoryController>("HomeUI/InventoryPanel/InventoryUI");
        inventory._itemCardPrefab = Prefab("ItemCard", null, typeof(UIListItemContainer), typeof(ItemCardBoxController));
        inventory._rareColors = RareColors;
        inventory._buttonBack = home._inventoryBack;
        s.Button("HomeUI/InventoryPanel/InventoryUI/_buttonEquip", inventory, "Equip");
        s.Button("HomeUI/InventoryPanel/InventoryUI/_buttonUpgrade", inventory, "UpGrade");
        s.Button("HomeUI/InventoryPanel/InventoryUI/_buttonSell", inventory, "Sell");
        s.Add<InventoryFilterController>("HomeUI/InventoryPanel/InventoryFilterUI")._filterButtonPrefab = Prefab("FilterButton", null, typeof(UIButton), typeof(FilterItemController));
        ItemDetailController detail = s.Add<ItemDetailController>("ItemDetailUI");
        detail._currentAttributeText = s.Many<SpriteText>(detail, "_currentAttributeText", 4);
        detail._equippedAttributeText = s.Many<SpriteText>(detail, "_equippedAttributeText", 4);
        // The compare view's "Tap to exit" (_infoText): a tap on the view closes it.
        s.Button("ItemDetailUI/TapToExit", detail, "Hide");
        s.Add<EquipmentUpgradeController>("HomeUI/EquipmentUpgradePanel/EquipmentUpgradeUI")._backButton = home._upgradeBack;
        s.Obj("HomeUI/UpgradeSuccessPanel/EquipmentUpgradeSuccessUI", typeof(EquipmentUpgradeSuccessUIController));
        // The skill screen's controls, on its panel: a route's coin button is named after its
        // upgrade key ("dash_damage"), its gem button KEY_gems, with its level and unlock texts.
        SkillUpgradeController skills = s.Add<SkillUpgradeController>("SkillUpgradeUI");
        skills._scButtons = new UIButton[9]; skills._hcButtons = new UIButton[9];
        skills._levelTexts = new SpriteText[9]; skills._unlockTexts = new SpriteText[9];
        string[] routes = { "dash_damage", "dash_rage", "dash_special", "defense_damage", "defense_rage", "defense_special", "charge_damage", "charge_rage", "charge_special" };
        for (int i = 0; i < 9; i++)
        {
            string at = "HomeUI/SkillUpgradePanel/" + routes[i];
            skills._scButtons[i] = s.Add<UIButton>(at);
            skills._hcButtons[i] = s.Add<UIButton>(at + "_gems");
            skills._levelTexts[i] = s.Add<SpriteText>(at + "/level");
            skills._unlockTexts[i] = s.Add<SpriteText>(at + "/unlock");
        }
        skills._upgradeAllButton = s.Add<UIButton>("HomeUI/SkillUpgradePanel/UpgradeAll");
        s.Button("HomeUI/SkillUpgradePanel/BackButton", skills, "BackButtonTapped");
        s.Obj("ItemPackDetailUI", typeof(ItemPackDetailController));
        s.Obj("IAPPackDetailUI", typeof(IAPPackDetailController));
        s.Obj("RecommendIAPPopup", typeof(RecommendIAPPopupController));
        s.Obj("IapOneTimeRecommendPopup", typeof(IapOneTimeRecommendPopupController));
        s.Obj("GangnamPopup", typeof(GangnamPopupController));
        // A daily bonus card's highlight carries the glow clip that today's card plays.
        GameObject bonusCard = Prefab("DailyBonusCard", null, typeof(UIListItemContainer), typeof(ItemDailyBonusCard));
        Prefab(bonusCard, "_highLight", typeof(Animation));
        s.Add<DailyBonusUIControler>("DailyBonusUI")._itemPrefab = bonusCard;
        MissionUIController missions = s.Add<MissionUIController>("HomeUI/MissionPanel/MissionUI");
        missions._missionCardPrefab = Prefab("MissionCard", null, typeof(UIListItemContainer), typeof(ItemMissionCardController));
        Prefab(missions._missionCardPrefab, "button/labelText", typeof(SpriteText));
        // (the reward label that the card names and hides with its button is that label)
        missions._missionCardPrefab.GetComponent<ItemMissionCardController>()._buttonText = missions._missionCardPrefab.transform.Find("button/labelText").GetComponent<SpriteText>();
        // The currency bar: its texts and buy buttons are on the bar that it shows and hides.
        HomeStatesBarController bar = s.Add<HomeStatesBarController>("StatesBar");
        bar._bar = s.Obj("StatesBar/_bar");
        In(s, bar, "StatesBar/_bar", "_scText", "_hcText", "_buyScButton", "_buyHcButton");
        s.Obj("DoubleCoinBuff", typeof(DoubleCoinBuffController));
        s.Obj("Notification", typeof(NotificationControl));

        // The lobby: create and back buttons, and the paged room list whose cards' join buttons
        // call OnJoin.
        LobbyController lobby = s.Add<LobbyController>("HomeUI/LobbyPanel/LobbyUI");
        s.Button("HomeUI/LobbyPanel/LobbyUI/CreateButton", lobby, "GoToCreateRoom");
        lobby._createButtonText = s.Add<SpriteText>("HomeUI/LobbyPanel/LobbyUI/CreateButton/label");
        s.Button("HomeUI/LobbyPanel/LobbyUI/BackButton", lobby, "BackToMainMenu");
        GameObject roomCard = Prefab("RoomCard", null, typeof(RoomCardBoxController));
        RoomCardBoxController card = roomCard.GetComponent<RoomCardBoxController>();
        card._joinButton.scriptWithMethodToInvoke = card;
        card._joinButton.methodToInvoke = "OnJoin";
        // (the list is kept out of the scene's parts that other screens' list fields pick from)
        s.At("HomeUI/LobbyPanel/LobbyUI/RoomCardList").AddComponent<UIPageScrollList>();
        s.Add<RoomCardListController>("HomeUI/LobbyPanel/LobbyUI/RoomCardList")._roomCardBoxPrefab = roomCard;
        // The room: start (shown to the host of a full room) and back buttons, two player cards.
        RoomController room = s.Add<RoomController>("HomeUI/RoomPanel/RoomUI");
        s.Button("HomeUI/RoomPanel/RoomUI/StartButton", room, "StartLevel");
        room._startButton = s.Add<UIButton>("HomeUI/RoomPanel/RoomUI/StartButton").gameObject;
        room._startButtonText = s.Add<SpriteText>("HomeUI/RoomPanel/RoomUI/StartButton/label");
        s.Button("HomeUI/RoomPanel/RoomUI/BackButton", room, "BackToLobby");
        PlayerCardListController players = s.Add<PlayerCardListController>("HomeUI/RoomPanel/RoomUI/PlayerCardList");
        players._playerCardBoxPrefab = Prefab("PlayerCard", null, typeof(PlayerCardBoxController));
        players._playerlist = new System.Collections.Generic.List<GameObject>();
        for (int i = 1; i <= 2; i++) players._playerlist.Add(s.Obj("HomeUI/RoomPanel/RoomUI/PlayerCardList/Player" + i, typeof(PlayerCardBoxController)));
        // The Game Center lobby: its photos are sprites.
        GameCenterLobbyController gc = s.Add<GameCenterLobbyController>("HomeUI/GameCenterLobbyPanel/GameCenterLobbyUI");
        gc._hostPhoto = s.Obj("HomeUI/GameCenterLobbyPanel/GameCenterLobbyUI/HostPhoto", typeof(Renderer), typeof(SimpleSprite));
        gc._clientPhoto = s.Obj("HomeUI/GameCenterLobbyPanel/GameCenterLobbyUI/ClientPhoto", typeof(Renderer), typeof(SimpleSprite));
    }

    // ---------------- a level's map ----------------

    // The level's ground: its settings (music, light), its walkable floor and, as
    // data/scenes/SCENE.json lists them (SceneBuild.FromJson), the spawn points, triggers and
    // mechanisms placed on it; without that file only the player's spawn point.
    const string DefaultLayout = "[{\"name\": \"PlayerSpawn\", \"components\": {\"SpawnPointInfo\": {}}}]";

    static void Map(SceneBuild s, string scene)
    {
        s.Obj(scene, typeof(SceneSettings), typeof(CollisionTile));
        string layout = Assets.Find("scenes/" + scene);
        s.FromJson(layout != null ? System.IO.File.ReadAllText(layout) : DefaultLayout, scene);
    }

    // ---------------- the combat scene ----------------

    static void Combat(SceneBuild s)
    {
        // The level's hub: the warrior it spawns (data/prefabs/PlayerWarrior.json) at the map's
        // "PlayerSpawn", and the enemy kinds of the enemy table, their prefabs built from
        // data/prefabs/ID.json (else Enemy.json), as SceneBuild.FromJson reads a layout.
        CombatController combat = s.Add<CombatController>("CombatController");
        combat.PlayerPrefab = Character("PlayerWarrior");
        combat.PlayerDualPrefab = combat.PlayerPrefab;   // the second player of a match: the same warrior here
        if (combat.PlayerPrefab == null) Debug.LogWarning("[host] no data/prefabs/PlayerWarrior.json: no player");
        combat._playerPrefabNames = new string[] { "PlayerWarriorDual", "PlayerWarrior" };
        combat._playerspawn = GameObject.Find("PlayerSpawn");
        // Its view for the match's RPCs (a scene view: the same number in every game).
        s.Add<PhotonView>("CombatController").viewID = new PhotonViewID(2, null);
        // The revive window's loot cards: a background a rarity (1...5) and the count text.
        combat._combatBag._bgColorPrefabs = new GameObject[5];
        for (int i = 0; i < 5; i++) combat._combatBag._bgColorPrefabs[i] = Prefab("BgColor" + (i + 1), null, typeof(PackedSprite));
        combat._combatBag._textNumber = Prefab("TextNumber", null, typeof(SpriteText));
        EnemyManager enemies = s.Add<EnemyManager>("CombatController");
        EnemyDataBase table = GameManager.Instance._enemyDataList;
        enemies._enemies = new Enemy[table == null ? 0 : table._dataTable.Length];
        for (int i = 0; i < enemies._enemies.Length; i++)
        {
            string id = table._dataTable[i]._id;
            enemies._enemies[i] = new Enemy();
            enemies._enemies[i]._id = id;
            enemies._enemies[i]._prefab = Character(id) ?? Character("Enemy", id);
            if (enemies._enemies[i]._prefab == null) Debug.LogWarning("[host] no data/prefabs/" + id + ".json nor Enemy.json");
        }
        Popups(s);
        CameraRig(s);
        UICamera(s);
        // The players' HUD heads wake before the HUD, which hides them in its Awake.
        HUD_PLAYER_INFO[] heads = new HUD_PLAYER_INFO[2];
        for (int i = 0; i < heads.Length; i++)
        {
            heads[i] = s.Add<HUD_PLAYER_INFO>("HUDPlayerInfo" + i);
            s.Obj("HUDPlayerInfo" + i + "/energyBar");
            // its bars are one unit wide when full, so "show" reads their fill off their width
            heads[i]._hpBarCenter = Bar(s, "HUDPlayerInfo" + i + "/_hpBarCenter");
            heads[i]._hpBarUp = Bar(s, "HUDPlayerInfo" + i + "/_hpBarUp");
            heads[i]._energyBarCenter = Bar(s, "HUDPlayerInfo" + i + "/_energyBarCenter");
            heads[i]._energyBarUp = Bar(s, "HUDPlayerInfo" + i + "/_energyBarUp");
        }
        HUD hud = s.Add<HUD>("HUD");
        hud.playersHudInfo = heads;
        // The player's dragon title text shown over the head.
        hud._titleText = Prefab("TitleText", null, typeof(SpriteText));
        s.Obj("ButtonInput", typeof(ButtonInput));
        // The combat message line ("The door is open!").
        s.Obj("MessageController", typeof(MessageController));
        // The pause and revive windows sit in front of the UI camera (z 10); moved out, behind it.
        s.Obj("PauseWindow", typeof(PauseWindow)).transform.position = new Vector3(0f, 0f, 10f);
        ResurgeWindow resurge = s.Add<ResurgeWindow>("ResurgeWindow");
        resurge.transform.position = new Vector3(0f, 0f, 10f);
        // Short of hard currency, both offer hard currency packs in this popup.
        s.Obj("RecommendIAPPopup", typeof(RecommendIAPPopupController));
        resurge._box = Prefab("Box", null, typeof(PackedSprite));
        resurge._resurgePanel = Prefab("ResurgePanel", null, typeof(UIListItem));
        Prefab(resurge._resurgePanel, "Icon");
        s.Obj("SummaryUI", typeof(SummaryUIController));
        s.Obj("MultiSummaryUI", typeof(MultiSummaryController));
        s.Obj("DragonPopup", typeof(DragonPopupController));
        s.Obj("CriticalBar", typeof(EZCriticalBar));
        BossRushTimerController timer = s.Add<BossRushTimerController>("BossRushTimer");
        timer._showZ = 10f;
        timer._hideZ = -10f;
        timer.transform.position = new Vector3(0f, 0f, timer._hideZ);
        // Two enemies may attack at once.
        s.Add<AiManager>("Managers")._maxTicketsCanHave = 2;
        // The enemies' arrows, the two players' indicators, blood bars (normal, elite, crystal, dragon) and elite names.
        ArrowManager arrows = s.Add<ArrowManager>("Managers");
        arrows._arrowUp = Prefab("ArrowUp", null, G("Arrow"));
        arrows._playerIndicators = new[] { Prefab("PlayerIndicator0", null, G("Arrow")), Prefab("PlayerIndicator1", null, G("Arrow")) };
        BloodBarManager bars = s.Add<BloodBarManager>("Managers");
        bars._bloodBars = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            bars._bloodBars[i] = Prefab("BloodBar" + i, null, typeof(EZBloodBar));
            bars._bloodBars[i].GetComponent<EZBloodBar>()._dragonBloodBar = i == 3;
        }
        s.Add<MonsterNameManager>("Managers")._monsterName = Prefab("MonsterName", null, typeof(MonsterName));
        // Loot: coin drops are a ParticleLoot prefab; item drops are thrown with these forces.
        LootManager loot = s.Add<LootManager>("Managers");
        loot._lootMoney = Prefab("LootMoney", null, G("ParticleLoot"));
        loot._lootForce = new Vector3[10];
        for (int i = 0; i < loot._lootForce.Length; i++)
            loot._lootForce[i] = Quaternion.Euler(0f, 36f * i, 0f) * new Vector3(0f, 6f, 2f);
        s.Obj("Managers", G("ComboCounter"), G("DotManager"), G("ParticleManager"), G("MaterialManager"));
    }

    /// <summary>The move the skill camera preview plays (its inspector value), named at the start.</summary>
    public static string Preview = "whirlwind";

    // The skill camera preview (an editor scene): the camera rig and the previewer.
    static void SkillCameraEditor(SceneBuild s)
    {
        CameraController rig = CameraRig(s);
        // The default camera looks at the previewed target; the move previewed is one of
        // data/SkillCameraList.json. The combat hub is there for the rig (whose Start reads its
        // player spawn), bare: no player, screens or placeholders.
        rig.DefaultCamera.Target = s.Obj("PreviewTarget").transform;
        CombatController combat = s.Add<CombatController>("CombatController");
        s.Then(delegate
        {
            while (combat.transform.childCount > 0) UnityEngine.Object.DestroyImmediate(combat.transform.GetChild(0).gameObject);
        });
        SkillCameraEditorScene preview = s.Add<SkillCameraEditorScene>("SkillCameraEditor");
        preview.Controller = rig;
        preview.PrevewSkill = Preview;
    }

    // ---------------- helpers ----------------

    // The camera rig: CameraController shakes its "cameraeffect" child and the camera, whose
    // Animation's default clip is the idle one; its default view is 8 back and 6 up from its target.
    static CameraController CameraRig(SceneBuild s)
    {
        CameraController rig = s.Add<CameraController>("CameraRig");
        FeatureCamera view = rig.DefaultCamera = s.Add<FeatureCamera>("CameraRig/DefaultCamera");
        view.Translation = new Vector3(0f, 6f, -8f);
        view.FieldOfView = 45f;
        view.ClipPlanes = new Vector2(0.3f, 200f);
        s.Obj("CameraRig/cameraeffect", typeof(Animation));
        GameObject cam = s.Obj("CameraRig/cameraeffect/MainCamera", typeof(Camera), typeof(Animation));
        cam.tag = "MainCamera";
        cam.GetComponent<Animation>().clip = Resources.Load<AnimationClip>("idle");
        return rig;
    }

    // The UI camera, 5 before the screens (whose parts stack a little toward it): what is moved
    // out behind it (z below -5) is out of sight.
    static void UICamera(SceneBuild s)
    {
        s.Obj("UICamera", typeof(Camera), typeof(UIManager)).transform.position = new Vector3(0f, 0f, -5f);
    }

    static PackedSprite Bar(SceneBuild s, string path)
    {
        PackedSprite bar = s.Add<PackedSprite>(path);
        bar.width = 1f;
        return bar;
    }

    // Fields of c given placeholders of their types at parent/FIELD, as a scene groups controls.
    static void In(SceneBuild s, Component c, string parent, params string[] fields)
    {
        foreach (string f in fields)
        {
            System.Reflection.FieldInfo field = c.GetType().GetField(f);
            field.SetValue(c, s.Obj(parent + "/" + f, field.FieldType).GetComponent(field.FieldType));
        }
    }

    // A character prefab (a unit with its modules, model and nodes) from data/prefabs/NAME.json,
    // named as, or null when there is no such layout.
    static GameObject Character(string name, string named = null)
    {
        string layout = Assets.Find("prefabs/" + name);
        return layout == null ? null : SceneBuild.PrefabFromJson(named ?? name, System.IO.File.ReadAllText(layout));
    }

    // Each scene's popup manager, with its popup prefabs.
    static void Popups(SceneBuild s)
    {
        PopupManager popups = s.Add<PopupManager>("PopupManager");
        popups._generalPopupPrefab = Prefab("GeneralPopup", null, typeof(GeneralPopupControl));
        popups._levelRecommendPopupPrefab = Prefab("LevelRecommendPopup", null, typeof(LevelRecommendPopupController));
        popups._hcScPopupPrefab = Prefab("HcScPopup", null, typeof(HcScPopupController));
    }

    // The network body of a combat unit: a Photon group and a Unity-network group, each with a
    // reliable and an unreliable synced view and an RPC view (whose RPCs NetworkRPCController takes).
    static GameObject NetworkSyncComponent()
    {
        GameObject p = EngineLoop.NewPrefab("NetworkSyncComponent");
        NetworkComponentController c = p.AddComponent<NetworkComponentController>();
        c._photonSyncCom = SyncGroup(p, "Photon", typeof(PhotonView));
        c._thisPhotonViewReliable = c._photonSyncCom.transform.Find("Reliable").GetComponent<PhotonView>();
        c._thisPhotonViewUnreliable = c._photonSyncCom.transform.Find("Unreliable").GetComponent<PhotonView>();
        c._thisPhotonViewRPC = c._photonSyncCom.transform.Find("RPC").GetComponent<PhotonView>();
        c._networkSyncCom = SyncGroup(p, "Unity", typeof(NetworkView));
        c._thisNetworkViewReliable = c._networkSyncCom.transform.Find("Reliable").GetComponent<NetworkView>();
        c._thisNetworkViewUnreliable = c._networkSyncCom.transform.Find("Unreliable").GetComponent<NetworkView>();
        c._thisNetworkViewRPC = c._networkSyncCom.transform.Find("RPC").GetComponent<NetworkView>();
        return p;
    }

    static GameObject SyncGroup(GameObject p, string name, Type view)
    {
        Type[] parts = { typeof(NetworkSync_Reliable), typeof(NetworkSync_Unreliable), typeof(NetworkRPCController) };
        string[] names = { "Reliable", "Unreliable", "RPC" };
        for (int i = 0; i < parts.Length; i++)
        {
            GameObject go = new GameObject(names[i]);
            go.transform.parent = (p.transform.Find(name) ?? NewChild(p, name)).transform;
            go.AddComponent(view);
            go.AddComponent(parts[i]);
        }
        return p.transform.Find(name).gameObject;
    }

    static Transform NewChild(GameObject p, string name)
    {
        Transform t = new GameObject(name).transform;
        t.parent = p.transform;
        return t;
    }

    // A class of the game named by string: one that other parts of the game provide.
    static Type G(string name)
    {
        Type t = typeof(GameManager).Assembly.GetType(name);
        if (t == null) Debug.LogWarning("[host] the game has no class " + name);
        return t != null && typeof(Component).IsAssignableFrom(t) ? t : null;
    }

    // A prefab with these components; child, when given, puts the components on a child.
    static GameObject Prefab(string name, string child, params Type[] types)
    {
        GameObject p = EngineLoop.NewPrefab(name);
        Prefab(p, child, types);
        return p;
    }

    static void Prefab(GameObject p, string child, params Type[] types)
    {
        GameObject go = p;
        if (child != null)
            foreach (string n in child.Split('/'))
            {
                Transform t = go.transform.Find(n);
                if (t == null)
                {
                    t = new GameObject(n).transform;
                    t.parent = go.transform;
                }
                go = t.gameObject;
            }
        foreach (Type t in types)
            if (t != null) Filler.Fill(go.AddComponent(t), null);
    }
}
