/*
 * Builds the server picker: one toggle button per configured Photon server address, labelled with
 * the localized server names and spread evenly across the scroll list's width. The player's choice
 * lives in the profile as ServerAreaId plus a has-selected flag. Tapping a button writes that
 * server's address into Photon's settings, Refresh re-syncs the buttons from the profile, and OK
 * confirms the choice and moves on. Awake must finish building the buttons before Refresh or
 * CurrentServerText index into them.
 */
using UnityEngine;

public class ServerCfgController : MonoBehaviour
{
	/// <summary>
	/// These values are passed as toggle state indexes: 0 is on and 1 is off.
	/// </summary>
	public enum TOGGLE_STATE
	{
		ON=0,
		OFF,
	}

    public SpriteText _message;
    public SpriteText _title;

    private UIStateToggleBtn[] _serverBtn;
    public UIButton _okButton;

    private UIScrollList _serverBtnlist = null;

    public GameObject _serverBtnPrefab;


    void Awake()
    {
        _serverBtnlist = gameObject.GetComponentInChildren<UIScrollList>();

        if (_okButton != null)
        {
            _okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
            _okButton.scriptWithMethodToInvoke = this;
            _okButton.methodToInvoke = "OnOK";
        }

        float viewableLength = _serverBtnlist.viewableArea.x;

	    // Empties any existing items before the buttons are added.
	    _serverBtnlist.ClearList(true);

        var serverAddressCount = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS.Length;
        _serverBtn = new UIStateToggleBtn[serverAddressCount];

        float buttonLength = 0;

        //create list items and sets data( right now JUST TEXT. modify func to set other elements)
        for ( int i = 0; i < serverAddressCount; i++ )
        {
            var go = GameObject.Instantiate(_serverBtnPrefab) as GameObject;
            _serverBtn[i] = go.GetComponentInChildren<UIStateToggleBtn>();

            // Name keys are read with the same index as the addresses, so the name table needs at
            // least as many entries.
            var serverNameKey = GameManager.Instance.LateGameConst.PHOTON_SERVER_NAME_IDS[i];
            _serverBtn[i].Text = LanguageTextManager.GetString(serverNameKey);

            buttonLength = _serverBtn[i].width;
            // Spacing makes n equal buttons exactly fill the viewable width: 600 wide with 3
            // buttons of 150 gives (600 - 450) / 2 = 75. With one button the spacing is left
            // unchanged, which avoids dividing by zero.
            if( serverAddressCount > 1)
                _serverBtnlist.itemSpacing = (viewableLength - serverAddressCount * buttonLength) / (serverAddressCount - 1);

            _serverBtnlist.AddItem(go);
        }

        // Sizes the list only after all items are in place.
        _serverBtnlist.SetupCameraAndSizes();

        for (int i = 0; i < _serverBtn.Length; ++i)
            _serverBtn[i].AddInputDelegate(OnSelectServer);

        _title.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT");
        _message.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT_TIPS");

        Refresh();
    }

    void OnDestroy()
    {
        _serverBtnlist = null;
        _serverBtn = null;
	}	

    public string CurrentServerText
    {
        // Indexes the buttons directly, so it relies on Refresh having reset an out-of-range
        // ServerAreaId to 0.
        get
        {   int selectedIndex = GameManager.Instance.PlayerProfile.ServerAreaId;
	        return _serverBtn[selectedIndex].Text;
        }
    }

    /// <summary>
    /// Turns every button off and recomputes the spacing, then turns on the profile's server. If no
    /// server was chosen yet, or the stored index is past the button count, it turns on button 0
    /// and writes 0 back to the profile.
    /// </summary>
    public void Refresh()
    {
        //re-set text positions
        float buttonLength = 0;
        float viewableLength = _serverBtnlist.viewableArea.x;
        for (int i = 0; i < _serverBtn.Length; i++)
        {
            _serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);
            buttonLength = _serverBtn[i].width;

            if (_serverBtn.Length > 1)
                _serverBtnlist.itemSpacing = (viewableLength - _serverBtn.Length * buttonLength) / (_serverBtn.Length - 1);
        }

        if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            _serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
            GameManager.Instance.PlayerProfile.ServerAreaId = 0;
        }
        else
        {
            var selectedIndex = GameManager.Instance.PlayerProfile.ServerAreaId;
            if (selectedIndex < _serverBtn.Length)
            {
                _serverBtn[selectedIndex].SetToggleState((int)TOGGLE_STATE.ON);
            }
            else
            {
                _serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
                GameManager.Instance.PlayerProfile.ServerAreaId = 0;
            }
        }
    }

    public void Hide()
    {
    }
    
    
    
    //UI callbacks
    void OnOK()
    {
		// Confirming counts as a choice even if the default server was never tapped. Photon mode
		// then opens the lobby, and other modes re-enter Game Center room creation.
		GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;
		
		if( NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PHOTON_MODE )
			HomeUIController.Instance.GoToLobby();
		else
			GameCenterLobbyController.Instance.DoToCreateGCRoom();//refresh the GameCenter match!!
    }
    // Go to create room page
    void GoToCreateRoom()
    {
        Hide();

        RoomController.Instance.Clear();
    }

    public void OnSelectServer(ref POINTER_INFO ptr)
    {
		// Acts only on taps. Every other button is turned off, and the tapped button's index
		// selects the server address and is stored as ServerAreaId with the has-selected flag set.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIStateToggleBtn selBtn = (UIStateToggleBtn)ptr.targetObj;
		    selBtn.SetToggleState((int)TOGGLE_STATE.OFF);
			
			for( int i=0; i<_serverBtn.Length; ++i )
			{
				if( _serverBtn[i] != selBtn )
				{	_serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);
				}
				else
				{
                    SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
					// The chosen address is written into Photon's server settings and echoed to
					// the console when one exists.
					PhotonNetwork.PhotonServerSettings.ServerAddress = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[i];
                    if (ConsoleManager.Instance)
                        ConsoleManager.Instance.OutputToConsole("Switch ServerAddress to [" + PhotonNetwork.PhotonServerSettings.ServerAddress + "]", EW_OUTPUT_TYPE.NETWORK);
					GameManager.Instance.PlayerProfile.ServerAreaId = i;
		            GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;
				}
			}
			
		}
		
    }
}
