/*
 * Runs the options screen. On Start it wires the tab and toggle buttons to handler methods by
 * name, localizes their labels, and sets each toggle from the stored setting it controls. The
 * handlers shown flip their toggle and write the matching setting back. The About tab shows
 * version text that Update scrolls on its own while that tab is active. Instance is set in Awake
 * and cleared on destroy, so it is null before the screen wakes and after it is gone.
 */
using UnityEngine;
using System;

public class OptionsController : MonoBehaviour
{
    private static OptionsController _instance = null;
	
	public static OptionsController Instance
	{
		get
		{
            return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	void Awake()
	{
		_instance = this;
		
		_uiPanelManager = gameObject.GetComponentInChildren<UIPanelManager>();
	}
		
	public UIPanelTab 		_soundTab;
	public UIPanelTab 		_serverTab;
	public UIPanelTab 		_aboutTab;
	public UIPanelTab 		_iCloudTab;
	
	public UIButton	 		_backButton;
	public UIButton 		_moreGame;
	public UIButton			_saveGame;
    public UIButton 		_loadGame;
    public UIStateToggleBtn _musicButton;
    public UIStateToggleBtn _soundButton;
    public UIStateToggleBtn _hideItemInStoreButton;
    public UIButton _privacyButton;
    public SpriteText _hideItemInStoreText;
    public UIStateToggleBtn _notificationButton;
    
	public SpriteText 		_notificationText;
	public SpriteText 		_aboutText;
	public SpriteText 		_soundText1;
	public SpriteText 		_soundText2;
    public GameObject _itemCardPrefab;

	
    public UIScrollList _aboutList;

    public PackedSprite _moreGameBadgeBg;
    public SpriteText _moreGameBadgeText;

	/// <summary>
	/// True while the About tab is showing. Every other tab and the back button clear it, which
	/// stops the auto-scroll.
	/// </summary>
	private bool _inAbout = false;
	private float _scrollPos = 0.0f;
	private UIPanelManager _uiPanelManager;
	private ServerCfgController _serverCfgController;
	
	/// <summary>
	/// The badge and its count show only when the plugin reports a positive number. Zero or less
	/// hides both.
	/// </summary>
	public void SetupMoreGamesButton() {
		int badgeNum = PluginManager.Instance.GetBadgeNumber();
		if( badgeNum > 0 ) {
			_moreGameBadgeBg.Hide(false);
			_moreGameBadgeText.Hide(false);
			_moreGameBadgeText.Text = badgeNum.ToString();
		} else {
			_moreGameBadgeBg.Hide(true);
			_moreGameBadgeText.Hide(true);			
		}
	}
	
	private void SetupTabs()
	{
		// Finds the server picker among this object's children and syncs it before the tabs are
		// wired.
		_serverCfgController = gameObject.GetComponentInChildren<ServerCfgController>();
		_serverCfgController.Refresh();
		
		
		// EZ GUI calls these handlers through the method name strings, so renaming a handler
		// without updating its string disconnects the button.
		_soundTab.scriptWithMethodToInvoke = this;
		_soundTab.methodToInvoke = "SoundTabTapped";

        _serverTab.scriptWithMethodToInvoke = this;
        _serverTab.methodToInvoke = "ServerTabTapped";
		
		_aboutTab.scriptWithMethodToInvoke = this;
		_aboutTab.methodToInvoke = "AboutTabTapped";
		
		_soundTab.Text = LanguageTextManager.GetString("IDS_SOUND_OPTIONS");
        _serverTab.Text = LanguageTextManager.GetString("IDS_SERVER");		
		_aboutTab.Text = LanguageTextManager.GetString("IDS_ABOUT");		
		
		_soundText1.Text = LanguageTextManager.GetString("IDS_SOUND");
		_soundText2.Text = LanguageTextManager.GetString("IDS_MUSIC");
		
        _notificationText.Text = LanguageTextManager.GetString("IDS_NOTIFICATION");
        _notificationButton.scriptWithMethodToInvoke = this;
        _notificationButton.methodToInvoke = "NotificationButtonTapped";
        _notificationButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1] = LanguageTextManager.GetString("IDS_ON");
        _notificationButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2] = LanguageTextManager.GetString("IDS_OFF");
		// The notification toggle is set here from the plugin flag and then set again below from
		// PlayerPrefs, so the stored preference is what shows.
		if (PluginManager._localPushNotification) 
		{
            _notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
		}
		else
		{
			_notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
		}
		
        _hideItemInStoreText.Text = LanguageTextManager.GetString("IDS_NAME_SETTING_EQUIPMENT_DISPLAY");

        _backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "BackButtonTapped";
		
		_musicButton.scriptWithMethodToInvoke = this;
		_musicButton.methodToInvoke = "MusicButtonTapped";

        _hideItemInStoreButton.scriptWithMethodToInvoke = this;
        _hideItemInStoreButton.methodToInvoke = "HideItemButtonTapped";

        _soundButton.scriptWithMethodToInvoke = this;
        _soundButton.methodToInvoke = "SoundButtonTapped";

		_moreGame.Text = LanguageTextManager.GetString("IDS_MORE_GAME");
		_moreGame.scriptWithMethodToInvoke = this;
		_moreGame.methodToInvoke = "MoreGameButtonTapped";

        _privacyButton.Text = LanguageTextManager.GetString("IDS_PRIVACY_BUTTON");
        _privacyButton.scriptWithMethodToInvoke = this;
        _privacyButton.methodToInvoke = "PrivacyButtonTapped";
		
		// toggle button 1-on, 2-off
		_musicButton.stateLabels[1] = LanguageTextManager.GetString("IDS_OFF");
		_musicButton.stateLabels[0] = LanguageTextManager.GetString("IDS_ON");

        _soundButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2] = LanguageTextManager.GetString("IDS_OFF");
        _soundButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1] = LanguageTextManager.GetString("IDS_ON");
        _hideItemInStoreButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2] = LanguageTextManager.GetString("IDS_OFF");
        _hideItemInStoreButton.stateLabels[(int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1] = LanguageTextManager.GetString("IDS_ON");

		if(SoundManager.Instance.EnableBGM)
		{
			_musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
		}
		else
		{
			_musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
		}
		
        if (SoundManager.Instance.EnableSFX)
        {
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
		}
		else
		{
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
		}
        // Only the exact string "true" counts as on, so an unset key shows the toggle as off.
        if (PlayerPrefs.GetString("AndroidNotifications") == "true")
        {
            _notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
        }
        else
        {
            _notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
        }

        if (GameManager.Instance.PlayerProfile.IsHideStoreItemByPower)
        {
            _hideItemInStoreButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
        }
        else
        {
            _hideItemInStoreButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
        }

        // Adds the single about card to the scroll list.
        _aboutList.AddItem(_itemCardPrefab);

        string androidBody = string.Format(LanguageTextManager.GetString("IDS_ABOUT_CONTENT_ANDROID"), AJavaTools.GameInfo.GetVersionName());
        string newline = "\n";
        // The localized text holds backslash-n as two literal characters. These become real line
        // breaks after the version name is formatted in, and the build tag is appended below.
        _aboutText.Text = androidBody.Replace(@"\n", newline);
        _aboutText.Text += "\n\n" + AJavaTools.Properties.GetBuildTag();


        RefreshICloud();
	}

    /// <summary>
    /// Keeps four things in step on each tap: the toggle, the plugin flag, the saved PlayerPrefs
    /// value that SetupTabs reads next time, and the notification manager. It then logs the new
    /// state as an analytics event.
    /// </summary>
    public void NotificationButtonTapped()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if (_notificationButton.ToggleState() == (int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1)
        {
            _notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
			PluginManager._localPushNotification = false;
            PlayerPrefs.SetString("AndroidNotifications", "false");
			PlayerPrefs.Save();	
            ANotificationManager.SetEnabled(false);
			AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED","false");
        }
        else
        {
            _notificationButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
			PluginManager._localPushNotification = true;
            PlayerPrefs.SetString("AndroidNotifications", "true");
			PlayerPrefs.Save();	
            ANotificationManager.SetEnabled(true);
			AStats.Flurry.LogEvent("NOTIFICATIONS_TOGGLED","true");
        }
    }
	
	/// <summary>
	/// Always hides and disables the iCloud tab. It runs during setup and again each time the app
	/// resumes from pause.
	/// </summary>
	private void RefreshICloud()
	{
		_iCloudTab.Hide(true);
		_iCloudTab.controlIsEnabled = false;
	}

    public void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            RefreshICloud();
        }
    }
	
	public void ICloudTabTapped()
	{
	}
	
	
	/// <summary>
	/// Flips the toggle and SoundManager's music flag together. STATE1 means on and STATE2 means
	/// off.
	/// </summary>
	public void MusicButtonTapped()
	{
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if(_musicButton.ToggleState() == (int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1)
		{
            _musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
			SoundManager.Instance.EnableBGM = false;
		}
		else
		{
            _musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
			SoundManager.Instance.EnableBGM = true;
		}
	}
	
	public void EnableSound()
	{
		_soundTab.Value = true;
	}

    public void EnableICloud()
	{
		_iCloudTab.Value = true;
	}


    /// <summary>
    /// The click plays only after effects are switched back on, so switching effects off is silent.
    /// </summary>
    public void SoundButtonTapped()
    {
        if (_soundButton.ToggleState() == (int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1)
        {
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
            SoundManager.Instance.EnableSFX = false;
        }
        else
        {
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
            SoundManager.Instance.EnableSFX = true;
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		}
	}

    public void HideItemButtonTapped()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if (_hideItemInStoreButton.ToggleState() == (int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1)
        {
            _hideItemInStoreButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
            GameManager.Instance.PlayerProfile.IsHideStoreItemByPower = false;
        }
        else
        {
            _hideItemInStoreButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
            GameManager.Instance.PlayerProfile.IsHideStoreItemByPower = true;
        }
    }
	
	/// <summary>
	/// Re-reads both toggles from SoundManager when the tab opens, so they match its current flags
	/// even if those were changed elsewhere.
	/// </summary>
	public void SoundTabTapped()
	{
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        _inAbout = false;
		
		if(SoundManager.Instance.EnableBGM)
		{
			_musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
		}
		else
		{
			_musicButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
		}
		
        if (SoundManager.Instance.EnableSFX)
        {
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE1);
		}
		else
		{
            _soundButton.SetToggleState((int)UIStateToggleBtn.UI_TOGGLE_BTN_STATE.UITOGGLEBTN_STATE2);
		}
	}
    public void ServerTabTapped()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        _inAbout = false;
        _serverCfgController.Refresh();
    }
	
	/// <summary>
	/// Resets the list to the top only on entering the tab. Tapping it again while it is open
	/// leaves the scroll running.
	/// </summary>
	public void AboutTabTapped()
	{
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

		if (!_inAbout)
		{	_inAbout = true;
			_scrollPos = 0.0f;
			_aboutList.ScrollListTo(_scrollPos);
		}
	}
	
	public void MoreGameButtonTapped()
	{
		PluginManager.Instance.ShowPlayHaven_MoreGame();
	}
	
	public void PrivacyButtonTapped()
	{

		Application.OpenURL("http://www.studio.example/legal");
	}
	
	public void BackButtonTapped()
	{	
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_inAbout = false;
        HomeUIController.Instance.GoToHome(false);
        HomeUIController.Instance.isShowingOptions = false;
	}
	
	// Use this for initialization
	void Start ()
	{
		SetupTabs();
        SetupMoreGamesButton();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The position advances 0.03 per second, so a pass from 0 to 1.2 takes about 40 seconds.
		// Once past 1.2 it jumps to -0.05 and starts over, so the text loops while the tab stays
		// open.
		if( _inAbout )
		{
			if( _scrollPos < 1.2f )
			{
				_scrollPos += 0.03f * Time.deltaTime;
				if( _scrollPos > 1.2f )
					_scrollPos = -0.05f;
				_aboutList.ScrollListTo( _scrollPos );
			}
		}
	}
}
