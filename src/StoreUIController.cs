/*
 * Runs the shop screen. It waits for StoreDataManager and then filters the language's store table
 * into _storeDataList by visibility flag, player level, time window and item strength, patching
 * IAP entries with live recommendation data from GWalletHelper. It sorts the list by category
 * position and then Order, and hands it to an EZ GUI page scroll list that fills each card by
 * index. Start must call InitStoreDataList, InitCategoryOrder, SortStoreDataList, SetupFilter and
 * SetupList in that order. The sort needs the category order map, and SetupList records, from the
 * sorted list, the first index of each category, currency pack and dance item that the jump
 * methods scroll to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreUIController : MonoBehaviour
{
    /// <summary>
    /// Prefab handed to _scrollList.Init. One instance is made per entry, and each must carry a
    /// StoreCardBoxController, since FillData and the Refresh methods fetch that component without
    /// a null check.
    /// </summary>
    public GameObject _storeItemPrefab;
    /// <summary>
    /// The whole store table for the current language, unfiltered. GetStoreData searches this
    /// table, so it can also return items that are not shown in the list.
    /// </summary>
    private StoreDataList _storeData;
    public UIButton _buttonBack;
    /// <summary>
    /// The filtered and sorted entries behind the scroll list. Row i of the list shows element i,
    /// so this list must not change between SetupList and the next FillData calls.
    /// </summary>
    private List<StoreData> _storeDataList;
    /// <summary>
    /// Cache for Instance. It is cleared in OnDestroy so that a destroyed screen is not handed out.
    /// </summary>
    private static StoreUIController _instance = null;

    public UIPageScrollList _scrollList;

    /// <summary>
    /// The categories, in display order. Their position in _categories sets the sort rank in
    /// InitCategoryOrder and the filter buttons in SetupFilter.
    /// </summary>
    public StoreCategoryDataList _storeCategoryDataList;
    public StoreCategoryController _storeCategoryController;
    
    /// <summary>
    /// First list index of an IAP pack with a hard-currency count, set by SetupList. -1 means none
    /// was found, and GoToHc then does not scroll.
    /// </summary>
    private int _storeIAPHcIndex = -1;
    /// <summary>
    /// First list index of an IAP pack that has no hard-currency count but has a soft-currency
    /// count. -1 means none was found.
    /// </summary>
    private int _storeIAPScIndex = -1;
    /// <summary>
    /// First list index whose first item is special equipment of type GANGNUM_STYLE_DANCE, used by
    /// GoToGangnamItem. -1 means none was found.
    /// </summary>
    private int _gangnamItemIndex = -1;
    /// <summary>
    /// The list height from the editor, read once before the first scaling. -1 until then.
    /// </summary>
    private float _baseListHeight = -1f;

    public UIButton _buttonMoreGame;
    public PackedSprite _moreGameBadgeBg;
    public SpriteText _moreGameBadgeText;

    /// <summary>
    /// Maps a category id to its position in _storeCategoryDataList._categories. StoreDataCompare
    /// reads it without a key check, so every listed item's Category must be present.
    /// </summary>
    private Dictionary<string, int> _storeCategoryIdOrder;
    /// <summary>
    /// Maps a category id to the list index where that category's run of items starts, rebuilt by
    /// each SetupList and read by CategorySelected.
    /// </summary>
    private Dictionary<string, int> _storeCategoryIndex;

    public UIButton _tapjoyButton;
    /// <summary>
    /// Set to true by GoToHc and GoToSc. Nothing in this class sets it back to false.
    /// </summary>
    public bool isShowingCurreny = false;

    /// <summary>
    /// Base sort Order for products matched to a GWalletHelper recommendation. The product at
    /// recommendation position i gets iapStartposition + i + 1, so with 75 the first recommendation
    /// gets Order 76.
    /// </summary>
    public int iapStartposition = 75;

    public static StoreUIController Instance
    {
        get
        {
            // Falls back to a scene search when nothing is cached or the cached component has been
            // destroyed. The result stays null if no StoreUIController is in the scene.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// The height set in the editor is read as a value for a 640-pixel-high screen and scaled to
    /// the real screen. For example, 400 on a 1280-pixel screen becomes 1280 * 400 / 640 = 800,
    /// and the width is set to the full screen width.
    /// </summary>
    private void ScaleListArea()
    {
        if (_baseListHeight < 0)
        {
            _baseListHeight = _scrollList.viewableArea.y;
        }
        float listHeight = _baseListHeight;
        _scrollList.viewableArea.y = Screen.height * listHeight / 640;
        _scrollList.viewableArea.x = Screen.width;
        // Applies the new viewable area before any items are added to the list.
        _scrollList.SetupCameraAndSizes();
    }

    IEnumerator Start()
    {
        ScaleListArea();

        // Waits until the filtered list is built. StoreDataManager may not be ready yet, and every
        // later step reads _storeDataList.
        yield return StartCoroutine(InitStoreDataList());
        // Must come before SortStoreDataList, because the comparer looks up each item's category
        // in the map built here.
        InitCategoryOrder();
        SortStoreDataList();
        SetupFilter();
        SetupList();
        SetupMoreGamesButton();

        // EZ GUI calls the handler by name, so the strings given to methodToInvoke must match
        // method names in this class exactly, or taps do nothing.
        _buttonBack.scriptWithMethodToInvoke = this;
        _buttonBack.methodToInvoke = "BackButtonTapped";

        // The free-currency button is optional: with none assigned it is simply not wired.
        if (null != _tapjoyButton)
        {
            _tapjoyButton.scriptWithMethodToInvoke = this;
            _tapjoyButton.methodToInvoke = "TapJoyTapped";
            _tapjoyButton.Text = LanguageTextManager.GetString("IDS_FREE_GEMS_ANDROID");
        }

    }

    public void SetupMoreGamesButton()
    {
        // SetupButton
        _buttonMoreGame.scriptWithMethodToInvoke = this;
        _buttonMoreGame.methodToInvoke = "OnMoreGamesButtonTapped";
        _buttonMoreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");

        // The badge shows only for a count above zero. Zero or a negative count hides both the
        // background and the text.
        int badgeNumber = PluginManager.Instance.GetBadgeNumber();
        if (badgeNumber > 0)
        {
            _moreGameBadgeBg.Hide(false);
            _moreGameBadgeText.Hide(false);
            _moreGameBadgeText.Text = badgeNumber.ToString();
        }
        else
        {
            _moreGameBadgeBg.Hide(true);
            _moreGameBadgeText.Hide(true);
        }
    }

    public void OnMoreGamesButtonTapped()
    {
        PluginManager.Instance.ShowPlayHaven_MoreGame();
    }

    public void ReSetupStore()
    {
        // Rebuilds and re-sorts the list but does not call InitCategoryOrder or SetupFilter. It
        // depends on Start having finished already, so that the category order map exists.
        StartCoroutine(ResetStore());
    }

    IEnumerator ResetStore()
    {
        yield return StartCoroutine(InitStoreDataList());
        SortStoreDataList();
        SetupList();
    }

    private void OnApplicationPause(bool pause)
    {
        
    }

    private void SetupFilter()
    {
        // Builds one filter button per category and routes the chosen category id to
        // CategorySelected.
        _storeCategoryController.CreateFilters(_storeCategoryDataList._categories);
        _storeCategoryController._eventFilterSelected = CategorySelected;
    }

    private string GetCategoryName(string id)
    {
        return _storeCategoryDataList.GetCategoryName(id);
    }

    public void BeginTutorial()
    {
        // Turns off the free-currency button and touch scrolling so that tutorial steps are not
        // disturbed. FinishTutorial turns both back on. A store without the button, which Start
        // allows, only locks scrolling.
        if (null != _tapjoyButton)
        {
            _tapjoyButton.controlIsEnabled = false;
        }
        _scrollList.touchScroll = false;
    }

    public void FinishTutorial()
    {
        if (null != _tapjoyButton)
        {
            _tapjoyButton.controlIsEnabled = true;
        }
        _scrollList.touchScroll = true;
    }

	public void FillData(IUIListObject listObj, int index)
	{
		// Called by the scroll list when it needs row content. The row index reads _storeDataList
		// directly, so it must be below the count given to _scrollList.Init.
		listObj.gameObject.GetComponent<StoreCardBoxController>().FillData(_storeDataList[index]);
	}

	public void FreeData(IUIListObject listObj, int index)
	{
	}

	public void SetupList()
    {
        // Clears the current rows first, so calling this again replaces the list rather than
        // appending to it.
        _scrollList.ClearList(true);
        // During the tutorial the list can't be scrolled by touch. Otherwise it can.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            _scrollList.touchScroll = false;
        }
        else
        {
            _scrollList.touchScroll = true;
        }

        // No rows are created and the index maps stay unchanged when GameManager is missing.
        if (null != GameManager.Instance)
        {
            // Sizes the list to the filtered entries. The rows are filled later, on demand,
            // through FillData.
            _scrollList.Init(_storeDataList.Count, _storeItemPrefab);
			_scrollList.EventFillData = FillData;	
			_scrollList.EventFreeData = FreeData;
		    int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;

		    // The category start map is rebuilt on every call, so a category that is no longer
		    // present drops out.
		    _storeCategoryIndex = new Dictionary<string, int>();
		    _storeIAPHcIndex = -1;
		    _storeIAPScIndex = -1;
		    _gangnamItemIndex = -1;
		    int index = 0;
		    string lastCategory = string.Empty;
		    DateTime dtNow = TimeUtils.GetPSTDateTime();
		    foreach (StoreData data in _storeDataList)
		    {
		        EQUIPMENT_SKILL_TYPE ESType = EQUIPMENT_SKILL_TYPE.NORMAL;
                // Only the first item of each entry is checked, and Items must hold at least one
                // element. Because of the -1 test, only the earliest matching entry is kept.
                bool isST = GameManager.Instance.IsSpecialEquipment(data.Items[0].ItemID, ref ESType);
                if (isST && ESType == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE && _gangnamItemIndex == -1)
                {
                    _gangnamItemIndex = index;
                }

                // The hard-currency count is tested first, so an IAP entry with both counts above
                // zero counts as a hard-currency pack. The index fields are reset to -1 before
                // the loop, so each build of the list records its own indexes.
                if (data._isIap)
                {
                    if (!IAPManager.Instance.IsProductValid(data.IapCost.IapId.ToLower()))
                    {
                    }
                    if (data.IapCost._hcCount > 0)
                    {
                        if (_storeIAPHcIndex == -1)
                        {
                            _storeIAPHcIndex = index;
                        }
                    }
                    else if (data.IapCost._scCount > 0)
                    {
                        if (_storeIAPScIndex == -1)
                        {
                            _storeIAPScIndex = index;
                        }
                    }
                }

                // Items are sorted by category, so each category forms one run. The index is
                // stored when the category changes, which marks where each run starts. For
                // example, categories A, A, B give A -> 0 and B -> 2.
                if (lastCategory != data.Category)
                {
                    lastCategory = data.Category;
                    _storeCategoryIndex[lastCategory] = index;
                }
                index++;
            }
		}
    }

    private IEnumerator InitStoreDataList()
    {
        // The player level and the current time are read before the wait, so these values date
        // from when the coroutine started, not from when the data became ready.
        int playerLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        DateTime dtNow = TimeUtils.GetPSTDateTime();

        // Waits one frame at a time until the store data has loaded. Nothing after this runs until
        // IsReady is true.
        while (!StoreDataManager.Instance.IsReady)
        {
            yield return null;
        }
        _storeData = StoreDataManager.Instance.GetStoreDataListByLang();
        // A fresh list on every call. Entries are added only when they pass every filter below.
        _storeDataList = new List<StoreData>();

        foreach(StoreData data in  _storeData._dataTable)
		{
            bool visibleTimeLimit = false;
            bool inTimeLimit = false;
            // A start time of "0" means the item has no time window. Otherwise the item can be
            // shown only when the current time lies between the start and end times, both ends
            // included.
            if (data._visibleStartTime != "0")
            {
                visibleTimeLimit = true;
                DateTime visibleStartTime = TimeUtils.ConvertFromStringWithSplit(data._visibleStartTime);
                DateTime visibleEndTime = TimeUtils.ConvertFromStringWithSplit(data._visibleEndTime);
                if (dtNow.CompareTo(visibleStartTime) >= 0 && dtNow.CompareTo(visibleEndTime) <= 0)
                {
                    inTimeLimit = true;
                }
            }
		    bool hideByPower = IsStoreItemShouldHidenByPower(data);

            bool isRecommendIapAndVisible = false;
            // A one-time recommended IAP can be shown even when VisibleOnStore is off. This
            // applies only while the profile has not bought its recommendation, the entry's IapId
            // equals the profile's IapRecommendId, and local time is within the window that starts
            // at IapRecommendStartTime.
            if (!GameManager.Instance.PlayerProfile.IsIapRecommendBought)
            {
                if (data._isIap && data._isJustOneTimeRecommendIap && data.IapCost.IapId.Equals(GameManager.Instance.PlayerProfile.IapRecommendId))
                {
                    DateTime localNow = DateTime.Now;
                    string recommendStartTimeStr = GameManager.Instance.PlayerProfile.IapRecommendStartTime;
                    DateTime recommendStartTime = TimeUtils.ConvertFromStringWithSplit(recommendStartTimeStr);
                    // The end of the recommendation window is the start time plus the entry's
                    // duration string. For example, a start time plus a one-day duration keeps the
                    // entry shown for that day, both ends included.
                    TimeSpan durationSpan = TimeUtils.GetTimeSpanFromString(data._justOneTimeRecommendIapDuration);
                    DateTime endTime = TimeUtils.ConvertFromStringWithSplit(recommendStartTimeStr);
                    endTime = endTime.Add(durationSpan);
                    if (localNow.CompareTo(recommendStartTime) >= 0 && localNow.CompareTo(endTime) <= 0)
                    {
                        isRecommendIapAndVisible = true;
                    }
                }
            }

            // The filters are applied in sequence: shown flag or live recommendation, then
            // required level (_visibleLevel must not exceed the player level), then time window,
            // then item strength. An entry that fails any of them is skipped.
            if(data.VisibleOnStore || isRecommendIapAndVisible)
			{
				if( data._visibleLevel <= playerLevel)
				{
					if( inTimeLimit || !visibleTimeLimit)
					{
                        if (!hideByPower)
                        {
                            Debug.Log("Setting Cards");
                            // The subscription ids are checked before the plain iap_hc_ ids. Since
                            // Contains("iap_hc_1") would also match "iap_hc_1_sub", the order of
                            // these branches decides which branch an id takes.
                            if (data._id.Contains("iap_hc_1_sub"))
                            {
                                // Searches the recommendations for the first subscription whose
                                // plan name contains the text tied to this id. The entry is added
                                // only on a match, so a subscription id with no matching plan is
                                // left out of the list.
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("1.99"))
                                        {
                                            // The sort position is moved next to the
                                            // recommendation's place only while recommendations
                                            // are available. The store SKU is always replaced by
                                            // the matched plan's SKU code.
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_1_sub");
                                            break;
                                        }
                                }
                            }
                            else if (data._id.Contains("iap_hc_2_sub"))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("4.99"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_2_sub");
                                            break;
                                        }
                                }
                            }
                            else if (data._id.Contains("iap_hc_3_sub"))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("9.99"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_3_sub");
                                            break;
                                        }
                                }
                            }
                            else if (data._id.Contains("iap_hc_4_sub"))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("19.99"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_4_sub");
                                            break;
                                        }
                                }
                            }
                            else if (data._id.Contains("iap_hc_5_sub"))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("49.99"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_5_sub");
                                            break;
                                        }
                                }
                            }
                            else if (data._id.Contains("iap_hc_6_sub"))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].sub.m_planName.Contains("99.99"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode;
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_6_sub");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_1")))
                            {
                                // These branches run only while recommendations are available. The
                                // first non-subscription recommendation whose item name contains
                                // the id supplies the live values. If none matches, the entry is
                                // left out, and when recommendations are not available the entry
                                // falls through to the final else and is added unchanged.
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_1"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            // The currency count is parsed from m_displayUrl,
                                            // which must hold an integer string or Convert.ToInt32
                                            // throws and stops the coroutine.
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            // Builds the price label from the locale prefix and
                                            // the currency value divided by 100. For example, a
                                            // value of "199" with the default locale gives "$ " +
                                            // "1.99".
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_1");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_2")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_2"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_2");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_3")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_3"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_3");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_4")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_4"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_4");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_5")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_5"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_5");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_hc_6")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_hc_6"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._hcCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_hc_6");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_1")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_1"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            // Same as the hard-currency packs, except that the
                                            // parsed count goes into _scCount. SetupList then
                                            // treats the pack as soft currency, as long as
                                            // _hcCount is not above zero.
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_1");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_2")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_2"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_2");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_3")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_3"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_3");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_4")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_4"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_4");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_5")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_5"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_5");
                                            break;
                                        }
                                }
                            }
                            else if ((GWalletHelper.IsIAPRecommendationAvailable() == true) && (data._id.Contains("iap_sc_6")))
                            {
                                for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
                                {
                                    if (!GWalletHelper.combined_recommendations[i].isSubscription)
                                        if (GWalletHelper.combined_recommendations[i].iap.m_itemName.Contains("iap_sc_6"))
                                        {
                                            if (GWalletHelper.IsIAPRecommendationAvailable())
                                                data._order = iapStartposition + (i + 1);
                                            data.IapCost._iapId = GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode;
                                            data.IapCost._scCount = Convert.ToInt32(GWalletHelper.combined_recommendations[i].iap.m_displayUrl);
                                            data.IapCost.Symbol = GWalletHelper.combined_recommendations[i].iap.m_currencyType;
                                            data.IapCost._iapIdAndroid = GetCurrencyType() + Convert.ToString(Convert.ToDouble(GWalletHelper.combined_recommendations[i].iap.m_currencyValue) / 100);
                                            _storeDataList.Add(data);
                                            Debug.Log("Adding iap_sc_6");
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // An entry that passed every filter and needs no live data is
                                // added exactly as it is in the table.
                                _storeDataList.Add(data);
                            }
                        }
					}
                }
            }
		}
    }

    /// <summary>
    /// Decides whether a weapon or armour entry is hidden for being weaker than what the player has
    /// equipped. It returns false early when the profile option is off, when the entry is marked
    /// _notHidenByItemPower, or when the entry is not a single weapon or armour item.
    /// </summary>
    private bool IsStoreItemShouldHidenByPower(StoreData data)
    {
        bool ret = false;
        if (!GameManager.Instance.PlayerProfile.IsHideStoreItemByPower)
        {
            return ret;
        }

        if (data._notHidenByItemPower)
        {
            return ret;
        }

        EW_STORE_ITEM_TYPE storeType = GetStoreItemType(data);
        if (storeType != EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR && storeType != EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            return ret;
        }

        // Compares the store item with the player's equipped item of the same class, taking the
        // score and crafting maximum from the matching inventory record.
        ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
        ItemInfo itemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(itemData._class);
        ItemInventory itemInventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemInfo);
        int weaponScore = itemInventory.GetScore();
        int inventoryMaxValue = CraftManager.GetInventoryItemMaxValue(itemInventory);

        EquipAttList storeAtts = GetAttList(itemData);
        int storeItemScore = GetStoreItemScore(storeAtts, itemData);
        int storeItemMaxValue = CraftManager.GetStoreItemMaxValue(itemData);

        // Hides the item only when it is lower on both measures. For example, equipped score 500
        // and max 800 against store score 400 and max 700 hides it, but a store max of 800 keeps
        // it shown because the comparison is strict.
        if (storeItemScore < weaponScore && storeItemMaxValue < inventoryMaxValue)
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Sums each attribute's value times the per-level factor that CraftManager gives for weapons
    /// or armour at the item's level, then truncates the total to an int. Items that are neither
    /// weapons nor armour score 0.
    /// </summary>
    private int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float ret = 0;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes attr in attList._equipAttributes)
            {
                ret += attr.HitValues * CraftManager.GetArmorAttValue(attr.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes attr in attList._equipAttributes)
            {
                ret += attr.HitValues * CraftManager.GetWeaponAttValue(attr.HitParames, data._level);
            }
        }
        return (int)ret;
    }

    private EquipAttList GetAttList(ItemData data)
    {
        // Builds a new attribute list each time from the item's minimum stats. It starts with the
        // basic physical damage or resistance, then adds up to three extra attributes.
        EquipAttList ret = ScriptableObject.CreateInstance<EquipAttList>();
        ret.name = "CreateAttForPurchaseStoreItem";

        switch (ItemData.GetItemType(data))
        {
            case ItemData.ItemType.Weapon:
                // The cast assumes that an item reported as Weapon is a WeaponData (and below,
                // that an Armor item is an ArmorData), or the cast throws.
                WeaponData weapon = (WeaponData)data;
                int basic = weapon._basicAttMin;
                ret.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, basic, true);
                // An id that is null or "0" means the slot is empty, and that attribute is
                // skipped.
                if (weapon._attrId1 != null && weapon._attrId1 != "0")
                {
                    EW_HIT_PARAMS param1 = CraftManager.ParseAttribute(weapon._attrId1);
                    ret.AddParam(param1, weapon._attrMin1, true);
                }
                if (weapon._attrId2 != null && weapon._attrId2 != "0")
                {
                    EW_HIT_PARAMS param2 = CraftManager.ParseAttribute(weapon._attrId2);
                    ret.AddParam(param2, weapon._attrMin2, true);
                }
                if (weapon._attrId3 != null && weapon._attrId3 != "0")
                {
                    EW_HIT_PARAMS param3 = CraftManager.ParseAttribute(weapon._attrId3);
                    ret.AddParam(param3, weapon._attrMin3, true);
                }

                break;
            case ItemData.ItemType.Armor:
                ArmorData armor = (ArmorData)data;
                int basic1 = armor._basicDefMin;
                ret.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basic1, true);
                if (armor._attrId1 != null && armor._attrId1 != "0")
                {
                    EW_HIT_PARAMS param1 = CraftManager.ParseAttribute(armor._attrId1);
                    ret.AddParam(param1, armor._attrMin1, true);
                }
                if (armor._attrId2 != null && armor._attrId2 != "0")
                {
                    EW_HIT_PARAMS param2 = CraftManager.ParseAttribute(armor._attrId2);
                    ret.AddParam(param2, armor._attrMin2, true);
                }
                if (armor._attrId3 != null && armor._attrId3 != "0")
                {
                    EW_HIT_PARAMS param3 = CraftManager.ParseAttribute(armor._attrId3);
                    ret.AddParam(param3, armor._attrMin3, true);
                }
                break;
        }
        return ret;
    }


    /// <summary>
    /// Classifies an entry for filtering. More than one item makes it a pack, and this is checked
    /// before the IAP flag. IAP entries are bank items. A single item gets the type of its database
    /// entry, and types other than the four listed stay STORE_ITEM_NONE.
    /// </summary>
    private EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data)
    {
        EW_STORE_ITEM_TYPE ret = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        if (data.Items.Length > 1)
        {
            ret = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
        }
        else if (data._isIap)
        {
            ret = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
        }
        else
        {
            ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
            switch (ItemData.GetItemType(itemData))
            {
                case ItemData.ItemType.Weapon:
                    ret = EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
                    break;
                case ItemData.ItemType.Armor:
                    ret = EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                    break;
                case ItemData.ItemType.Element:
                    ret = EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
                    break;
                case ItemData.ItemType.Drug:
                    ret = EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
                    break;
            }
        }
        return ret;
    }

    private void InitCategoryOrder()
    {
        // Rebuilt on every call. A category id listed twice keeps the later position, because the
        // second assignment overwrites the first.
        _storeCategoryIdOrder = new Dictionary<string, int>();
        int i = 0;
        foreach (StoreCategoryData data in _storeCategoryDataList._categories)
        {
            _storeCategoryIdOrder[data._categoryId] = i;
            i++;
        }

    }

    private void SortStoreDataList()
    {
        _storeDataList.Sort(StoreDataCompare);
    }

    /// <summary>
    /// Folds category rank and item Order into one key and puts the larger key first. For example,
    /// category 0 with Order 5 gives 100 * 10000 + 95 = 1000095, and category 1 with Order 2 gives
    /// 990098, so the first item sorts earlier. The effect is that lower category positions come
    /// first, and within a category lower Order values come first.
    /// </summary>
    private int StoreDataCompare(StoreData item1, StoreData item2)
    {
	    int c1Order = 0;
	    int c2Order = 0;
		int multiplier = 10000;
	    c1Order = (100 - (int) _storeCategoryIdOrder[item1.Category])*multiplier + (100 - (int) item1.Order);
	    c2Order = (100 - (int) _storeCategoryIdOrder[item2.Category])*multiplier + (100 - (int) item2.Order);

	    if (c1Order > c2Order)
		    return -1;
	    if (c1Order == c2Order)
		    return 0;
	    return 1;
    }

    private bool networkReachable = true;
    public bool maskNetworkReachable;
    private bool _needRest;

    void Update()
    {
    }

    public void CategorySelected(string category)
    {
        // A category with no items in the current list is not in the map, and selecting it does
        // nothing.
        if (_storeCategoryIndex.ContainsKey(category))
        {
            _scrollList.ScrollToItemIndex(_storeCategoryIndex[category], 1);
        }
    }

    private void DetectNetworkReachable()
    {
        // Only LAN or carrier data counts as reachable. Setting maskNetworkReachable forces the
        // result to false whatever the real connection is.
        networkReachable = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
                           Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        networkReachable &= !maskNetworkReachable;
    }

    public void GoToHc()
    {
        // Jumps to the hard-currency packs. It first swaps the ads around, hiding the custom
        // "goVip" ad and any ad for that build type, then shows the bank notification and the bank
        // ad at an x offset of screen width / 1.7 (1280 gives 752 after truncation).
        isShowingCurreny = true;
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        AAds.Custom.Hide("goVip");
        GWalletHelper.ShowNotification("BANK");
        GWalletHelper.HideAd();
        GWalletHelper.ShowAd("BANK", (int)(Screen.width / 1.7), 0, 81);
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
        // Scrolls only when SetupList found a hard-currency IAP pack.
        if (_storeIAPHcIndex != -1)
        {
            _scrollList.ScrollToItemIndex(_storeIAPHcIndex, 1);
        }
    }

    public void GoToSc()
    {
        // Same ad handling as GoToHc, but it jumps to the first soft-currency pack.
        isShowingCurreny = true;
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        AAds.Custom.Hide("goVip");
        GWalletHelper.ShowNotification("BANK");
        GWalletHelper.HideAd();
        GWalletHelper.ShowAd("BANK", (int)(Screen.width / 1.7), 0, 81);
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
        if (_storeIAPScIndex != -1)
        {
            _scrollList.ScrollToItemIndex(_storeIAPScIndex, 1);
        }
    }

    public void RefreshIAPPrice()
    {
        // Asks every existing card to refresh its displayed IAP price, for example after store
        // prices arrive.
        for (int i = 0; i < _scrollList.Count; i++)
        {
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshIAPPrice();
        }
    }

    public void BackButtonTapped()
    {
        // Leaving is blocked while the Tapjoy view is open.
        if (PluginManager.Instance.IsTapJoyOpen())
        {
            return;
        }
        // Tears down the store's ads, ends any running tutorial and saves, then picks the
        // destination screen.
        HomeUIController.Instance.isShowingStore = false;
        GWalletHelper.HideAd();
        AAds.Custom.HideAll();
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
        PluginManager.Instance.ShowAd(false);
        if (TutorialManager.Instance.IsTutorialUI)
        {
            HomeUIController.Instance.FinishTutorial();
        }
        GameManager.Instance.Save();

        //从关卡里进来的store
        if (InventoryController.Instance.DirectBackToLevelSelect)
        {
            // Each return flag is cleared as soon as it is used, so a later exit from the store
            // falls through to the default route. DirectBackToLevelSelect is checked before
            // BackToLevelSelect, and coming from multiplayer leads home in either case.
            InventoryController.Instance.DirectBackToLevelSelect = false;
            if (GameManager.Instance.FromMultiPlayer)
            {
                GameManager.Instance.FromMultiPlayer = false;
                HomeUIController.Instance.GoToHome();
            }
            else
            {
                string selectedStageId = GameManager.Instance.SelectedStageId;
                LevelData data = GameManager.Instance.LevelManager[selectedStageId];
                HomeUIController.Instance.GoToLevelSelect();

            }
        }
        else if (GameManager.Instance.BackToLevelSelect)
        {
            GameManager.Instance.BackToLevelSelect = false;
            if (GameManager.Instance.FromMultiPlayer)
            {
                GameManager.Instance.FromMultiPlayer = false;
                HomeUIController.Instance.GoToHome();
            }
            else
            {
                HomeUIController.Instance.GoToLevelSelect();
            }
        }
        else
        {
            HomeUIController.Instance.GoToHome();
        }
    }

    //无尽冒险的下一层
    public void GoToNextFloor()
    {
        // Moves the selected stage on to the one the level manager lists after it, starts combat,
        // and saves.
        String selectedStageId = GameManager.Instance.SelectedStageId;
        String nextStageId = GameManager.Instance.LevelManager.GetNextLevel(selectedStageId);
        GameManager.Instance.SelectedStageId = nextStageId;
        GameManager.Instance.GotoState(GameManager.State.COMBAT);
        GameManager.Instance.Save();
    }

    public void RefreshOwnCount()
    {
        for (int i = 0; i < _scrollList.Count; i++)
        {
            // Asks every existing card to refresh how many of its item the player owns.
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshOwnCount();
        }
    }

    public IEnumerator UpdateList()
    {
        Debug.Log("In UpdateList");
        // Runs the same sequence as Start, rescaling the list area from the editor height and
        // rebuilding the list, filters and category order, but without rewiring the buttons.
        ScaleListArea();

        yield return StartCoroutine(InitStoreDataList());
        InitCategoryOrder();
        SortStoreDataList();
        SetupFilter();
        SetupList();
    }

    public void RefreshBasicValue()
    {
        for (int i = 0; i < _scrollList.Count; i++)
        {
            // Asks every existing card to refresh its base values.
            _scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().RefreshBasicValue();
        }
    }

    public void GoToInventory()
    {
        HomeUIController.Instance.GoToInventory();
    }

    public void RemoveItem(StoreCardBoxController controller)
    {
        // Removes the card's list container from the scroll list. _storeDataList is left
        // unchanged.
        UIListItemContainer cell = controller.gameObject.GetComponent<UIListItemContainer>();

        _scrollList.RemoveItem(cell, true, true);
    }

    public StoreData GetStoreData(string id)
    {
        // A linear search over the full language table. It returns null when no entry has the
        // given id.
        foreach (StoreData data in _storeData._dataTable)
        {
            if (data.Id == id)
            {
                return data;
            }
        }
        return null;
    }

    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }

    public void TapJoyTapped()
    {
        // Checks the network before opening Tapjoy. When offline it shows a popup needing internet
        // with one OK button that calls ClosePopup, and otherwise it launches Tapjoy.
        DetectNetworkReachable();

        string text = LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET");

        ButtonConfig buttonConfig = new ButtonConfig();
        buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        buttonConfig._method = "ClosePopup";
        buttonConfig.script = this;

        if (!networkReachable)
        {
            PopupManager.Instance.ShowPopup(string.Empty, text, string.Empty, string.Empty, null, null, buttonConfig);
        }
        else
        {
            AAds.Tapjoy.Launch(true);
        }
    }

    public void HideFilter()
    {
        _storeCategoryController.HideFilter();
    }

    public void GoToGangnamItem()
    {
        // Does nothing when SetupList found no dance item.
        if (_gangnamItemIndex != -1)
        {
            _scrollList.ScrollToItemIndex(_gangnamItemIndex, 1);
        }
    }

    private string GetCurrencyType()
    {
        // Picks the price prefix from the build locale. A "default" or null locale gives "$ ",
        // "ko" gives "W ", and any other unlisted locale gives an empty prefix.
        if ("default" == AJavaTools.Properties.GetBuildLocale() || AJavaTools.Properties.GetBuildLocale() == null)
        {
            return "$ ";

        }
        else if ("ko" == AJavaTools.Properties.GetBuildLocale())
        {
            return "W ";
        }
        else if ("ja" == AJavaTools.Properties.GetBuildLocale())

        {
            // For "ja", the prefix is the single character at index 3 of a localised string, which
            // must be at least four characters long or Substring throws.
            string currencyText = LanguageTextManager.GetString("IDS_ANDROID_23");
            return currencyText.Substring(3, 1);
        }

        return String.Empty;
    }
}
