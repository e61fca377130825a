/*
 * Drives the in-combat pause panel. Start localizes every label and wires the EZ GUI buttons, by
 * method-name strings, to this script's handlers. It then caches the panel's position and parks it
 * off screen; Show and MoveIn restore that position. The buff handlers check premium currency,
 * debit it, apply a one-time boost to the player and record the spend, or open the purchase popup
 * when funds are short. The main-menu button opens a yes/no confirmation, and isShowingAnyPopUp
 * lets Escape dismiss it.
 */
using UnityEngine;

public class PauseWindow : MonoBehaviour 
{
    public SpriteText _title;

    public UIButton _button1;
    public SpriteText _button1Text;
    public UIButton _button2;
    public SpriteText _button2Text;
    public UIButton _button3;
    public SpriteText _button3Text;
    public UIButton _button4;
    public SpriteText _button4Text;

    Vector3 _oldPos;
	
    /// <summary>
    /// Set true when the exit confirmation opens, and cleared by "No" or by Escape.
    /// </summary>
    public bool isShowingAnyPopUp = false;
	
	/// <summary>
	/// These four labels are built once in Start from localized text and reused each time the
	/// toggles refresh.
	/// </summary>
	string soundOn = string.Empty; 
	string soundOff = string.Empty;
	string musicOn = string.Empty;
	string musicOff = string.Empty;
	
	//buff in the game
    public SpriteText _buffTitle;
    public SpriteText _buffTip;
	
	public SpriteText _buffAttackTip;
	public SpriteText _buffAttackNumber;
	public SpriteText _buffAttackBuy;
	public SpriteText _buffAttackUsed;
	public UIButton   _buffAttackButton;
	
	public SpriteText _buffDefendTip;
	public SpriteText _buffDefendNumber;
	public SpriteText _buffDefendBuy;
	public SpriteText _buffDefendUsed;
	public UIButton   _buffDefendButton;
	
	void Start()
	{	
		_buffTitle.Text = LanguageTextManager.GetString("IDS_BUFF_TITLE");
		_buffTip.Text = LanguageTextManager.GetString("IDS_BUFF_TIP");
		
		_buffAttackTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_ATTACK_TIP"), GameManager.Instance._gameConst.AttackBuffEffect.ToString());
		_buffAttackNumber.Text = "# " + GameManager.Instance._gameConst.AttackBuffPrice.ToString();
		_buffAttackBuy.Text    = LanguageTextManager.GetString("IDS_BUFF_BUY");
		_buffAttackUsed.Text   = LanguageTextManager.GetString("IDS_BUFF_USED");
		
		_buffDefendTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_DEFEND_TIP"), GameManager.Instance._gameConst.DefendBuffEffect.ToString());
		_buffDefendNumber.Text = "# " + GameManager.Instance._gameConst.DefendBuffPrice.ToString();
		_buffDefendBuy.Text    = LanguageTextManager.GetString("IDS_BUFF_BUY");
		_buffDefendUsed.Text   = LanguageTextManager.GetString("IDS_BUFF_USED");
		
		_buffAttackUsed.Hide(true);
		_buffDefendUsed.Hide(true);
		
		// Each methodToInvoke string must match a method name on this script, so renaming a
		// handler means updating these strings too.
		_buffAttackButton.scriptWithMethodToInvoke = this;
		_buffAttackButton.methodToInvoke = "OnBuyAttackBuff";
		_buffDefendButton.scriptWithMethodToInvoke = this;
		_buffDefendButton.methodToInvoke = "OnBuyDefendBuff";
		
		// The visible position must be cached before MoveOut runs, because MoveIn and MoveOut both
		// derive from it.
		_oldPos = transform.position;
		
		_button1.scriptWithMethodToInvoke = this;
		_button1.methodToInvoke = "OnResume";
		
		_button2.scriptWithMethodToInvoke = this;
		_button2.methodToInvoke = "ShowExitConfirm";
		
		_button3.scriptWithMethodToInvoke = this;
		_button3.methodToInvoke = "ChangeMusic";
		
		_button4.scriptWithMethodToInvoke = this;
		_button4.methodToInvoke = "ChangeSound";
		
		_title.Text = LanguageTextManager.GetString("IDS_PAUSE_TITLE");
		
		_button1Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_RESUME");
		_button2Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_MAIN_MENU");
		
		soundOn  = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_ON");
		soundOff = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_OFF");
		musicOn  = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_ON");
		musicOff = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_OFF");
		
		// This has to follow the four label assignments above, or the buttons would show empty
		// text.
		UpdateMusicAndSoundText();
		
		MoveOut();
	}
	
