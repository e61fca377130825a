/*
 * Drives the screen shown when the player is defeated. In normal play it offers a revive that
 * costs nothing until the profile's free-revive flag is spent and hard currency after that. In a
 * timed boss challenge that ran out, it offers extra time instead. Giving up is always offered,
 * and a horizontal list shows an unopened treasure box and the loot gathered so far. Show picks
 * the mode, rewires the second button and rebuilds the list. The window is never deactivated: it
 * is hidden and shown by moving it between its starting position and a mirrored z, and popup
 * callbacks come back into this component by method name.
 */
using UnityEngine;

public class ResurgeWindow : MonoBehaviour 
{
    public GameObject _box;
    public GameObject _resurgePanel;

    public UIScrollList _scollList;
    public SpriteText _title;
    public SpriteText _context;
    public SpriteText _tipText;
    public SpriteText _button1Text;
    public SpriteText _button2Text;
    public SpriteText _hcValue;
    public SpriteText _hcFree;
    public UIButton _button1;
    public UIButton _button2;

    public UIButton _buttonChangeCamera;
    public SpriteText _buttonChangeCameraText;

    /// <summary>
    /// Width of one list panel, read from the panel prefab's UIListItem on every Show and summed to
    /// centre the list.
    /// </summary>
    private float _panelW;
    /// <summary>
    /// On-screen position captured in Start; MoveIn returns here and MoveOut mirrors its z.
    /// </summary>
    private Vector3 _oldPos;
    /// <summary>
    /// True while moved out; OnRevive and OnAddTime ignore clicks then, for example while the
    /// give-up popup is open.
    /// </summary>
    private bool _isOutOfScreen;
    private bool _isShowingGiveup = false;
    /// <summary>
    /// Remembers which mode Show chose so DoGiveUp can pass it to IntentionManager.
    /// </summary>
    private bool _isTimeUp = false;

    public bool IsShowingGiveUp
    {
		get{ return _isShowingGiveup; }
    }

    private void Start() 
    {
        // Must be read before MoveOut below, since this starting position is what MoveIn later
        // restores.
        _oldPos = transform.position;

        _scollList.viewableArea.x = Screen.width;
        _scollList.SetupCameraAndSizes();

        _button1.scriptWithMethodToInvoke = this;
        _button1.methodToInvoke = "OnGiveUp";
        // The second button's method is set per mode in setRevive or setTimeUp, so only its target
        // is fixed here.
        _button2.scriptWithMethodToInvoke = this;

        _buttonChangeCamera.scriptWithMethodToInvoke = this;
        _buttonChangeCamera.methodToInvoke = "OnChangeCamara";
		_buttonChangeCameraText.Text = LanguageTextManager.GetString("IDS_DIED_CAMERA");

        _button1Text.Text = LanguageTextManager.GetString("IDS_BUTTON_GIVE_UP");
		_hcFree.Text = LanguageTextManager.GetString("IDS_FREE");

        // Starts hidden; Show brings it in.
        MoveOut();
      }

