/*
 * Runs the post-battle victory screen as one timed sequence. ShowVictory first calls SetupVictory,
 * which dismisses the sub-panels, scores the run, stores the rank and wires the three buttons
 * while keeping them hidden. It also registers AfterBringIn, so StartSummaryAni begins once the
 * main panel's transition ends. That coroutine brings in the title, rank, bonus and loot stages in
 * order and awards currency or dragon points by rank and tower type. It then re-enables the
 * buttons, applies tutorial restrictions and may open a one-time rate prompt or a new-title popup
 * before reporting the combat exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class SummaryUIController : MonoBehaviour
{
	/// <summary>
	/// Read only by updateInput, where Escape closes the dragon popup while this flag is true.
	/// </summary>
	public bool isShowingNewTitleUnlocked = false;
	
	public UIPanel _panel = null;
	public UIPanel _titlePanel = null;
	public UIPanel _rankPanel = null;
	public UIPanel _bonusPanel = null;
	public UIPanel _rankTextPanel = null;

	/// <summary>
	/// Pause lengths, in seconds, after each stage of StartSummaryAni; each stage coroutine waits
	/// its own value before the next stage starts.
	/// </summary>
	public float _titleSetpTime = 0.0f;
	public float _rankStepTime = 0.0f;
	public float _rankTextAniTime = 0.0f;
	public float _bonusAppearTime = 0.0f;
	public float _bonusOpenAniTime = 0.0f;
	public float _moneyAniTime = 0.0f;
	public float _lootTitleAniTime = 0.0f;		
	public float _lootAppearAniTime = 0.0f;
	
	public SpriteText _rankText = null;
	
	public PackedSprite _boxAni = null;
	public PackedSprite _dragonPointAni = null;
	public PackedSprite _bonusHcIcon = null;
	public PackedSprite _bonusScIcon = null;
	public PackedSprite _arenaBonus = null;
	
	public UIButton _leftButton = null;
	public UIButton _middleButton = null;
	public UIButton _rightButton = null;
	
	public float _rankAniTime = 0.0f;
	
	public SpriteText _moneyCount = null;
	
	public SpriteText _titleText;
	public SpriteText _rankTitle;
	
	public PackedSprite _newItemAlertIcon;
	public PackedSprite _skillAlertIcon;
	
	public ParticleSystem _boxFlash = null;
	
	/// <summary>
	/// Amount credited by the bonus stage; it holds soft or hard currency depending on the tower
	/// type.
	/// </summary>
	private int _bonusMoneyCount = 0;
	/// <summary>
	/// Filled by CountFinalScore in SetupVictory; later shown as the rank text and used to pick the
	/// award amount.
	/// </summary>
	private string _rank = null;
	private int _totalScore = 0;
	
	private bool _hasNewItem = false;
	
	/// <summary>
	/// Decides whether the new-title popup opens at the end of the sequence; StartBonusOpenAni
	/// resets it, so only the dragon-point check can leave it true.
	/// </summary>
	private bool _newTitle = false;
	
	/// <summary>
	/// Single live instance: set in Awake and cleared in OnDestroy, so Instance is null before
	/// Awake and after destruction.
	/// </summary>
	private static SummaryUIController _instance = null;

	/// <summary>
	/// Tutorial pointer spawned by ShowArrow; DestroyArrow removes it and also runs on OnDestroy,
	/// so it does not outlive the screen.
	/// </summary>
	private GameObject _arrowObj;
	
	/// <summary>
	/// Write-only; any value set before the bonus stage runs is overwritten when StartBonusOpenAni
	/// resets _newTitle.
	/// </summary>
	public bool NewTitle
	{
		set
		{
			_newTitle = value;
		}
	}
	
	public static SummaryUIController Instance
	{
		get
		{
			return _instance;
		}
	}
	
	void OnDestroy()
	{
        DestroyArrow();
        _instance = null;
    }
	
    void Awake()
    {
        _instance = this;
    }
	
	// Use this for initialization
	void Start()
	{
		_rankTitle.Text = LanguageTextManager.GetString("IDS_RANK");
		_titleText.Text = LanguageTextManager.GetString("IDS_SUMMARY_TITLE");
	}

	/// <summary>
	/// Lets Escape close the new-title popup; Update calls this only after the UI tutorial is
	/// finished.
	/// </summary>
	private void updateInput()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (this.isShowingNewTitleUnlocked) 
			{
				DragonPopupController.Instance.Close();
			} 
		}
	}

    /// <summary>
    /// Clones the combat block-arrow prefab and places it 100 units above the target on y and
    /// shifted by -20 on z, so it sits over the button it points at.
    /// </summary>
    public void ShowArrow(Vector3 pos)
    {
        _arrowObj = Instantiate(CombatController.Instance._buttonInput._blockArrow) as GameObject;
        _arrowObj.transform.position = pos + new Vector3(0.0f, 100.0f, -20.0f);
    }

    public void DestroyArrow()
    {
        if (_arrowObj != null)
        {
            Destroy(_arrowObj);
        }
        _arrowObj = null;
    }
	
	void Update()
	{
		if(TutorialManager.Instance.IsTutorialUIFInish)
			updateInput();	
	}
	
	/// <summary>
	/// Order matters: the transition delegate is added before BringIn so the animation sequence
	/// starts only after the panel has arrived, and SetupVictory resets the sub-panels before the
	/// panel shows.
	/// </summary>
	public void ShowVictory(ButtonConfig leftButton, ButtonConfig middleButton, ButtonConfig rightButton, bool hasNewItem)
	{
		_hasNewItem = hasNewItem;

		_panel.AddTempTransitionDelegate(AfterBringIn);

		SetupVictory(leftButton, middleButton, rightButton);

		_panel.BringIn();
	}

    /// <summary>
    /// Runs after the buttons are re-enabled. If the UI tutorial is unfinished, only the left
    /// button stays usable and an arrow points at it. Otherwise, on the first tower stage with no
    /// skill upgrade done yet, only the middle button stays usable, the skill alert shows, 150 soft
    /// currency is granted and an arrow points at the middle button.
    /// </summary>
    void TurorialUICheckBegin()
    {
        if(TutorialManager.Instance.IsTutorialUIFInish)
        {
            TutorialManager.Instance.IsTutorialUI = false;
            
			// Any past skill upgrade counts as finishing the skill tutorial, so that prompt is
			// skipped.
			if(GameManager.Instance.PlayerProfile.UpgradeSkillTimes>0) {
				TutorialManager.Instance.IsTutorialSkillFinish = true;
			}
            
            if(TutorialManager.Instance.IsTutorialSkillFinish) {
				TutorialManager.Instance.IsTutorialSkill = false;
			}else if( GameManager.Instance.SelectedStageId == "tower_01_level_01_normal") {
				//prompt user to upgrade first skill
				TutorialManager.Instance.IsTutorialSkill = true;
				_leftButton.controlIsEnabled = false;
				_rightButton.controlIsEnabled = false;
				this._newItemAlertIcon.Hide(true);
				this._skillAlertIcon.Hide(false);
				GWalletHelper.AddSoftCurrency(150, "CREDIT_SC", "Completed Eternity Warriors 2 Tutorial");
				GameManager.Instance.PlayerProfile.AddSoftCurrency(150);
				ShowArrow(_middleButton.transform.position);
			}
        }
        else
        {
            TutorialManager.Instance.IsTutorialUI = true;
            _rightButton.controlIsEnabled = false;
            _middleButton.controlIsEnabled = false;
            TutorialManager.Instance.EnterTutorialUI("show_summary_10");
            ShowArrow(_leftButton.transform.position);
        }
    }

	/// <summary>
	/// Stops the sequence first so no later stage can bring panels in or grant rewards after the
	/// panel is dismissed.
	/// </summary>
	public void Hide()
	{
		StopAllCoroutines();
		
		_panel.Dismiss();
	}
	
	public void SetupVictory(ButtonConfig leftButton, ButtonConfig middleButton, ButtonConfig rightButton)
	{
		// Dismissing every stage panel here lets each BringIn in the sequence replay its
		// transition from the start.
		_titlePanel.Dismiss();
		_rankPanel.Dismiss();
		_bonusPanel.Dismiss();
		_rankTextPanel.Dismiss();

		_moneyCount.Text = string.Empty;
		
		string towerId = GameManager.Instance.SelectedTowerId;
		
		bool isDragon = false;
		bool isArena = false;
		
		// The tower id picks the bonus kind: "dungeon_04" gives dragon points, "dungeon_05" gives
		// the arena reward, and any other tower gives the rank-based box reward.
		if ("dungeon_04" == towerId)
		{
			isDragon = true;
		}
		else if ("dungeon_05" == towerId)
		{
			isArena = true;
		}

		_arenaBonus.Hide(true);

		if (!isDragon)
		{
			_dragonPointAni.Hide(true);
			
			if (isArena)
			{
				_boxAni.Hide(true);	
				_arenaBonus.Hide(false);
			}
			else
			{
				_boxAni.Hide(false);
			}
		}
		else
		{
			_dragonPointAni.Hide(false);
			_boxAni.Hide(true);
		}
		
		_bonusScIcon.Hide(true);
		_bonusHcIcon.Hide(true);
		
		_rankText.Text = string.Empty;
		
		_boxAni.StopAnim();
		_dragonPointAni.StopAnim();

		int kills = 0;
		int bonusScore = 0;
		int damageTaken = 0;
		int decimateBonusTaken = 0;
		int underLeveled = 0;
		
		// Only _totalScore and _rank are kept; the other score parts go to locals that this method
		// does not use.
		GameManager.Instance.CountFinalScore(out kills,
			out bonusScore,
			out damageTaken,
			out decimateBonusTaken,
			out _totalScore,
			out _rank,
			out underLeveled);
		
		GameManager.Instance.PlayerProfile.ChangeLevelRank(GameManager.Instance.SelectedStageId, _rank);
		
		// A null config hides and disables the left or right button, while a null middle config
		// leaves the middle button in its previous state.
		if (null != _leftButton)
		{
			if(leftButton != null) {
				_leftButton.controlIsEnabled = true;
				_leftButton.scriptWithMethodToInvoke = leftButton.script;
				_leftButton.methodToInvoke = leftButton._method;
				_leftButton.Text = leftButton._text;
				_leftButton.Hide(false);
			}
			else {
				_leftButton.controlIsEnabled = false;
				_leftButton.Hide(true);
			}
		}
		
		if (null != _middleButton && middleButton != null)
		{
			_middleButton.controlIsEnabled = true;
			_middleButton.scriptWithMethodToInvoke = middleButton.script;
			_middleButton.methodToInvoke = middleButton._method;
			_middleButton.Text = middleButton._text;
			_middleButton.Hide(false);
		}
		
		if (null != _rightButton)
		{
			if(rightButton != null) {
				_rightButton.controlIsEnabled = true;
				_rightButton.scriptWithMethodToInvoke = rightButton.script;
				_rightButton.methodToInvoke = rightButton._method;
				_rightButton.Text = rightButton._text;
				_rightButton.Hide(false);
			}
			else {
				_rightButton.controlIsEnabled = false;
				_rightButton.Hide(true);
			}
		}

		// Keeps every button hidden and inert during the animation; StartSummaryAni turns them
		// back on after the loot stage.
		EnableButtons(false);
	}
	
	public void AfterBringIn(UIPanelBase panel, EZTransition transition)
	{
		StartCoroutine(StartSummaryAni());
	}
	
	/// <summary>
	/// Each yield on a nested StartCoroutine waits for that stage to finish, so stages run strictly
	/// one after another. A Hide call stops the whole chain.
	/// </summary>
	IEnumerator StartSummaryAni()
	{
		SoundManager.Instance.PlaySoundEffect("ui_summary_victory");

		yield return StartCoroutine(StartTitleAni());
		yield return StartCoroutine(StartRankAni());

		SoundManager.Instance.PlaySoundEffect("ui_summary_rank");

		yield return StartCoroutine(StartRankTextAni());
		yield return StartCoroutine(StartBonusAppearAni());

		SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");

		yield return StartCoroutine(StartBonusOpenAni());
		yield return StartCoroutine(StartLootTitleAni());
		yield return StartCoroutine(StartLootAppearAni());

		// The tutorial check runs after the buttons are enabled because it disables some of them
		// again. The skill alert then tests the middle button's state that results.
		EnableButtons(true);
        TurorialUICheckBegin();
        
		if (this._middleButton.controlIsEnabled == true && GameManager.Instance.IsShowNewSkillUpgradeTip())
		{
			this._skillAlertIcon.Hide(false);
		}
		
		// The rate prompt appears at most once: the flag is saved before the popup opens. On that
		// path yield break skips both the new-title popup and the combat-exit notification.
		if(!GameManager.Instance.PlayerProfile.Rate && GameManager.Instance.SelectedStageId == "tower_01_level_02_normal")
		{
			GameManager.Instance.PlayerProfile.Rate = true;
			GameManager.Instance.Save();
			ShowRateConfirm();
			yield break;
		}
		else if (_newTitle) 
		{
			ShowNewTitleUnlocked();
		}

		IntentionManager.Instance.isCombatFinish = true;
		IntentionManager.Instance.onExitCombat();

	}
	
	/// <summary>
	/// Popup buttons call methods by name on this component, so GoToTitle and TitleCancel must keep
	/// these names.
	/// </summary>
	public void ShowNewTitleUnlocked()
	{
		ButtonConfig g_button = new ButtonConfig();
		g_button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		g_button.script = this;
		g_button._method = "GoToTitle";
		
		ButtonConfig j_button = new ButtonConfig();
		j_button._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
		j_button.script = this;
		j_button._method = "TitleCancel";
		
		DragonPopupController.Instance.Show(g_button, j_button);
	}
	
	/// <summary>
	/// Saves before switching state, with GoToDratonTitle set so the home state can act on it.
	/// </summary>
	public void GoToTitle()
	{
		CombatController.Instance.ClearCrashHc();
		
		GameManager.Instance.Save();
		
		GameManager.Instance.GoToDratonTitle	= true;
		
		GameManager.Instance.GotoState(GameManager.State.HOME);
	}
	
	public void TitleCancel()
	{
		DragonPopupController.Instance.Close();	
	}

	/// <summary>
	/// Closes any open popup first. The build type string chooses between two message ids, and both
	/// popups use the same OK and Later handlers.
	/// </summary>
	public void ShowRateConfirm() 
	{
		PopupManager.Instance.Close();
		
		ButtonConfig g_button = new ButtonConfig();
		g_button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		g_button.script = this;
		g_button._method = "DoRate";
			
		ButtonConfig j_button = new ButtonConfig();
		j_button._text = LanguageTextManager.GetString("IDS_BUTTON_LATER");
		j_button.script = this;
		j_button._method = "OnSelectNo";
		
		if("google" == AJavaTools.Properties.GetBuildType()) {
			PopupManager.Instance.ShowPopup(string.Empty, 
			                            LanguageTextManager.GetString("IDS_RATE_ETERNITY_WARRIOR_2_ANDROID"),
			                            string.Empty,
			                            string.Empty,
			                            null,
			                            g_button,
			                            null,
			                            j_button,
			                            null);	
		}
		else {
		PopupManager.Instance.ShowPopup(string.Empty, 
			                            LanguageTextManager.GetString("IDS_RATE_ETERNITY_WARRIOR_2"),
			                            string.Empty,
			                            string.Empty,
			                            null,
			                            g_button,
			                            null,
			                            j_button,
			                            null);
		}
	}
	
	/// <summary>
	/// Grants 5 hard currency only when the build type is "google", then opens the localized rating
	/// URL.
	/// </summary>
	public void DoRate() 
	{
		PopupManager.Instance.Close();

		if(AJavaTools.Properties.GetBuildType() == "google") {
			GWalletHelper.AddCurrency(5, "CREDIT_IN_GAME_AWARD", " Incentivized Rate Me");
		}
		Application.OpenURL(LocalizationHelper.getRateGameURL);
	}
	
	public void OnSelectNo() 
	{
		PopupManager.Instance.Close();
	}
	
	IEnumerator StartTitleAni()
	{
		_titlePanel.BringIn ();
		
		yield return new WaitForSeconds(_titleSetpTime);
	}
	
	IEnumerator StartRankAni()
	{
		_rankPanel.BringIn ();
		
		yield return new WaitForSeconds(_rankStepTime);
	}
	
	/// <summary>
	/// The rank string is assigned just before its panel comes in, so the text animates in already
	/// filled.
	/// </summary>
	IEnumerator StartRankTextAni()
	{
		_rankText.Text = _rank;
		_rankTextPanel.BringIn ();

		yield return new WaitForSeconds(_rankTextAniTime);
	}
	
	IEnumerator StartBonusAppearAni()
	{
		_bonusPanel.BringIn ();
		
		yield return new WaitForSeconds(_bonusAppearTime);
	}
	
	/// <summary>
	/// Sets the bonus visuals again from the tower id, this time playing the matching animation,
	/// then flashes and waits before crediting the reward.
	/// </summary>
	IEnumerator StartBonusOpenAni()
	{
		string towerId = GameManager.Instance.SelectedTowerId;
		
		bool isDragon = false;
		bool isArena = false;
		
		if ("dungeon_04" == towerId)
		{
			isDragon = true;
		}
		else if ("dungeon_05" == towerId)
		{
			isArena = true;
		}
		
		if (!isDragon)
		{
			this._dragonPointAni.Hide(true);
			
			if (isArena)
			{
				this._boxAni.Hide(true);
				this._arenaBonus.Hide(false);
			}
			else
			{
				this._boxAni.Hide(false);
				_boxAni.PlayAnim(0);	
			}
		}
		else
		{
			this._boxAni.Hide(true);
			this._dragonPointAni.Hide(false);
			_dragonPointAni.PlayAnim(0);
		}
		
		_boxFlash.Play();
		
		yield return new WaitForSeconds(_bonusOpenAniTime);
		
		// The rank maps to a configured amount; for example, rank "B" uses
		// SUMMARY_AWARD_MONEY_RANK_B, and a null or unknown rank gives 0.
		switch (_rank)
		{
		case "D":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_D;
			break;
		case "C":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_C;
			break;
		case "B":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_B;
			break;
		case "A":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_A;
			break;
		case "S":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_S;
			break;
		default:
			_bonusMoneyCount = 0;
			break;
		}
		
		_newTitle = false;
		
		// For the arena, the boss-rush reward for the stage index replaces the rank amount; isHc
		// decides which icon is shown and whether it is credited as hard currency through the
		// wallet helper or as soft currency on the profile.
		if (!isDragon)
		{
			if (isArena)
			{
				bool isHc = false;
				
				int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
				
				_bonusMoneyCount = BossRushManager.Instance.getReward(out isHc, index);
				
				if (isHc)
				{
					_bonusHcIcon.Hide(false);
					_moneyCount.Text = _bonusMoneyCount.ToString();
					
					PopupManager.Instance.ShowHcScPopup(_bonusMoneyCount, 0, _boxAni.transform.position);
					
					GWalletHelper.AddCurrency(_bonusMoneyCount, "CREDIT_IN_GAME_AWARD", "Boss Rush Bonus");
				}
				else
				{
					_bonusScIcon.Hide(false);
					_moneyCount.Text = _bonusMoneyCount.ToString();
					
					PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
					
					GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount);					
				}
			}
			else
			{
				// The normal box reward shows the bonus label plus the amount and credits the rank
				// amount as soft currency.
				_moneyCount.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount.ToString();
				
				PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
				
				GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount);	
			}
		}
		else
		{
			string levelId = GameManager.Instance.SelectedStageId;
			
			int dragonPointAwarded = GameManager.Instance.GetDragonPointAward(levelId, _rank, false);

			_moneyCount.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwarded.ToString();
			
			// The unlock check runs before the new points are added to the profile, so it sees the
			// balance as it was before this award.
			if (GameManager.Instance.IsNewTitleUnlocked(dragonPointAwarded))
			{
				_newTitle = true;
			}
			
			GameManager.Instance.PlayerProfile.DragonPoint += dragonPointAwarded;
			
			CombatController.Instance.ReportDragonPointLeaderboard();
		}
	}
	
	/// <summary>
	/// In multiplayer both loot stages end at once with no wait and no bag display.
	/// </summary>
	IEnumerator StartLootTitleAni()
	{
		if (NetworkManager.Instance.IsMultiplayerEnabled)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(_lootTitleAniTime);	
	}
	
	IEnumerator StartLootAppearAni()
	{
		if (NetworkManager.Instance.IsMultiplayerEnabled)
		{
			yield break;
		}
		
		// The bag shows first, and the inventory alert fires only after the appear delay.
		CombatController.Instance.ShowCombatBag();

		yield return new WaitForSeconds(_lootAppearAniTime);
		
		CombatController.Instance.AlertAddItemToInventory();
	}
	
	/// <summary>
	/// Waits until the box animation stops, then uses fixed amounts per rank; a rank outside D to S
	/// leaves _bonusMoneyCount at its earlier value.
	/// </summary>
	IEnumerator StartBoxAni()
	{
		_boxAni.PlayAnim(0);
		
		while (_boxAni.IsAnimating())
		{
			yield return null;
		}
		
		switch (_rank)
		{
		case "D":
			_bonusMoneyCount = 15;
			break;
		case "C":
			_bonusMoneyCount = 25;
			break;
		case "B":
			_bonusMoneyCount = 50;
			break;
		case "A":
			_bonusMoneyCount = 70;
			break;
		case "S":
			_bonusMoneyCount = 100;
			break;
		}
		
		_boxAni.Hide(true);
		_moneyCount.Text = _bonusMoneyCount.ToString();
		
		PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
		
		GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount);
		
		CombatController.Instance.AlertAddItemToInventory();
	}
	
	/// <summary>
	/// Shows or hides and enables or disables all three buttons together. The new-item alert
	/// appears only when enabling and a new item exists. The skill alert is always hidden here and
	/// is shown again only by the later checks in the sequence.
	/// </summary>
	private void EnableButtons(bool enable)
	{
		_leftButton.Hide(!enable);
		_middleButton.Hide(!enable);
		_rightButton.Hide(!enable);
		
		_leftButton.controlIsEnabled = enable;
		_middleButton.controlIsEnabled = enable;
		_rightButton.controlIsEnabled = enable;
		
		if (null != _newItemAlertIcon)
		{
			if (enable)
			{
				_newItemAlertIcon.Hide(!_hasNewItem);
			}
			else
			{
				_newItemAlertIcon.Hide(true);
			}
		}
		
		this._skillAlertIcon.Hide(true);
	}
}