	void updateInput()
	{
		// Escape does nothing while the resurge window is open. Otherwise it only acts when a
		// confirmation popup is open: it calls Pause and then closes the popup.
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(CombatController.Instance.isShowingResurgeWindow)
			{
				return;
			}else
			{
				if(isShowingAnyPopUp){
					isShowingAnyPopUp = false;
					CombatController.Instance.Pause();
					PopupManager.Instance.Close();
				}
			
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Keyboard input is ignored until the tutorial UI reports it has finished.
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			updateInput();
		}
	}
	
	public void OnBuyAttackBuff(){
		// The balance must be at least the price. With a price of 10, a balance of 10 buys the
		// buff, while 9 opens the purchase popup.
		if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= GameManager.Instance._gameConst.AttackBuffPrice){
			
			GWalletHelper.SubtractCurrency(GameManager.Instance._gameConst.AttackBuffPrice, "DEBIT_IN_APP_PURCHASE", 
						"Buy Attack Buff");
			
			CombatController.Instance.UseHcInGame(GameManager.Instance._gameConst.AttackBuffPrice);
			// The buy button is deactivated and the "used" label shown. Nothing here re-enables
			// the button, so the buff can be bought once per panel lifetime.
			_buffAttackButton.gameObject.SetActiveRecursively(false);
			_buffAttackUsed.Hide(false);
			
			// The effect is configured as a percentage and passed as a fraction, so 20 becomes
			// 0.2.
			BufferEffect.AddBufferTo(CombatController.Instance.PlayerController, 
				GameManager.Instance._gameConst.AttackBuffEffect/100f, EW_BUFFER_TYPE.ATTACK);
			
			CombatController.Instance.PlayerController.AddAttBuff();
			
			// Tracking runs only after the purchase has succeeded.
			PluginManager.Instance.trackHcConsume(
				PluginManager.HcSource.E_HCS_IN_GAME, 
				PluginManager.HcConsumeType2.damageBuff, 
				GameManager.Instance._gameConst.AttackBuffPrice, 
				GameManager.Instance.GetPlayerCount()
			);
			PluginManager.Instance.trackInMissionAction("Damage_Used");

		}else{
			CombatController.Instance.GoIAPPopup();
		}
	}
	
	/// <summary>
	/// Same flow as the attack purchase, using the defend price, effect, buffer type and tracking
	/// label.
	/// </summary>
	public void OnBuyDefendBuff(){
		if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >= GameManager.Instance._gameConst.DefendBuffPrice){
			
			GWalletHelper.SubtractCurrency(GameManager.Instance._gameConst.DefendBuffPrice, "DEBIT_IN_APP_PURCHASE", 
						"Buy Defend Buff");
			
			CombatController.Instance.UseHcInGame(GameManager.Instance._gameConst.DefendBuffPrice);
			_buffDefendButton.gameObject.SetActiveRecursively(false);
			_buffDefendUsed.Hide(false);
			
			BufferEffect.AddBufferTo(CombatController.Instance.PlayerController, 
				GameManager.Instance._gameConst.DefendBuffEffect/100f, EW_BUFFER_TYPE.DEFENSE);
			
			CombatController.Instance.PlayerController.AddDefBuff();
			
			PluginManager.Instance.trackHcConsume(
				PluginManager.HcSource.E_HCS_IN_GAME, 
				PluginManager.HcConsumeType2.defenceBuff, 
				GameManager.Instance._gameConst.DefendBuffPrice, 
				GameManager.Instance.GetPlayerCount()
			);
			PluginManager.Instance.trackInMissionAction("Defense_Used");

		}else{
			CombatController.Instance.GoIAPPopup();
		}
	}

	
    /// <summary>
    /// The labels always read the current SoundManager flags, so they stay correct after any
    /// toggle.
    /// </summary>
    private void UpdateMusicAndSoundText()
    {
        if (SoundManager.Instance.EnableBGM)
		{ 
			_button3Text.Text = musicOn;
        }
        else
        {
            _button3Text.Text = musicOff;
        }

        if (SoundManager.Instance.EnableSFX)
        {
            _button4Text.Text = soundOn;
        }
        else
        {
            _button4Text.Text = soundOff;
        }		
    }

    public void ChangeMusic()
    {
        SoundManager.Instance.EnableBGM = !SoundManager.Instance.EnableBGM;
        UpdateMusicAndSoundText();

        // The click sound plays only when the toggle ends in the enabled state.
        if (SoundManager.Instance.EnableBGM)
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    public void ChangeSound()
    {
        SoundManager.Instance.EnableSFX = !SoundManager.Instance.EnableSFX;
        UpdateMusicAndSoundText();

        if (SoundManager.Instance.EnableSFX)
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    public void ShowExitConfirm()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        // Any popup already open is closed before the confirmation is shown.
        PopupManager.Instance.Close();
		isShowingAnyPopUp = true;
		
		ButtonConfig btn1 = new ButtonConfig();
		btn1._text   = LanguageTextManager.GetString("IDS_BUTTON_YES");
		btn1.script  = this;
		btn1._method = "OnMainMenu";
		
		ButtonConfig btn2  = new ButtonConfig();
		btn2._text   = LanguageTextManager.GetString("IDS_BUTTON_NO");
		btn2.script  = this;
		btn2._method = "OnSelectNo";
		
		// "Yes" calls OnMainMenu and "No" calls OnSelectNo, both through method names on this
		// script.
		PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_POPUP_MAINMENU"), string.Empty, string.Empty, null, btn1, null, btn2, null);
    }
	
	public void OnSelectNo(){
		isShowingAnyPopUp = false;
		PopupManager.Instance.Close();
	}

    public void OnMainMenu()
    {
        SoundManager.Instance.StopBGM(0.1f);

        // Combat is resumed before leaving, and the wave event is tagged with the reason "menu".
        CombatController.Instance.Resume();
		CombatController.Instance.CheckSendWaveEvent("menu");
		
		NetworkManager.Instance.IsShowDisconnectMsg = false; // menu to home is considered quit, not disconnect
		
		// A multiplayer game in GC_INVITE_PHOTON_MODE returns to the lobby instead. Every other
		// mode, including other multiplayer connections, falls through to BackHome.
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay){
			FlurryManager.Instance.SendEvent_MultiplayerEnd(GameManager.Instance.SelectedStageId, "pause");
			if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
				CombatController.Instance.BackToGCLobby();
				return;
			} 
		}
		
        CombatController.Instance.BackHome();
    }

    // Resume game play
    private void OnResume()
    {
        // Buttons reach this private method by name through EZ GUI.
        CombatController.Instance.Resume();	

    	SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }

    #region Show and hide
    public void Show()
    {
    	MoveIn();
    }

    public bool IsShowing()
    {
        // Visibility is read from the sign of z. With a positive cached z, MoveIn makes this true.
        // MoveOut zeroes x and y and negates that z, which makes it false.
        if (transform.position.z > 0)
            return true;

        return false;
    }

    public void MoveOut()
    {
        transform.position = new Vector3(0.0f, 0.0f, -_oldPos.z);
    }

    public void MoveIn()
    {
        transform.position = _oldPos;
    }
    #endregion
}