    /// <summary>
    /// Time-up mode: the second button becomes add-time, the body text switches to the loot line,
    /// the tip is cleared and the camera switch button is hidden.
    /// </summary>
    private void setTimeUp()
    {
        _isTimeUp = true;
        _title.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_TIME_OVER");
        _button2Text.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_ADD_TIME");
        _button2.methodToInvoke = "OnAddTime";
        _tipText.Text = string.Empty;
        _button2.enabled = true;
        _button2.controlIsEnabled = true;

        _context.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_LOOT");

        _buttonChangeCamera.gameObject.SetActiveRecursively(false);
        _buttonChangeCameraText.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Revive mode: the second button calls OnRevive, the multiplayer warning appears only in
    /// multiplayer game mode, and the camera switch button appears only when networked multiplayer
    /// is enabled.
    /// </summary>
    private void setRevive()
    {
        _isTimeUp = false;
        _button2.methodToInvoke = "OnRevive";
        _context.Text = LanguageTextManager.GetString("IDS_INFO_LOSE_WARNING");
        _title.Text = LanguageTextManager.GetString("IDS_INFO_MC_DEAD");

        if (GameManager.Instance != null && GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
        {
            _tipText.Text = LanguageTextManager.GetString("IDS_INFO_LOSE_WARNING_MULTI");
        }
        else
        {
            _tipText.Text = string.Empty;
        }
		_button2Text.Text = LanguageTextManager.GetString("IDS_BUTTON_REVIVE");

        if (NetworkManager.Instance.IsMultiplayerEnabled)
        {
            _buttonChangeCamera.gameObject.SetActiveRecursively(true);
            _buttonChangeCameraText.gameObject.SetActiveRecursively(true);
        }
        else
        {
            _buttonChangeCamera.gameObject.SetActiveRecursively(false);
            _buttonChangeCameraText.gameObject.SetActiveRecursively(false);  
        }
    }

    public void OnChangeCamara()
    {
        CombatController.Instance.ChangeCameraFollow();
    }

    /// <summary>
    /// Clears the flag first, and ShowGiveUpPopup sets it again while the confirm popup is open.
    /// Without a popup manager the give-up runs at once. The boss challenge timer is hidden in both
    /// cases.
    /// </summary>
    public void OnGiveUp()
    {
        _isShowingGiveup = false;
        TutorialManager.Instance.OnReviveButton(false);
		if (PopupManager.Instance != null)
		{
			ShowGiveUpPopup();
		}
		else
		{
			DoGiveUp();
		}
        BossRushTimerController.Instance.hide();
    }
	
	/// <summary>
	/// Yes path of the give-up popup: closes it, ends combat, and hands the time-up flag to
	/// IntentionManager before onExitCombat runs.
	/// </summary>
	void DoGiveUp()
	{
		if (PopupManager.Instance != null)
		{
			PopupManager.Instance.Close();
		}
		CombatController.Instance.GiveUp();
		IntentionManager.Instance.IsTimeUp = _isTimeUp;
		IntentionManager.Instance.onExitCombat();
	}

    /// <summary>
    /// Ignored while hidden. With no GameManager it revives at no cost. Otherwise the first revive
    /// only sets UseRreeHcToRevive, and later ones need GetReviveHc hard currency: with a cost of 3
    /// and 10 held, it debits 3 through the wallet, reports to CombatController and tracking, then
    /// revives. With 2 held it opens the buy prompt instead.
    /// </summary>
    void OnRevive()
    {
        if (_isOutOfScreen)
        {
            return;
        }
		
		if (GameManager.Instance != null)
        {
			if (GameManager.Instance.PlayerProfile.UseRreeHcToRevive == false)
			{
				GameManager.Instance.PlayerProfile.UseRreeHcToRevive = true;
				DoRevive();
			}
			else
			{
				int needHc = GameManager.Instance.PlayerProfile.GetReviveHc();
				
	            if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= needHc)
	            {
	            	GWalletHelper.SubtractCurrency(needHc, "DEBIT_IN_APP_PURCHASE", "Revive");
                	CombatController.Instance.UseHcInGame(needHc);

                	int curPlayerCount = GameManager.Instance.GetPlayerCount();
                	PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME,
                	                                     PluginManager.HcConsumeType2.revive,
                	                                     needHc, curPlayerCount);
                	PluginManager.Instance.trackInMissionAction("Revive_Used");
                
	                DoRevive();
	            }
	            else
	            {
	                ShowNeedHc();
	            }
			}
        }
        else
        {
            DoRevive();
        }
    }
	

