/*
 * Drives the home screen by swapping named panels through one UIPanelManager and keeping a set of
 * public isShowing flags that tell the back-key handler which screen is on top. Start copies
 * one-shot navigation requests from GameManager, and Update carries out at most one of them per
 * frame before it handles the back key. Gift popups, the exit prompt and the post-defeat buy
 * recommendations are popups whose buttons call back into this controller by method name. The
 * tutorial locks the store and inventory tabs and back buttons, and FinishTutorial unlocks them.
 * Entering the multiplayer lobby may first run a version check that polls AppManager each frame.
 */
using UnityEngine;
using System.Collections;
using static AAds;
using System.Collections.Generic;
using GooglePlayGames;

/// <summary>
/// Popup buttons and tab callbacks reach these public methods through a script reference plus a
/// method-name string, so renaming any handler means updating the matching string here as well.
/// </summary>
public class HomeUIController : MonoBehaviour
{

    /// <summary>
    /// Taken from this same GameObject in Awake; every screen change goes through it as Dismiss
    /// followed by BringIn of a panel name.
    /// </summary>
    private UIPanelManager _panelManager;

    public UIButton _inventoryBack;
    public UIButton _storeBack;
    public UIButton _upgradeBack;

    /// <summary>
    /// Store and inventory share one tab pair; EnableTab shows or hides both, and InitTabs routes
    /// their taps to OnTabStoreTapped and OnTabInventoryTapped.
    /// </summary>
    public UIPanelTab _storeTab;
    public UIPanelTab _inventoryTab;

    /// <summary>
    /// Shows the "current/size" weapon-and-armor count, coloured by RefreshInventoryCountText with
    /// one of the three colours below.
    /// </summary>
    public SpriteText _inventoryCountText;
    public UnityEngine.Color _inventoryColorSafe;
    public UnityEngine.Color _inventoryColorWarnning;
    public UnityEngine.Color _inventoryColorFull;

    public UIPanel _serverCfg;
    private ServerCfgController _serverCfgController;
    private GameObject _shopFlash;

    /// <summary>
    /// The same clip plays forward to move the camera to the tower view and backward to return
    /// home. The speed applies to the forward direction only.
    /// </summary>
    public Animation _moveToTowerAnimation;
    public AnimationClip _moveToTowerAnimClip;
    public float _moveToTowerAnimSpeed = 1.0f;

    //check
    private bool _gotoInventory = false;
    /// <summary>
    /// One-shot navigation requests copied from GameManager in Start. Update consumes the first one
    /// set, clears it here and in GameManager, and leaves the rest for later frames.
    /// </summary>
    private bool _gotoStore = false;
    private bool _gotoLevelSelect = false;
    private bool _gotoLobby = false;
    private bool _gotoGCLobby = false;
    private bool _gotoSkill = false;
    private bool _gotoTowerSelect = false;
    private bool _gotoOption = false;

    /// <summary>
    /// Screen-state flags read by updateInput to decide what the back key closes. Other controllers
    /// can set them because they are public, and the Go/Do methods set the ones for the screen they
    /// open.
    /// </summary>
    public bool isShowingHcNotEnough = false;
    public bool isShowingAnyPopUp = false;
    public bool isShowingStore = false;
    public bool isShowingInventory = false;
    public bool isShowingSkills = false;
    public bool isShowingQuest = false;
    public bool isShowingStageSelect = false;
    public bool isShowingTowerSelect = false;
    public bool isShowingMultiplayLobby = false;
    public bool isShowingMultiplayerRoom = false;
    public bool isShowingOptions = false;

    /// <summary>
    /// Marks an open item comparison/detail view. The back key closes it before the store or
    /// inventory underneath.
    /// </summary>
    public bool isShowingCompre = false;

    //for back
    public bool isShowingPackDetails = false;

    public bool isShowingEquipmentUpgrade = false;

    public bool isShowingDailyBonus = false;

    public bool GangnumIsShown = false;

    public bool isRenownPointsShown = false;

    public bool isShowingIAPPackDetails = false;

    /// <summary>
    /// While true, the back key on stage select does nothing, so the level recommendation view is
    /// not closed by it.
    /// </summary>
    public bool isSowingLevelRecommendWeapon = false;

    //for remote notification
    bool _gotoDragonTitle = false;
    /// <summary>
    /// Set when items were added and read on the next inventory visit. When it is true, that visit
    /// keeps the new-item markers instead of resetting them.
    /// </summary>
    bool _isThereNewInInventory = false;

    /// <summary>
    /// Position in GiftManager's list of the gift whose popup is showing. CheckGift resets it and
    /// OnGiftOkButtonTapped advances it.
    /// </summary>
    int currentGiftIndex = 0;

    /// <summary>
    /// When true, GoToLobby and GoToGCLobby skip the version check and go straight to the lobby.
    /// </summary>
    bool _dontChcekForceUpdate = false;

    /// <summary>
    /// Cached by the Instance getter and cleared in OnDestroy, so a new scene finds its own
    /// controller.
    /// </summary>
    private static HomeUIController _instance = null;
    public ServerCfgController ServerController { get { return _serverCfgController; } }

