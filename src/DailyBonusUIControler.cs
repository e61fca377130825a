/*
 * Shows the daily login reward cards in a paged scroll list that calls back into this component to
 * fill each card by index. ShowDailyBonus takes the streak day, sizes the list, scrolls to today's
 * card and brings the panel in, and CloseDailyBonus dismisses it. Card content comes from
 * DailyBonusManager's reward table, and HomeUIController's isShowingDailyBonus flag follows the
 * panel's visibility.
 */
using UnityEngine;
using System;

public class DailyBonusUIControler : MonoBehaviour 
{
	//=====SINGLETON=========================================================================

	private static DailyBonusUIControler _instance = null;

	public static DailyBonusUIControler Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(DailyBonusUIControler)) as DailyBonusUIControler;

			return _instance;
		}
	}

    //=====UNITY INSPECTOR VARIABLES=========================================================================

    public GameObject  _itemPrefab;

    public UIButton     _btnOK;
    public UIPanel      _panel;
    public UIPageScrollList _list;

    public SpriteText _titleText;
    public SpriteText _buttonText;

    //=====PRIVATE VARIABLES=========================================================================

    private int _dailyBonusCombo;
    /// <summary>
    /// Set only after the list is configured; FillCardData does nothing while it is false.
    /// </summary>
    private bool _showing;

    //=====MONO METHODS=========================================================================
    
    void Awake()
    {
    	_instance = this;
    	
        _btnOK.scriptWithMethodToInvoke = this;
        _btnOK.methodToInvoke = "CloseDailyBonus";

        // Viewable width in list units for a screen counted as 640 units tall, such as 1136 for
        // 1136x640.
        _list.viewableArea.x = Screen.width*640.0f/Screen.height;
        _list.SetupCameraAndSizes();
    }

    void Start()
    {
        this._titleText.Text = LanguageTextManager.GetString("IDS_DAILY_BONUS");
        this._buttonText.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
    }

    void OnDestroy()
    {
        // Clears the static so the next Instance lookup searches again instead of returning a
        // destroyed object.
        _instance = null;
    }
    
    //=====PRIVATE METHODS=========================================================================

    void FillCardData(IUIListObject itemObject, int itemIndex)
    {
        // Fills requested before ShowDailyBonus sets _showing, for example during Init or the
        // scroll, are skipped, and RefreshListItems then fills every card.
        if (_showing == false)
        {
            return;
        }

        ItemDailyBonusCard card = itemObject.gameObject.GetComponent<ItemDailyBonusCard>();

        if (card != null)
        {
            DailyBonusData data = null;
            // Short streak, with combo below the table length, so the list is the whole table.
            // With 7 entries and combo 3, index 2 is today, 0 and 1 get the streak mark, 3 to 5
            // are plain and 6 is flagged as the last day.
            if (_dailyBonusCombo<DailyBonusManager.Instance._dataBase.Items.Length)
            {
                if (itemIndex >= (DailyBonusManager.Instance._dataBase.Items.Length))
                {
                    data = DailyBonusManager.Instance._dataBase.Items[DailyBonusManager.Instance._dataBase.Items.Length-1];
                }
                else
                {
                    data = DailyBonusManager.Instance._dataBase.Items[itemIndex];
                }

                if (itemIndex == (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, true, false, false);
                }
                else if (itemIndex == (DailyBonusManager.Instance._dataBase.Items.Length-1))
                {
                    card.FillData(data, itemIndex+1, false, false, true);
                }
                else if (itemIndex < (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, false, true, false);
                }
                else if (itemIndex > (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, false, false, false);
                }
            }
            else
            {
                // Long streak, where the list has combo + 1 cards. With 7 entries and combo 9,
                // index 8 is today and 9 is the flagged next-day card. Indices 0 to 7 are marked,
                // and indices 7 and up reuse Items[6].
                if (itemIndex >= (DailyBonusManager.Instance._dataBase.Items.Length))
                {
                    data = DailyBonusManager.Instance._dataBase.Items[DailyBonusManager.Instance._dataBase.Items.Length-1];
                }
                else
                {
                    data = DailyBonusManager.Instance._dataBase.Items[itemIndex];
                }

                if (itemIndex == (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, true, false, false);
                }
                else if (itemIndex == (_dailyBonusCombo))
                {
                    card.FillData(data, itemIndex+1, false, false, true);
                }
                else if (itemIndex < (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, false, true, false);
                }
                else if (itemIndex > (_dailyBonusCombo-1))
                {
                    card.FillData(data, itemIndex+1, false, false, false);
                }
            }
        }
    }

    void FreeCardData(IUIListObject itemObject, int itemIndex)
    {
        ItemDailyBonusCard card = itemObject.gameObject.GetComponent<ItemDailyBonusCard>();

        if (card != null)
        {
            card.FreeData();
        }
    }

    //=====PUBLIC METHODS=========================================================================

    public void ShowDailyBonus(int dailyBonusCombo)
    {
        // Card count is the table length while combo is below it, otherwise combo + 1, so today is
        // followed by one more card. The list scrolls to index combo - 1, today's card, before the
        // refresh fills it.
        HomeUIController.Instance.isShowingDailyBonus = true;
		_dailyBonusCombo = dailyBonusCombo;
        if (_dailyBonusCombo<DailyBonusManager.Instance._dataBase.Items.Length)
        {
            _list.Init(DailyBonusManager.Instance._dataBase.Items.Length, _itemPrefab);
        
        }
        else
        {
            _list.Init(_dailyBonusCombo+1, _itemPrefab);
        }
        _list.EventFillData = FillCardData;
        _list.EventFreeData = FreeCardData;
        _list.ScrollToItemIndex((dailyBonusCombo-1), 0);
        _showing = true;
        _list.RefreshListItems();
        _panel.BringIn();
    }

    public void CloseDailyBonus()
    {
        HomeUIController.Instance.isShowingDailyBonus = false;
        _panel.Dismiss();
        _showing = false;
        // Refreshes the store's owned counts, which an item reward may have changed.
        if (StoreUIController.Instance != null)
        {
            StoreUIController.Instance.RefreshOwnCount();
        }
    }

    [ContextMenu("ShowDebugDailyBonusPanel")]
    public void ShowDebugDailyBonusPanel()
    {
    	// Random.Range with ints excludes the upper bound, so the combo is 1 to 14.
    	int currentCombo = UnityEngine.Random.Range(1, 15);
        ShowDailyBonus(currentCombo);
    }
}