    /// <summary>
    /// Only compares the balance with BossRushAddTimeCost before calling addBossRushTime; with too
    /// little it opens the buy prompt.
    /// </summary>
    void OnAddTime()
    {
        if (_isOutOfScreen)
        {
            return;
        }

        int addCost = GameManager.Instance._gameConst.BossRushAddTimeCost;
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= addCost)
        {
            CombatController.Instance.addBossRushTime();
        }
        else
        {
            ShowNeedHc();
        }
    }

    private void DoRevive()
    {
        CombatController.Instance.Revive();
    }

    /// <summary>
    /// Replaces any open popup with a yes/no prompt: yes goes to DoBuy and no to DoClosePopup, both
    /// found by name on this component.
    /// </summary>
    public void ShowNeedHc()
    {
        PopupManager.Instance.Close();

        ButtonConfig buy = new ButtonConfig();
        buy._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        buy.script = this;
        buy._method = "DoBuy";

        ButtonConfig close = new ButtonConfig();
        close._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        close.script = this;
        close._method = "DoClosePopup";

        PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_POPUP_BU_HC_ANDROID"), string.Empty, string.Empty, null, buy, null, close);
    }

    void DoBuy()
    {
        PopupManager.Instance.Close();
        IAPManager.Instance.ShowIapPurchaseConfirmHc();
    }

    /// <summary>
    /// Sets both give-up flags and moves the window out so the popup stands alone; DoGiveUp and
    /// DoClosePopup are its yes and no paths.
    /// </summary>
    public void ShowGiveUpPopup()
    {
        CombatController.Instance.isShowingGiveUpPopUp = true;
        _isShowingGiveup = true;
		MoveOut();
        PopupManager.Instance.Close();

        ButtonConfig giveup = new ButtonConfig();
        giveup._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        giveup.script = this;
        giveup._method = "DoGiveUp";

        ButtonConfig close = new ButtonConfig();
        close._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        close.script = this;
        close._method = "DoClosePopup";

        PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_POPUP_EXIT"), string.Empty, string.Empty, null, 
            giveup, null, close);
    }

    /// <summary>
    /// Shared no path for both popups: brings the window back and clears both give-up flags.
    /// </summary>
    void DoClosePopup()
    {
        _isShowingGiveup = false;
        MoveIn();
        PopupManager.Instance.Close();
        CombatController.Instance.isShowingGiveUpPopUp = false;
    }

	/// <summary>
	/// Rebuilds mode, labels and the whole list on every call, so it can be called again after a
	/// later defeat.
	/// </summary>
	public void Show(bool isTimeUp = false)
	{
		if(isTimeUp)
		{
			setTimeUp();
			_hcValue.Text = "# x5";
			_hcFree.Hide(true);
            _hcValue.Hide(false);
		}
		else
		{
        	setRevive();
	        if (GameManager.Instance != null)
	        {
	            _hcValue.Text = "# x" + GameManager.Instance.PlayerProfile.GetReviveHc().ToString();
	        }
			// The cost label shows only once the free revive is used; before that, the free label
			// shows instead.
			if (GameManager.Instance != null && GameManager.Instance.PlayerProfile.UseRreeHcToRevive == true)
			{
				_hcFree.Hide(true);
				_hcValue.Hide(false);
			}
			else
			{
				_hcFree.Hide(false);
				_hcValue.Hide(true);
			}
		}

        MoveIn();

        // Empties the list before rebuilding so repeated calls do not stack entries.
        _scollList.ClearList(true);

        float totalWidth = 0f;

		// This first panel instance also supplies _panelW, then becomes the box entry or is
		// destroyed.
		GameObject panel = Instantiate(_resurgePanel) as GameObject;
        _panelW = panel.GetComponent<UIListItem>().width;

        float itemWidth = 0f, itemHeight = 0f;

		// The box sprite's width and height become the icon size for every loot item below, so
		// they are read before the box may be destroyed.
		GameObject box = Instantiate(_box) as GameObject;
        PackedSprite boxPack = box.GetComponent<PackedSprite>();
        itemWidth = boxPack.width;
        itemHeight = boxPack.height;

		// An unopened box is listed first; once it is opened, neither instance is kept.
		if (CombatController.Instance.BoxIsOpen == false)
		{
			box.transform.parent = panel.transform.FindChild("Icon");
			box.transform.localPosition = Vector3.zero;
			box.transform.localRotation = Quaternion.identity;
			
			totalWidth += _panelW;
	        _scollList.AddItem(panel);
		}
		else
		{
			Destroy(box);
			Destroy(panel);
		}

        if (GameManager.Instance != null)
        {
            GameManager.Instance.PlayerProfile.TempInventory.SortByScore();
            foreach (ItemInventory inv in GameManager.Instance.PlayerProfile.TempInventory.Inventory)
            {
                GameObject prefab = inv.ItemData.PicPrefab;
                if (prefab != null)
                {
					// Each loot entry stacks layers under the panel's Icon child by z: background
					// 0, item picture -1, weapon mask -2, count text -3.
					GameObject panelTemp = Instantiate(_resurgePanel) as GameObject;
                    totalWidth += _panelW;

                    Transform itemTransform = panelTemp.transform.FindChild("Icon");

                    GameObject itemObject = Instantiate(prefab) as GameObject;
                    itemObject.transform.parent = itemTransform;
                    itemObject.transform.localPosition = new Vector3(0f, 0f, -1f);
                    itemObject.transform.localRotation = Quaternion.identity;
                    PackedSprite pack = itemObject.GetComponent<PackedSprite>();
                    pack.SetSize(itemWidth, itemHeight);

                    // Armor and weapons take their background from _rareColor, other items use the
                    // background for value 1, and only weapons get the tinted mask.
                    ItemData.ItemType type = ItemData.GetItemType(inv.ItemData);
                    if (type == ItemData.ItemType.Armor)
                    {
                        ArmorData armor = (ArmorData)inv.ItemData;
                        GameObject bgColor = Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(armor._rareColor)) as GameObject;
                        bgColor.transform.parent = itemTransform;
                        bgColor.transform.localPosition = new Vector3(0f, 0f, 0f);
                        bgColor.transform.localRotation = Quaternion.identity;
                    }
                    else if (type == ItemData.ItemType.Weapon)
                    {
                        WeaponData weapon = (WeaponData)inv.ItemData;
                        GameObject bgColor = Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(weapon._rareColor)) as GameObject;
                        bgColor.transform.parent = itemTransform;
                        bgColor.transform.localPosition = new Vector3(0f, 0f, 0f);
                        bgColor.transform.localRotation = Quaternion.identity;

                        GameObject mask = Instantiate(inv.ItemData.MaskPrefab) as GameObject;
                        mask.transform.parent = itemTransform;
                        mask.transform.localPosition = new Vector3(0f, 0f, -2f);
                        mask.GetComponent<PackedSprite>().Color = inv.ItemData._maskColor;
                        mask.GetComponent<PackedSprite>().SetSize(itemWidth, itemHeight);
                    }
                    else
                    {
                        GameObject bgColor = Instantiate(CombatController.Instance._combatBag.GetBgColorPrefab(1)) as GameObject;
                        bgColor.transform.parent = itemTransform;
                        bgColor.transform.localPosition = new Vector3(0f, 0f, 0f);
                        bgColor.transform.localRotation = Quaternion.identity;
                    }

                    // Equipment shows no count; other items show their stack amount, such as x12,
                    // at offset (35, -35).
                    if (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
                    {
                        // nothing
                    }
                    else
                    {
                        GameObject number = Instantiate(CombatController.Instance._combatBag._textNumber) as GameObject;
                        number.transform.parent = itemTransform;
                        number.transform.localPosition = new Vector3(35f, -35f, -3f);
                        number.transform.localRotation = Quaternion.identity;
                        SpriteText spriteText = number.GetComponent<SpriteText>();
                        spriteText.Text = "x" + inv.Amount.ToString();
                    }

                    _scollList.AddItem(panelTemp);
                }
                else
                {
                    // Items without a picture are logged and left out, and their width is not
                    // counted.
                    Debug.LogError("PicPrefab is null");
                }
            }
        }

        // Screen width in list units when the height counts as 640: 1136x640 gives 1136 and
        // 960x640 gives 960. Narrower content is shifted right by half the gap, so three 200-wide
        // panels on 960 give x = 180; wider content sits at x = 0 and scrolls.
        float current = Screen.width * 1.0f / Screen.height * 640.0f;
        if (totalWidth < current)
        {
            Vector3 newPos = _scollList.transform.localPosition;
            newPos.x = (current - totalWidth) / 2;
            _scollList.transform.localPosition = newPos;
        }
        else
        {
            Vector3 newPos = _scollList.transform.localPosition;
            newPos.x = 0;
            _scollList.transform.localPosition = newPos;
        }
    }

    /// <summary>
    /// True when the window's z is positive. MoveOut negates the starting z, so this separates the
    /// two positions only when that starting z is positive; isShow reads the flag instead.
    /// </summary>
    public bool IsShowing()
    {
        if (transform.position.z > 0.0f)
        {
            return true;
        }

        return false;
    }

    public void MoveOut()
    {
        _isOutOfScreen = true;
        // Also resets x and y to 0, not only z.
        transform.position = new Vector3(0, 0, -_oldPos.z);
    }

    public bool isShow()
    {
        return !_isOutOfScreen;
    }

    public void MoveIn()
    {
        _isOutOfScreen = false;
        transform.position = _oldPos;
    }
}