    public static HomeUIController Instance
    {
        get
        {
            // The Unity boolean test treats a destroyed component as false, so a reference left
            // over from an unloaded scene is replaced by a fresh FindObjectOfType search.
            if (_instance == null || !_instance)
                _instance = FindObjectOfType(typeof(HomeUIController)) as HomeUIController;
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Written by other code when new items arrive, and read and cleared on each inventory visit.
    /// </summary>
    public bool IsThereNewInInventory
    {
        get
        {
            return _isThereNewInInventory;
        }

        set
        {
            _isThereNewInInventory = value;
        }
    }

    /// <summary>
    /// Runs before Start. It hides the tabs and the status bar so nothing shows until a navigation
    /// request or a tap picks a screen.
    /// </summary>
    void Awake()
    {
        // EnableTab uses only the tab fields and the inventory count text, so it works here before
        // the panel manager is fetched.
        EnableTab(false);
        HomeStatesBarController.Instance.Show(false);
        _panelManager = GetComponent<UIPanelManager>();
        _serverCfgController = _serverCfg.GetComponent<ServerCfgController>();

        // Sends the launch notification only when no GWallet display is already up.
        if (false == GWalletHelper.IsGWalletDisplayActive())
        {
            GWalletHelper.ShowNotification("LAUNCH");
        }

        // The first inventory visit after load never resets new-item markers. See DoGoToInventory.
        _firstGotoInventory = true;
    }

    // Use this for initialization
    void Start()
    {
        // Without a GameManager, no navigation requests are copied, and the home panel stays as
        // the scene set it up.
        if (null != GameManager.Instance)
        {
            _gotoInventory = GameManager.Instance.GoToInventory;
            _gotoStore = GameManager.Instance.GoToStore;
            _gotoLevelSelect = GameManager.Instance.GoToLevelSelect;
            _gotoLobby = GameManager.Instance.GoToLobby;
            _gotoSkill = GameManager.Instance.GoToSkill;
            _gotoTowerSelect = GameManager.Instance.GotoTowerSelect;
            _gotoOption = GameManager.Instance.GoToOption;
            _gotoGCLobby = GameManager.Instance.GoToGCLobby;
            _gotoDragonTitle = GameManager.Instance.GoToDratonTitle;

            // Launch-time extras run only on a plain return home with both tutorial parts
            // finished. _gotoOption and _gotoDragonTitle are not part of this test.
            if (false == _gotoInventory &&
                false == _gotoStore &&
                false == _gotoLevelSelect &&
                false == _gotoLobby &&
                false == _gotoGCLobby &&
                false == _gotoSkill &&
                false == _gotoTowerSelect &&
                TutorialManager.Instance.IsTutorialLevelFinish &&
                TutorialManager.Instance.IsTutorialUIFInish)
            {
                // The first entry in a session shows the launch placement, queues gift popups and
                // reports player-level achievements. Later entries check the daily bonus and fetch
                // and clear points instead.
                if (GameManager.Instance.FirstEnterMainMenu)
                {
                    GameManager.Instance.FirstEnterMainMenu = false;

                    if (GameManager.Instance.NeedShowPlayHaven)
                    {
                        GameManager.Instance.NeedShowPlayHaven = false;
                        PluginManager.Instance.ShowPlayHaven_LaunchGame();
                    }
                    CheckGift();

                    //check achievement about player level
                    if (MissionManager.Instance != null)
                    {
                        MissionManager.Instance.ReportAllReportAchievements();
                    }
                }
                else
                {
                    DailyBonusManager.Instance.CheckDailyBonus();

                    Tapjoy.GetPoints();
                    Tapjoy.ClearPoints();
                }
            }

            IAPManager._isIapOn = true;
        }

        // Tab texts and callbacks are set every time. Update may open the store or inventory on
        // the first frame, so this must be done before that.
        InitTabs();

        AInAppPurchase.RequestPendingPurchases();
    }


    /// <summary>
    /// Shows the gifts one at a time from the start of the list. An empty or null list does
    /// nothing.
    /// </summary>
    public void CheckGift()
    {
        if (GiftManager.Instance.GiftDataList != null && GiftManager.Instance.GiftDataList.Count > 0)
        {
            // The index restarts at zero, so every gift still in the list is offered again.
            // OnGiftOkButtonTapped clears the list only after the last one.
            currentGiftIndex = 0;
            ShowGiftPopup();
        }
    }

    void ShowGiftPopup()
    {
        // The caller must make sure currentGiftIndex is inside the list. CheckGift and
        // OnGiftOkButtonTapped both check this before calling.
        GiftData giftData = (GiftData)GiftManager.Instance.GiftDataList[currentGiftIndex];

        ItemData giftItem = GameManager.Instance.ItemDatabase[giftData._productID];

        ButtonConfig button1Config = new ButtonConfig();
        button1Config._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        button1Config.script = this;
        button1Config._method = "OnGiftOkButtonTapped";

        string content = LanguageTextManager.GetString("IDS_THANK_INTRODUCTION_FANCY_HAT");

        // The popup picture is a new instance of the item's picture prefab. An optional mask
        // prefab is tinted with the item's mask colour and parented under it.
        GameObject pic = Instantiate(giftItem.PicPrefab) as GameObject;
        if (null != giftItem.MaskPrefab)
        {
            GameObject icon = Instantiate(giftItem.MaskPrefab) as GameObject;
            icon.GetComponent<PackedSprite>().Color = giftItem._maskColor;
            Transform pTransfrom = icon.transform;
            pTransfrom.parent = pic.transform;
            // The mask sits at local z -1 under the picture, so the two are layered as one image.
            pTransfrom.localPosition = new Vector3(0, 0, -1);
        }

        PopupManager.Instance.ShowPopup(content, string.Empty, string.Empty, string.Empty, pic, null, button1Config, null, null);
    }

    /// <summary>
    /// OK handler for a gift popup. It adds the current gift to the inventory, then shows the next
    /// gift or finishes the sequence.
    /// </summary>
    public void OnGiftOkButtonTapped()
    {
        // The bounds check covers a list shortened by other code while the popup was open. In that
        // case nothing is added, and the check below ends the sequence.
        if (GiftManager.Instance.GiftDataList.Count > currentGiftIndex)
        {
            GiftData giftData = (GiftData)GiftManager.Instance.GiftDataList[currentGiftIndex];
            ItemData giftItem = GameManager.Instance.ItemDatabase[giftData._productID];

            // Each gift becomes a fresh inventory item with a new ItemInfo and attribute list
            // built from the item data.
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList _attList = UiUtils.GetAttList(giftItem);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(giftItem, itemInfo, _attList);

            ++currentGiftIndex;
        }

        // Example with two gifts: the first OK adds gift 0 and the index becomes 1, so gift 1 is
        // shown. The second OK makes the index 2, which is at least the count of 2, so the list is
        // cleared and the inventory opens.
        if (currentGiftIndex >= GiftManager.Instance.GiftDataList.Count)
        {
            //clear old gift data
            GiftManager.Instance.ClearData();

            // Opening the inventory at the end lets the player see the gifts just added.
            HomeUIController.Instance.DoGoToInventory();
            PopupManager.Instance.Close();
        }
        else
        {
            PopupManager.Instance.Close();

            ShowGiftPopup();
        }
    }

    /// <summary>
    /// Routes tab taps to this controller by method name and sets the localized tab labels.
    /// </summary>
    void InitTabs()
    {
        _storeTab.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
        _storeTab.scriptWithMethodToInvoke = this;
        _storeTab.methodToInvoke = "OnTabStoreTapped";

        _inventoryTab.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
        _inventoryTab.scriptWithMethodToInvoke = this;
        _inventoryTab.methodToInvoke = "OnTabInventoryTapped";
    }

    private bool _firstGotoInventory = true;

    /// <summary>
    /// Back-key handler, called from Update only after the UI tutorial is finished. Only the first
    /// matching branch runs, so the order of the checks decides which screen a press closes.
    /// </summary>
    void updateInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            // An insufficient-hard-currency popup takes priority. It is closed, and the screen
            // underneath is opened again from the isShowing flags, with store-related views going
            // back to the store.
            if (isShowingHcNotEnough)
            {
                isShowingHcNotEnough = false;
                PopupManager.Instance.Close();
                // When the upgrade panel is reopened, the rest of the chain below is skipped.
                if (isShowingEquipmentUpgrade)
                {
                    GoToEquipmentUpgrade();
                }
                else if (isShowingPackDetails)
                {
                    DoGoToStore();
                }
                else if (isShowingCompre)
                {
                    DoGoToStore();
                }
                else if (isShowingStore)
                {
                    DoGoToStore();
                }
                else if (isShowingInventory)
                {
                    DoGoToInventory();
                }
                else if (isShowingSkills)
                {
                    GoToSkillUpgrade();
                }
                else if (isShowingStageSelect)
                {
                    GoToLevelSelect();
                }
                else if (isShowingTowerSelect)
                {
                    GoToStageSelect();
                }
                else if (isShowingSkills)
                {
                    GoToSkillUpgrade();
                }
                else
                {
                    // With no known screen underneath, only the tabs are hidden.
                    EnableTab(false);
                }
                return;
            }

            // While the Gangnam popup is open, the back key is ignored.
            if (GangnumIsShown)
            {

            }
            else if (isShowingIAPPackDetails)
            {
                IAPPackDetailController.Instance.CloseIAPPackDetail();
            }
            else if (isShowingAnyPopUp)
            {
                // Closing a generic popup over the store opens the store again through GoToStore,
                // which resets its tabs and panel.
                isShowingAnyPopUp = false;
                PopupManager.Instance.Close();

                if (isShowingStore)
                {
                    GoToStore();
                }
            }
            else if (isShowingStore && !isShowingCompre && !isShowingPackDetails && !isShowingDailyBonus)
            {
                // The currency flag is cleared before StoreUIController's own back handling runs.
                if (StoreUIController.Instance.isShowingCurreny)
                {
                    StoreUIController.Instance.isShowingCurreny = false;
                }
                StoreUIController.Instance.BackButtonTapped();
            }
            else if (isShowingInventory && !isShowingCompre && !isShowingEquipmentUpgrade && !isShowingDailyBonus)
            {
                InventoryController.Instance.BackButtonTapped();
            }
            else if (isShowingSkills)
            {
                SkillUpgradeController.Instance.BackButtonTapped();
            }
            else if (isShowingQuest)
            {
                MissionUIController.Instance.CloseMissionPanel();
            }
            else if (isShowingStageSelect && !isShowingMultiplayLobby)
            {
                if (isShowingCompre)
                {
                    isShowingCompre = false;
                    ItemDetailController.Instance.Hide();
                }
                else
                {
                    if (isSowingLevelRecommendWeapon)
                    {

                    }
                    else
                    {
                        LevelSelectController.Instance.BackToTowerSelect();
                        isShowingStageSelect = false;
                        // Hides the custom "goVip" element when leaving stage select.
                        Custom.Hide("goVip");
                    }
                }
            }
            else if (isShowingTowerSelect && !isShowingMultiplayLobby)
            {
                GoToHome();
                isShowingTowerSelect = false;
            }
            else if (isShowingMultiplayLobby)
            {
                if (isShowingStageSelect)
                {
                    isShowingStageSelect = false;
                    isShowingTowerSelect = true;
                    LevelSelectController.Instance.BackToTowerSelect();
                }
                else if (isShowingTowerSelect && !isShowingMultiplayerRoom)
                {
                    isShowingTowerSelect = false;
                    isShowingStageSelect = false;
                    StageSelectController.Instance.BackToHome();
                }
                else if (isShowingMultiplayerRoom)
                {
                    isShowingTowerSelect = false;
                    isShowingStageSelect = false;
                    isShowingMultiplayerRoom = false;
                    RoomController.Instance.BackToLobby();
                }
                else
                {
                    isShowingTowerSelect = false;
                    isShowingStageSelect = false;
                    isShowingMultiplayerRoom = false;
                    isShowingMultiplayLobby = false;
                    LobbyController.Instance.BackToMainMenu();
                }
            }
            else if (isShowingOptions)
            {
                isShowingOptions = false;
                OptionsController.Instance.BackButtonTapped();
            }
            else if (isShowingEquipmentUpgrade)
            {
                isShowingEquipmentUpgrade = false;
                InventoryController.Instance.BackButtonTapped();
                DoGoToInventory();
            }
            else if (isShowingCompre)
            {
                ItemDetailController.Instance.Hide();
                EnableTab(false);
                isShowingCompre = false;
                if (isShowingInventory)
                {
                    DoGoToInventory();
                }
                else
                {
                    DoGoToStore();
                }
            }
            else if (isShowingPackDetails)
            {
                ItemPackDetailController.Instance.ClosePackDetail();
                EnableTab(false);
                isShowingPackDetails = false;
                if (isShowingStore)
                {
                    DoGoToStore();
                }
            }
            else if (isShowingDailyBonus)
            {
                isShowingDailyBonus = false;
                DailyBonusUIControler.Instance.CloseDailyBonus();
            }
            else if (isRenownPointsShown)
            {
                isRenownPointsShown = false;
                GoToHome();
                MainMenuController.Instance.CheckDragonTitleTip();
            }
            else
            {
                // With nothing left to close, the back key asks whether to quit, unless a GWallet
                // display is showing. isShowingAnyPopUp is set so the next press closes this
                // prompt.
                if (!GWalletHelper.IsGWalletDisplayActive())
                {
                    isShowingAnyPopUp = true;
                    ButtonConfig button1Config = new ButtonConfig();
                    button1Config._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
                    button1Config.script = this;
                    button1Config._method = "DoExit";

                    ButtonConfig button2Config = new ButtonConfig();
                    button2Config._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
                    button2Config.script = this;
                    button2Config._method = "DoClosePopup";

                    PopupManager.Instance.ShowPopup(LanguageTextManager.GetString("IDS_EXIT_TITLE"),
                                                    LanguageTextManager.GetString("IDS_EXIT_PROMPT"),
                                                    string.Empty, string.Empty, null, button1Config, null, button2Config, null);
                }
            }
        }
    }

    /// <summary>
    /// "No" handler of the exit prompt. It clears the popup flag so the next back press is handled
    /// normally.
    /// </summary>
    void DoClosePopup()
    {
        isShowingAnyPopUp = false;
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// "Yes" handler of the exit prompt. It clears scheduled notifications, adds a local push
    /// notification, ends the analytics session, and quits after a short delay.
    /// </summary>
    void DoExit()
    {
        ANotificationManager.ClearScheduledNotifications();
        PluginPushNotifications.AddLocalPushNotication();
        AStats.Flurry.EndSession();

        StartCoroutine(CoQuit());
    }

    /// <summary>
    /// The half-second wait gives the calls made in DoExit time to run before Application.Quit ends
    /// the app.
    /// </summary>
    IEnumerator CoQuit()
    {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    // Update is called once per frame
    void Update()
    {
        // Until the UI tutorial is finished, the back key only shows the native exit prompt, so
        // the tutorial screens cannot be left by the back key.
        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            updateInput();
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                AJavaTools.UI.ShowExitPrompt("", "");
            }
        }

        // Only one navigation request is carried out per frame, in this order. Each one clears
        // both the local copy and the GameManager flag, so it runs only once.
        if (_gotoInventory)
        {
            GameManager.Instance.GoToInventory = false;
            _gotoInventory = false;
            // Coming in through a request marks the inventory so that its back button returns
            // directly to level select.
            InventoryController.Instance.DirectBackToLevelSelect = true;
            DoGoToInventory();
            // If the UI tutorial is in progress, the controls are locked again after the inventory
            // opens.
            if (TutorialManager.Instance.IsTutorialUI)
            {
                BeginTutorialUI();
            }
        }
        else if (_gotoStore)
        {
            GameManager.Instance.GoToStore = false;
            _gotoStore = false;
            DoGoToStore();

            // When the one-time purchase offer is due, the defeat recommendation is dropped, so
            // the two popups never show together.
            if (IAPManager.Instance.ShouldShowIapOneTimeRecommend())
            {
                GameManager.Instance.NeedTryShowFailRecommendInStore = false;
            }

            // After a lost level, recommend one purchase for the stage just played. Armor for the
            // slot that most needs improving comes first. If no slot needs it (MAX), a health
            // potion is offered, then a rage potion.
            if (GameManager.Instance.NeedTryShowFailRecommendInStore)
            {
                GameManager.Instance.NeedTryShowFailRecommendInStore = false;
                // show customized tips with a popup

                string curLevelId = GameManager.Instance.SelectedStageId;
                LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(curLevelId);

                // Drug index 0 is counted as health potions and index 1 as rage potions, matching
                // the line constants compared below.
                int curHpCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
                int curRageCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1);

                // The stage's armor score goes to the profile, which returns the slot that most
                // needs improving. BuyAndEquipLevelRecommendArmor repeats this same lookup, so the
                // bought slot matches the one recommended here.
                EW_EQUIP_TYPE curArmorTypeNeedImproveMost =
                    GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recommendData._armorScore);

                if (curArmorTypeNeedImproveMost != EW_EQUIP_TYPE.MAX)
                {
                    // recommend armor
                    StoreData recommendArmorData = null;
                    // Each slot has its own recommended store entry in the level data. A slot
                    // without a case leaves the data null, and then no popup is shown.
                    switch (curArmorTypeNeedImproveMost)
                    {
                        case EW_EQUIP_TYPE.ARM:
                            {
                                recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorArm);
                                break;
                            }
                        case EW_EQUIP_TYPE.BREAST:
                            {
                                recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorBreast);

                                break;
                            }
                        case EW_EQUIP_TYPE.HELM:
                            {
                                recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorHead);
                                break;
                            }
                        case EW_EQUIP_TYPE.LEG:
                            {
                                recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorLeg);
                                break;
                            }
                        case EW_EQUIP_TYPE.SHOUDER:
                            {
                                recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorShoulder);
                                break;
                            }
                    }

                    if (null != recommendArmorData)
                    {
                        ButtonConfig button1Config = new ButtonConfig();
                        button1Config.script = this;
                        button1Config._method = "ClosePopup";
                        button1Config._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig button2Config = new ButtonConfig();
                        button2Config.script = this;
                        button2Config._method = "BuyAndEquipLevelRecommendArmor";
                        button2Config._text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");

                        PopupManager.Instance.ShowLevelRecommendArmor(null, button1Config, button2Config, recommendArmorData);
                    }
                }
                else
                {
                    // A health potion is offered only below the recommend line. For example, with
                    // a line of 5 and 3 potions owned, the popup is shown and the buy handler
                    // later tops up 2. Rage is checked only when health is not short.
                    if (curHpCount < GameManager.Instance.LateGameConst.hpPotionRecommendLine)
                    {
                        ButtonConfig button1Config = new ButtonConfig();
                        button1Config.script = this;
                        button1Config._method = "ClosePopup";
                        button1Config._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig button2Config = new ButtonConfig();
                        button2Config.script = this;
                        button2Config._method = "BuyRecommendHpPotion";
                        button2Config._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");

                        string storeId = GameManager.Instance.LateGameConst.hpRecommendStoreId;
                        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);

                        PopupManager.Instance.ShowLevelRecommendHpPotion(null, button1Config, button2Config, storeData);
                    }
                    else if (curRageCount < GameManager.Instance.LateGameConst.ragePotionRecommendLine)
                    {
                        ButtonConfig button1Config = new ButtonConfig();
                        button1Config.script = this;
                        button1Config._method = "ClosePopup";
                        button1Config._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig button2Config = new ButtonConfig();
                        button2Config.script = this;
                        button2Config._method = "BuyRecommendRagePotion";
                        button2Config._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");

                        string storeId = GameManager.Instance.LateGameConst.rageRecommendStoreId;
                        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);

                        PopupManager.Instance.ShowLevelRecommendRagePotion(null, button1Config, button2Config, storeData);
                    }
                }
            }
        }
        else if (_gotoGCLobby)
        {
            GameManager.Instance.GoToGCLobby = false;
            _gotoGCLobby = false;
            GoToGCLobby();
        }
        else if (_gotoLevelSelect)
        {
            GameManager.Instance.GoToLevelSelect = false;
            _gotoLevelSelect = false;

            // When the player leaves a level for level select, the endless-mode unlock message is
            // marked as shown if this was the last normal-mode level and it had not been marked
            // before.
            string curLevelId = GameManager.Instance.SelectedStageId;
            if (!GameManager.Instance.LevelManager.IsEndLessModeUnlockMessageShowed(curLevelId))
            {
                if (GameManager.Instance.LevelManager.IsNormalModeLast(curLevelId))
                {
                    GameManager.Instance.LevelManager.SetEndlessModeUnlockShowed(curLevelId);
                }
            }

            GoToLevelSelect();
        }
        else if (_gotoLobby)
        {
            GameManager.Instance.GoToLobby = false;
            _gotoLobby = false;
            DoGoToLobby();
        }
        else if (_gotoSkill)
        {
            GameManager.Instance.GoToSkill = false;
            _gotoSkill = false;
            GoToSkillUpgrade();
        }
        else if (_gotoTowerSelect)
        {
            GameManager.Instance.GotoTowerSelect = false;
            _gotoTowerSelect = false;
            GoToSinglePlay();
        }
        else if (_gotoOption)
        {
            GameManager.Instance.GoToOption = false;
            _gotoOption = false;
            GoToOption();
        }
        else if (_gotoDragonTitle)
        {
            GameManager.Instance.GoToDratonTitle = false;
            _gotoDragonTitle = false;
            GoToDragonTitle();
        }

        // A nonzero invite state is reset right away, so each invite starts the handler coroutine
        // only once.
        if (GameManager.Instance.GCInviteState != 0)
        {
            GameManager.Instance.GCInviteState = 0;
            StartCoroutine(DelayHandleGCInvite(2.0f));
        }
    }

    /// <summary>
    /// Shared "cancel" and "OK" handler for the recommendation and purchase-result popups.
    /// </summary>
    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Buys the rage potion store entry named in the constants. Its first item is added in the
    /// entry's stated count, but only if the profile accepts the cost.
    /// </summary>
    public void BuyRecommendRagePotion()
    {
        string storeId = GameManager.Instance.LateGameConst.rageRecommendStoreId;
        StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);

        ItemData item = GameManager.Instance.ItemDatabase[storeData.Items[0].ItemID];
        Cost cost = UiUtils.GetStoreItemBuyCost(storeData);

        // TryApplyCost both checks and charges the cost. A false result means nothing was charged,
        // and the player is sent to the popup for whichever currency the price uses.
        if (GameManager.Instance.PlayerProfile.TryApplyCost(cost, "Buy Recommended Rage Potion", "DEBIT_IN_APP_PURCHASE", "Buy Recommended Rage Potion"))
        {
            //add item
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, itemInfo, storeData.Items[0].Count);

            //popup
            string content = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(content, buttonText, this, "ClosePopup");

            StoreUIController.Instance.RefreshOwnCount();

            // log hc consume
            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND,
                " ", PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.rage, cost.HardCurrency);
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            // Prices with any hard currency lead to the hard-currency popup, and all others to the
            // soft-currency popup.
            if (cost.HardCurrency > 0)
            {
                PopupManager.Instance.ShowHcNotEnough();
            }
            else
            {
                PopupManager.Instance.ShowScNotEnough();
            }
        }
    }

    /// <summary>
    /// Buys just enough health potions to reach the recommend line. The soft-currency price comes
    /// from the player's level.
    /// </summary>
    public void BuyRecommendHpPotion()
    {
        int curHpCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
        // Example: a line of 5 with 2 potions owned gives a buy count of 3. At a per-potion price
        // of 40, the total is 120.
        int buyCount = GameManager.Instance.LateGameConst.hpPotionRecommendLine - curHpCount;

        // cost
        int curLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        int pricePerPotion = PotionManager.Instance.GetHpPotionPrice(curLevel);
        int totalPrice = buyCount * pricePerPotion;

        int curSc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;

        // The test is a strict greater-than. With the 120 total from the example, a balance of
        // exactly 120 goes to the not-enough popup.
        if (curSc > totalPrice)
        {
            // enough to buy
            string storeId = GameManager.Instance.LateGameConst.hpRecommendStoreId;
            StoreData storeData = StoreDataManager.Instance.GetStoreData(storeId);

            ItemData item = GameManager.Instance.ItemDatabase[storeData.Items[0].ItemID];

            // add item
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            // The computed buy count is added, not the count on the store entry. The store entry
            // only supplies which item to add.
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, itemInfo, buyCount);

            //popup
            string content = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(content, buttonText, this, "ClosePopup");

            StoreUIController.Instance.RefreshOwnCount();

            // flurry
            string curLevelId = GameManager.Instance.SelectedStageId;
            FlurryManager.Instance.SendEvent_BuyRecommendHpPotionInPopup(curLevelId, curLevel);
        }
        else
        {
            // not enough to buy
            PopupManager.Instance.ShowScNotEnough();
        }
    }

    /// <summary>
    /// Buy handler of the armor recommendation. It works out the same slot again from the current
    /// stage, buys that slot's store entry, and equips it.
    /// </summary>
    public void BuyAndEquipLevelRecommendArmor()
    {

        string curLevelId = GameManager.Instance.SelectedStageId;
        LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(curLevelId);
        EW_EQUIP_TYPE curArmorTypeNeedImproveMost =
            GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recommendData._armorScore);

        StoreData recommendArmorData = null;
        switch (curArmorTypeNeedImproveMost)
        {
            case EW_EQUIP_TYPE.ARM:
                {
                    recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorArm);
                    break;
                }
            case EW_EQUIP_TYPE.BREAST:
                {
                    recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorBreast);

                    break;
                }
            case EW_EQUIP_TYPE.HELM:
                {
                    recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorHead);
                    break;
                }
            case EW_EQUIP_TYPE.LEG:
                {
                    recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorLeg);
                    break;
                }
            case EW_EQUIP_TYPE.SHOUDER:
                {
                    recommendArmorData = StoreDataManager.Instance.GetStoreData(recommendData._recommendArmorShoulder);
                    break;
                }
        }

        // Only when the cost is accepted is the first item of the entry added once and equipped.
        if (GameManager.Instance.PlayerProfile.TryApplyCost(recommendArmorData.BuyCost, "EquipRecommendArmor " + recommendArmorData._displayName, "DEBIT_IN_APP_PURCHASE", "EquipRecommendArmor " + recommendArmorData._displayName))
        {
            SoundManager.Instance.PlaySoundEffect("ui_equip");

            ItemData item = GameManager.Instance.ItemDatabase[recommendArmorData._items[0].ItemID];

            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList _attList = UiUtils.GetAttList(item);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, itemInfo, _attList, 1);

            // Weapons and armor are both equipped with the new ItemInfo. Other item types are only
            // added to the inventory.
            if (null != item)
            {
                ItemData.ItemType itemType = ItemData.GetItemType(item);
                if (ItemData.ItemType.Weapon == itemType)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(item, itemInfo);
                }
                else if (ItemData.ItemType.Armor == itemType)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(item, itemInfo);
                }

                SoundManager.Instance.PlaySoundEffect("ui_equip");
            }

            // The player model and the store's basic values are refreshed so that the new
            // equipment shows right away.
            PlayerSimple.Instance.UpdateEquips();
            StoreUIController.Instance.RefreshBasicValue();

            //popup
            string content = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string buttonText = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(content, buttonText, this, "ClosePopup");

            // log hc consume
            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND,
                item._nameId, PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.armor, recommendArmorData.BuyCost.HardCurrency);
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            if (recommendArmorData.BuyCost.HardCurrency > 0)
            {
                PopupManager.Instance.ShowHcNotEnough();
            }
            else
            {
                PopupManager.Instance.ShowScNotEnough();
            }
        }
    }

    /// <summary>
    /// Sets multiplayer mode for an invite in the same frame. After the wait, it only logs the
    /// delay.
    /// </summary>
    IEnumerator DelayHandleGCInvite(float time)
    {
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;

        yield return new WaitForSeconds(time);
        Debug.Log("DelayHandleGCInvite:" + time);
    }

    /// <summary>
    /// These overloads do nothing when there is no panel manager. The Go methods below call it
    /// directly.
    /// </summary>
    void GoToPanel(string name)
    {
        if (null != _panelManager)
        {
            _panelManager.BringIn(name);
        }
    }

    void GoToPanel(int index)
    {
        if (null != _panelManager)
        {
            _panelManager.BringIn(index);
        }
    }

    /// <summary>
    /// Each screen switch dismisses the current panel before bringing in the next one, so only one
    /// panel is in view.
    /// </summary>
    public void GoToBlackSmith()
    {
        _panelManager.Dismiss();
        _panelManager.BringIn("BlackSmithPanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    /// <summary>
    /// Full return home. It clears every screen flag and leaves multiplayer, then plays the tower
    /// camera move in reverse and runs the home checks: daily bonus, missions and tips.
    /// </summary>
    public void GoToHome()
    {
        isShowingAnyPopUp = false;
        isShowingStore = false;
        isShowingInventory = false;
        isShowingSkills = false;
        isShowingQuest = false;
        isShowingStageSelect = false;
        isShowingTowerSelect = false;
        isShowingMultiplayLobby = false;
        isShowingOptions = false;

        // After the disconnect, Photon is switched to offline mode once the state is Disconnected,
        // so later Photon calls on the home screen run locally.
        NetworkManager.Instance.Disconnect();

        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonNetwork.offlineMode = true;
        }

        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        StageSelectController.Instance.Show(false);
        EnableTab(false);

        //hide set up button
        MainMenuController.Instance._gamecenterIcon.Hide(true);
        MainMenuController.Instance._multiBtnLobby.Hide(true);
        MainMenuController.Instance._multiBtnGameCenter.Hide(true);

        // camera ani
        _moveToTowerAnimation.clip = _moveToTowerAnimClip;
        _moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1.0f;
        _moveToTowerAnimation[_moveToTowerAnimClip.name].time = _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
        _moveToTowerAnimation.Play();

        _panelManager.Dismiss();
        _panelManager.BringIn("HomePanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_back");

        // Home always means single play over pure Photon, and the ad banner is hidden.
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        PluginManager.Instance.ShowAd(false);

        Tapjoy.GetPoints();
        Tapjoy.ClearPoints();

        DailyBonusManager.Instance.CheckDailyBonus();

        //check mission
        MissionManager.Instance.CheckMission();

        MainMenuController.Instance.CheckQuestTipState();
        MainMenuController.Instance.CheckNewSkillTip();

        MainMenuController.Instance.CheckICloudButton();
    }

    /// <summary>
    /// Lighter return home that can skip the camera move. It leaves the isShowing flags and the
    /// connection mode untouched and skips the home checks.
    /// </summary>
    public void GoToHome(bool needPlayCameraAni)
    {
        NetworkManager.Instance.Disconnect();

        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonNetwork.offlineMode = true;
        }

        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        StageSelectController.Instance.Show(false);

        if (needPlayCameraAni)
        {
            // camera ani
            _moveToTowerAnimation.clip = _moveToTowerAnimClip;
            _moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1.0f;
            _moveToTowerAnimation[_moveToTowerAnimClip.name].time = _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
            _moveToTowerAnimation.Play();
        }

        _panelManager.Dismiss();
        _panelManager.BringIn("HomePanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_back");

        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        PluginManager.Instance.ShowAd(false);

        Tapjoy.GetPoints();
        Tapjoy.ClearPoints();
    }

    /// <summary>
    /// Opens the inventory with the tabs on. Ad placement runs only after the tutorial. New-item
    /// markers are cleared when appropriate, and the list is rebuilt.
    /// </summary>
    public void DoGoToInventory()
    {
        isShowingInventory = true;

        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            if (GWallet.IsDeviceSupported())
            {
            }
            // The ad is placed at a width of Screen.width / 1.7, truncated to an int. For example,
            // a width of 1280 gives 752.
            GWalletHelper.ShowAd("STORE", (int)(Screen.width / 1.7), 0, 81);
        }

        // An extra ad call is made only when the build type is the "amazon" string.
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }

        SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
        HomeStatesBarController.Instance.Show(true);
        EnableTab(true);
        // Selects the inventory tab after EnableTab(true), which selects the store tab by default.
        _inventoryTab.Value = true;
        InventoryFilterController.Instance.HideFilter();
        // Markers are reset only on a visit that is not the first one and when nothing new was
        // flagged. Otherwise they stay for this visit, and the flag is then cleared for next time.
        if (!_firstGotoInventory && !IsThereNewInInventory)
        {
            InventoryController.Instance.ResetNewInfo();
        }
        IsThereNewInInventory = false;
        _firstGotoInventory = false;
        InventoryController.Instance.SetupList();
        InventoryController.Instance.SetupMoreGamesButton();
        _panelManager.Dismiss();
        _panelManager.BringIn("InventoryPanel");

        // During the UI tutorial, no ads or Gangnam popup are shown.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            PluginManager.Instance.ShowAd(false);
        }
        else
        {
            CheckGangnamPopup();
            PluginManager.Instance.ShowAd(true);
        }
    }

    /// <summary>
    /// Player-facing inventory entry. Until the UI tutorial is finished, it turns the tutorial on
    /// and locks the controls.
    /// </summary>
    public void GoToInventory()
    {
        DoGoToInventory();

        if (!TutorialManager.Instance.IsTutorialUIFInish)
        {
            TutorialManager.Instance.IsTutorialUI = true;
            BeginTutorialUI();
        }
    }

    public void GoToWeaponUpgrade()
    {
        PluginManager.Instance.ShowAd(false);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("WeaponUpgradePanel");
    }

    /// <summary>
    /// During the UI tutorial, the success panel also moves the tutorial to its
    /// "show_upgrade_success_80" step.
    /// </summary>
    public void GoToEquipmentUpgradeSuccess()
    {
        PluginManager.Instance.ShowAd(false);

        _panelManager.Dismiss();
        _panelManager.BringIn("UpgradeSuccessPanel");

        if (TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.EnterTutorialUI("show_upgrade_success_80");
        }
    }

    public void GoToWeaponDeconstruct()
    {
        _panelManager.Dismiss();
        _panelManager.BringIn("DeconstructPanel");
    }

    /// <summary>
    /// Sets the flag the back key uses to leave the upgrade screen.
    /// </summary>
    public void GoToEquipmentUpgrade()
    {
        isShowingEquipmentUpgrade = true;
        PluginManager.Instance.ShowAd(false);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("EquipmentUpgradePanel");
    }

    /// <summary>
    /// Starts single-player combat on the first level in the level table. The role flags are set
    /// only when a NetworkManager exists.
    /// </summary>
    public void GoToFight()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = true;
                NetworkManager.Instance._isServer = false;
            }

            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }

    /// <summary>
    /// Same as GoToFight, but it starts the second level in the table.
    /// </summary>
    public void GoToFightStage2()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = true;
                NetworkManager.Instance._isServer = false;
            }

            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[1]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }

    /// <summary>
    /// Forces single-play mode before opening tower selection.
    /// </summary>
    public void GoToSinglePlay()
    {
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        GoToStageSelect();
    }

    /// <summary>
    /// Opens tower selection (isShowingTowerSelect), resets the tower view camera anchor, and plays
    /// the camera move forward.
    /// </summary>
    public void GoToStageSelect()
    {
        isShowingTowerSelect = true;
        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(false);
        EnableTab(false);
        StageSelectController.Instance.Show(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("StageSelect");

        PlayerSimple.Instance.Show(true);

        /// camera animation ///
        GameObject camAnchor = GameObject.Find("CameraAnchors/towerSelection");
        TowerViewAnimation trvAnimation = camAnchor.GetComponent<TowerViewAnimation>();
        trvAnimation.ResetPosition();

        _moveToTowerAnimation.clip = _moveToTowerAnimClip;
        _moveToTowerAnimation[_moveToTowerAnimClip.name].speed = _moveToTowerAnimSpeed;
        _moveToTowerAnimation.Play();
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    /// <summary>
    /// Starts combat on the first level as the multiplayer server.
    /// </summary>
    public void GoToHost()
    {
        PluginManager.Instance.ShowAd(false);
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = false;
                NetworkManager.Instance._isServer = true;
            }
            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }

    /// <summary>
    /// Opens the store with the tabs on. After the tutorial, it places ads and offers the one-time
    /// purchase, or the Gangnam popup if that offer is not shown.
    /// </summary>
    public void DoGoToStore()
    {
        isShowingStore = true;

        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            if (GWallet.IsDeviceSupported())
            {
            }

            GWalletHelper.ShowAd("STORE", (int)(Screen.width / 1.7), 0, 81);

            // Unlike the inventory, the store makes the "amazon" ad call only after the tutorial.
            if (AJavaTools.Properties.GetBuildType() == "amazon")
            {
                AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
            }
        }

        SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
        HomeStatesBarController.Instance.Show(true);
        StoreUIController.Instance.HideFilter();
        StoreUIController.Instance.SetupMoreGamesButton();
        EnableTab(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("StorePanel");

        // During the UI tutorial, no ads, purchase offer or Gangnam popup are shown. The store
        // launch placement is also shown only after the tutorial.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            PluginManager.Instance.ShowAd(false);
        }
        else
        {
            if (!IAPManager.Instance.TryShowIapOneTimeRecommend())
            {
                CheckGangnamPopup();
            }
            PluginManager.Instance.ShowAd(true);
        }

        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
        }
    }

    /// <summary>
    /// Until the UI tutorial is finished, the store button leads into the tutorial in the inventory
    /// instead of the store.
    /// </summary>
    public void GoToStore()
    {
        if (!TutorialManager.Instance.IsTutorialUIFInish)
        {
            TutorialManager.Instance.IsTutorialUI = true;

            //use this method to control tutorial bridging

            BeginTutorialUI();

            // Opening the inventory after BeginTutorialUI works because the lock is delayed. It
            // runs after EnableTab(true) here has re-enabled the tabs.
            DoGoToInventory();
        }
        else
        {
            DoGoToStore();
        }
    }

    /// <summary>
    /// Shows the status bar and hides ads for the skill upgrade screen.
    /// </summary>
    public void GoToSkillUpgrade()
    {
        isShowingSkills = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("SkillUpgradePanel");
    }

    /// <summary>
    /// Sets isShowingOptions so the back key runs the options back handler.
    /// </summary>
    public void GoToOption()
    {
        isShowingOptions = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(false);
        _panelManager.Dismiss();
        OptionsController.Instance.EnableSound();
        OptionsController.Instance.SetupMoreGamesButton();
        _panelManager.BringIn("Options");
    }

    /// <summary>
    /// Uses the same Options panel in its iCloud mode and sets no back-key flag.
    /// </summary>
    public void GoToICloud()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(false);
        _panelManager.Dismiss();
        OptionsController.Instance.EnableICloud();
        _panelManager.BringIn("Options");
    }

    /// <summary>
    /// The lock runs 0.1 s later in a coroutine, so it takes effect after any tab or panel setup
    /// done in the same call.
    /// </summary>
    void BeginTutorialUI()
    {
        StartCoroutine(BeginTutorialDelay(0.1f));
    }

    /// <summary>
    /// Locks the tutorial: saving stops, scrolling and purchase buttons are disabled, and the tabs
    /// and back buttons are turned off. FinishTutorial reverses each of these steps.
    /// </summary>
    IEnumerator BeginTutorialDelay(float time)
    {
        yield return new WaitForSeconds(time);
        GameManager.Instance.DontSave = true;
        InventoryController.Instance.EnterTutorialUpgrade();
        HomeStatesBarController.Instance.DisableBuyButton();
        InventoryController.Instance.TutorialLockScroll();
        StoreUIController.Instance.BeginTutorial();
        EquipmentUpgradeController.Instance.TutorialDisableButton();
        _storeTab.controlIsEnabled = false;
        _inventoryTab.controlIsEnabled = false;
        _inventoryBack.controlIsEnabled = false;
        _storeBack.controlIsEnabled = false;
        _upgradeBack.controlIsEnabled = false;
    }

    /// <summary>
    /// Unlocks everything BeginTutorialDelay locked, marks the UI tutorial finished, re-enables
    /// saving, and records completion.
    /// </summary>
    public void FinishTutorial()
    {
        GameManager.Instance.DontSave = false;
        TutorialManager.Instance.ExitTutorialUI("after_buy_110");
        TutorialManager.Instance.IsTutorialUIFInish = true;
        TutorialManager.Instance.IsTutorialUI = false;
        HomeStatesBarController.Instance.EnableBuyButton();
        InventoryController.Instance.TutorialUnlockScroll();
        StoreUIController.Instance.FinishTutorial();
        EquipmentUpgradeController.Instance.TutorialEnableButton();
        _storeTab.controlIsEnabled = true;
        _inventoryTab.controlIsEnabled = true;
        _storeBack.controlIsEnabled = true;
        _inventoryBack.controlIsEnabled = true;
        _upgradeBack.controlIsEnabled = true;
        TutorialManager.Instance.FinishTutorialUI();

        AStats.MobileAppTracking.TrackAction("TUTORIAL_COMPLETED");
        PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTutorialEnd);
    }

    /// <summary>
    /// Starts combat on the first level as a multiplayer client.
    /// </summary>
    public void GoToJoin()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = false;
                NetworkManager.Instance._isServer = false;
            }


            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }

    /// <summary>
    /// Shown when the version download fails. Retry runs the check again and Cancel only closes the
    /// popup.
    /// </summary>
    public void ShowDownloadVersionFail()
    {
        PopupManager.Instance.Close();
        ButtonConfig button1Config;
        button1Config = new ButtonConfig();
        button1Config._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
        button1Config.script = this;
        button1Config._method = "DoRetry";
        ButtonConfig button2Config;
        button2Config = new ButtonConfig();
        button2Config._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
        button2Config.script = this;
        button2Config._method = "DoCancel";
        PopupManager.Instance.ShowPopup(string.Empty
                                        , LanguageTextManager.GetString("IDS_MULTI_FAILED_CONNECT_NETWORK")
                                        , string.Empty
                                        , string.Empty
                                        , null
                                        , button1Config
                                        , null
                                        , button2Config
                                        , null);
    }

    public void DoRetry()
    {
        ShowWaitingCheck();
    }

    public void DoCancel()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Shown when a new version is needed. "Yes" restarts the app through AppManager.
    /// </summary>
    public void ShowNeedUpdate()
    {
        PopupManager.Instance.Close();
        ButtonConfig button1Config;
        button1Config = new ButtonConfig();
        button1Config._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        button1Config.script = this;
        button1Config._method = "DoUpdateYes";
        ButtonConfig button2Config;
        button2Config = new ButtonConfig();
        button2Config._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        button2Config.script = this;
        button2Config._method = "DoUpdateNo";
        PopupManager.Instance.ShowPopup(string.Empty
                                        , LanguageTextManager.GetString("IDS_MULTI_NEW_UPDATE")
                                        , string.Empty
                                        , string.Empty
                                        , null
                                        , button1Config
                                        , null
                                        , button2Config
                                        , null);
    }

    public void DoUpdateYes()
    {
        PopupManager.Instance.Close();
        AppManager.Instance.Restart();
    }

    public void DoUpdateNo()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Shows a popup with no buttons, starts the version download, and polls for the result. The
    /// popup stays until CheckDownloadFinish replaces or closes it.
    /// </summary>
    public void ShowWaitingCheck()
    {
        PopupManager.Instance.Close();
        PopupManager.Instance.ShowPopup(string.Empty
                                        , LanguageTextManager.GetString("IDS_MULTI_CHECK_NETWORK")
                                        , string.Empty
                                        , string.Empty
                                        , null
                                        , null
                                        , null
                                        , null
                                        , null);
        AppManager.Instance.ForceDownloadVersionInfo();
        StartCoroutine(CheckDownloadFinish());
    }

    /// <summary>
    /// Checks once per frame until AppManager reports the download finished, then acts once and
    /// stops. On success without a needed restart, it enters the lobby that matches the current
    /// connection mode.
    /// </summary>
    IEnumerator CheckDownloadFinish()
    {
        while (true)
        {
            yield return null;
            if (AppManager.Instance.DownloadVersionInfoFinish)
            {
                if (AppManager.Instance.IsVersionDownloadSuccess())
                {
                    if (AppManager.Instance.RestartNeeded)
                    {
                        ShowNeedUpdate();
                    }
                    else
                    {
                        PopupManager.Instance.Close();
                        if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
                        {
                            DoGoToLobby();
                        }
                        else
                        {
                            // Without pure Photon mode, this side becomes the GC host before the
                            // GC lobby opens.
                            NetworkManager.Instance._isGCHost = true;
                            DoToGCLobby();
                        }
                    }
                }
                else
                {
                    ShowDownloadVersionFail();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Sets pure Photon mode first. CheckDownloadFinish reads this mode to pick the lobby after the
    /// check.
    /// </summary>
    public void GoToLobby()
    {
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

        // The version check runs only when AppManager exists with bundles enabled. Otherwise the
        // lobby opens straight away.
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            DoGoToLobby();
        }
    }

    /// <summary>
    /// Enters the Photon lobby. A player with no server area goes to server select first. Otherwise
    /// the server address is set from the chosen area, and Photon connects if it is not already
    /// connected.
    /// </summary>
    public void DoGoToLobby()
    {
        isShowingMultiplayLobby = true;
        Custom.Hide("goVip");
        PluginManager.Instance.ShowAd(false);
        if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            DoGoToServerSelect();
            return;
        }

        int hostIndex = GameManager.Instance.PlayerProfile.ServerAreaId;

        // ServerAreaId indexes PHOTON_SERVER_ADDRESS, so it must be a valid index into that array.
        PhotonNetwork.PhotonServerSettings.ServerAddress = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[hostIndex];

        NetworkManager.Instance.IsShowDisconnectMsg = true;

        // Online mode must be set before connecting. GoToHome may have left Photon in offline
        // mode.
        PhotonNetwork.offlineMode = false;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        if (!PhotonNetwork.connected)
        {
            NetworkManager.Instance.ConnectToPhotonCloudServer();
        }

        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("LobbyPanel");
        RoomController.Instance.Hide();
        LobbyController.Instance.Show();
    }

    /// <summary>
    /// Sets GC invite mode first, so a version check run here ends in the GC lobby.
    /// </summary>
    public void GoToGCLobby()
    {
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            NetworkManager.Instance._isGCHost = true;
            DoToGCLobby();
        }
    }
    /// <summary>
    /// Opens the GC lobby without connecting here. It only turns off offline mode and switches the
    /// panel.
    /// </summary>
    public void DoToGCLobby()
    {
        PopupManager.Instance.Close();

        NetworkManager.Instance.IsShowDisconnectMsg = true;

        PhotonNetwork.offlineMode = false;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;

        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("GameCenterLobbyPanel");
        RoomController.Instance.Hide();
        GameCenterLobbyController.Instance.Show();
    }

    /// <summary>
    /// The server panel is brought in and refreshed only while no server area is chosen. The
    /// current panel is dismissed in either case.
    /// </summary>
    public void DoGoToServerSelect()
    {
        PluginManager.Instance.ShowAd(false);

        _panelManager.Dismiss();
        if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            _panelManager.BringIn("ServerPanel");
            _serverCfgController.Refresh();
        }
    }

    /// <summary>
    /// Moves from stage select into the room and keeps the start button inactive.
    /// </summary>
    public void GoToRoom()
    {
        Instance.isShowingStageSelect = false;
        Instance.isShowingMultiplayerRoom = true;

        Custom.Hide("goVip");

        PluginManager.Instance.ShowAd(false);

        RoomController.Instance.Clear();
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("RoomPanel");
        RoomController.Instance._startButton.SetActiveRecursively(false);
    }

    /// <summary>
    /// Sets up level selection and hides the tower view. The back key then returns to tower select.
    /// </summary>
    public void GoToLevelSelect()
    {
        isShowingStageSelect = true;

        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(true);
        EnableTab(false);
        StageSelectController.Instance.Show(false);

        LevelSelectController.Instance.Setup();
        _panelManager.Dismiss();
        _panelManager.BringIn("LevelSelectPanel");

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    /// <summary>
    /// Opens the mission panel with ads shown. Unlike the store and inventory, there is no tutorial
    /// check here.
    /// </summary>
    public void GoToQuest()
    {
        isShowingQuest = true;

        GWalletHelper.ShowAd("STORE", (int)(Screen.width / 1.7), 0, 81);

        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        PluginManager.Instance.ShowAd(true);

        MissionUIController.Instance.OpenMissionPanel();
        _panelManager.Dismiss();
        _panelManager.BringIn("MissionPanel");
    }

    /// <summary>
    /// Sets the renown flag so the back key returns home and checks the dragon title tip.
    /// </summary>
    public void GoToDragonTitle()
    {
        isRenownPointsShown = true;

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(true);
        PluginManager.Instance.ShowAd(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("DragonTitlePanel");
    }

    public void RefreshInventoryCountText()
    {
        int inventorySize = GameManager.Instance.LateGameConst.InventorySize;

        int curCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetWeaponAndArmorCount();

        int redLine = GameManager.Instance.LateGameConst.InventoryYellowLine;

        if (curCount >= inventorySize)
        {
            curCount = inventorySize;
            _inventoryCountText.Color = _inventoryColorFull;
        }
        else if (curCount >= redLine)
        {
            _inventoryCountText.Color = _inventoryColorWarnning;
        }
        else
        {
            _inventoryCountText.Color = _inventoryColorSafe;
        }

        _inventoryCountText.Text = curCount.ToString() +
            "/" + inventorySize.ToString();
    }

    /// <summary>
    /// Showing the tabs selects the store tab and refreshes the count. Hiding them disables both
    /// tabs and blanks the count text.
    /// </summary>
    public void EnableTab(bool enable)
    {
        if (enable)
        {
            _storeTab.controlIsEnabled = true;
            _storeTab.Hide(false);
            _storeTab.Value = true;
            _inventoryTab.controlIsEnabled = true;
            _inventoryTab.Hide(false);
            _inventoryTab.Value = false;

            RefreshInventoryCountText();

            //tutorial
            if (!TutorialManager.Instance.IsTutorialUIFInish && TutorialManager.Instance.IsTutorialUI)
            {
                _inventoryTab.controlIsEnabled = false;
            }
        }
        else
        {
            _storeTab.controlIsEnabled = false;
            _storeTab.Hide(true);
            _inventoryTab.controlIsEnabled = false;
            _inventoryTab.Hide(true);
            _inventoryCountText.Text = string.Empty;
        }
    }

    /// <summary>
    /// Tab switch to the store within the shared panel. Only the flags and filters change, and the
    /// panel is not brought in again.
    /// </summary>
    public void OnTabStoreTapped()
    {
        isShowingStore = true;
        isShowingInventory = false;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        InventoryFilterController.Instance.HideFilter();
        StoreUIController.Instance.HideFilter();
        StoreUIController.Instance.SetupMoreGamesButton();

        if (!TutorialManager.Instance.IsTutorialUI)
        {
            if (!IAPManager.Instance.TryShowIapOneTimeRecommend())
            {
                CheckGangnamPopup();
            }
        }

        // In the tutorial, this tap moves from the "click_store_90" step to "show_store_100" and
        // disables the store tab, so it cannot be tapped again.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.ExitTutorialUI("click_store_90");
            TutorialManager.Instance.EnterTutorialUI("show_store_100");
            Instance._storeTab.controlIsEnabled = false;
        }

        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
        }
    }

    /// <summary>
    /// Tab switch to the inventory. It follows the same new-marker rule as DoGoToInventory and
    /// rebuilds the list.
    /// </summary>
    public void OnTabInventoryTapped()
    {  
        isShowingInventory = true;
        isShowingStore = false;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");

        StoreUIController.Instance.HideFilter();
        InventoryFilterController.Instance.HideFilter();

        if (!_firstGotoInventory && !IsThereNewInInventory)
        {
            InventoryController.Instance.ResetNewInfo();
        }
        IsThereNewInInventory = false;
        _firstGotoInventory = false;
        InventoryController.Instance.SetupList();
        InventoryController.Instance.SetupMoreGamesButton();

        //gangnam firstown
        CheckGangnamPopup();
    }

    /// <summary>
    /// Shows the Gangnam popup once: only when the equipment is not owned, both tutorial parts are
    /// done, the profile has not had the popup, and the constants enable it. All ad banners are
    /// hidden first.
    /// </summary>
    public void CheckGangnamPopup()
    {
        if (false == GameManager.Instance.IsOwnGangumEquipment() &&
            TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish &&
            !GameManager.Instance.PlayerProfile.HavePopupGuangnum &&
            GameManager.Instance.LateGameConst.isGangnamPopupOn)
        {
            GWalletHelper.HideAd();
            AAds.Custom.HideAll();
            if (AJavaTools.Properties.GetBuildType() == "amazon")
            {
                AAds.Amazon.Hide();
            }
            GangnamPopupController.Instance.Show();
        }
    }

}
