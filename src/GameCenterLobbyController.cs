/*
 * Drives the two-player invite lobby. Show wires the EZ GUI buttons to this component's methods by
 * name, leaves any current room, resets aliases and photos, and lays out the screen through
 * OnHostChanged, which branches on NetworkManager._isGCHost. The host goes through
 * GoToCreateGCRoom to stage selection in GC_INVITE_PHOTON_MODE. The guest uses Join, which
 * connects to HostServerAddress and runs AutoJoinRoom until it can enter InvitedRoomName. Photos
 * come from AppInterface by player id, and the Game Center photo callback registered in Awake
 * reloads them for the ids last stored by RetrieveGameCenterPhoto, but only while _showing is
 * true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class GameCenterLobbyController : MonoBehaviour
{
    private static GameCenterLobbyController _instance = null;
    /// <summary>
    /// Values are cast to int for UIStateToggleBtn.SetToggleState, so ON is toggle state 0 and OFF
    /// is state 1.
    /// </summary>
    public enum TOGGLE_STATE { ON, OFF };

    public static GameCenterLobbyController Instance
    {
        get
        {
            // The `!_instance` test uses Unity's overloaded bool conversion, so a destroyed
            // component also triggers a fresh FindObjectOfType lookup; OnDestroy clears the field
            // as well.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(GameCenterLobbyController)) as GameCenterLobbyController;
            }
            
            return _instance;
        }
    }

    public SpriteText _message;
    public SpriteText _title;
    public SpriteText _hostStatusInfo;
    public SpriteText _clientStatusInfo;
    
    public UIButton _createButton;
    public UIButton _JoinButton;
    public UIButton _SwitchHostButton;
    public UIButton _backButton;
    public UIStateToggleBtn _voiceButton;

    public GameObject _hostPhoto;
    public GameObject _clientPhoto;
    public Texture2D _defPhotoTexture;

    public GameObject _hostGCName;
    public GameObject _clientName;


    /// <summary>
    /// Ids last passed to RetrieveGameCenterPhoto, kept so GameCenterPhotoLoaded can reload the
    /// same host and client pair when a photo arrives later.
    /// </summary>
    private string _hostId;
    private string _clientId;
    private string _hostAlias;
    private string _clientAlias;

    /// <summary>
    /// Read by Join as the server the guest connects to, and overwritten by DoToCreateGCRoom with
    /// the stored server address when hosting; it must be set before Join is called.
    /// </summary>
    private string _hostServerAddress;
    private string _matchClientAlias;

    /// <summary>
    /// Room the guest enters in AutoJoinRoom; when null or empty, the coroutine ends without
    /// joining.
    /// </summary>
    private string _invitedRoomName;

    /// <summary>
    /// True only between Show and Hide; it gates the Game Center callbacks so they leave the photos
    /// alone while the lobby is not on screen.
    /// </summary>
    private bool _showing = false;
    /// <summary>
    /// When true, the guest layout hides the Join button and shows the waiting status, relying on
    /// AutoJoinRoom instead. Set true in Awake and again by OnSwitchHost.
    /// </summary>
    private bool _isAutoJoinEnabled;

    // Property
    public string HostServerAddress
    {
        get { return _hostServerAddress; }
        set { _hostServerAddress = value; }
    }

    public string MatchClientAlias
    {
        get { return _matchClientAlias; }
    }

    public string InvitedRoomName
    {
        get { return _invitedRoomName; }
        set { _invitedRoomName = value; }
    }

    public bool IsAutoJoinEnabled
    {
        get { return _isAutoJoinEnabled; }
        set { _isAutoJoinEnabled = value; }
    }

    // Init
    void Awake()
    {
        // Setup GC callbacks
        GameCenterManager.profilePhotoLoaded += GameCenterPhotoLoaded;
        // These subscriptions to static events are matched by the removals in OnDestroy; without
        // the removals the events would keep calling into a destroyed component.
        GameCenterManager.playerDataLoaded += GameCenterplayerDataLoaded;

        _isAutoJoinEnabled = true;
    }
	
    void OnDestroy()
	{
        _instance = null;

        // Remove GC callbacks
        GameCenterManager.profilePhotoLoaded -= GameCenterPhotoLoaded;
        GameCenterManager.playerDataLoaded -= GameCenterplayerDataLoaded;
	}

    // Page
    public void Show()
    {
        _title.Text = LanguageTextManager.GetString("IDS_LOBBY");

        _createButton.Text = LanguageTextManager.GetString("IDS_BUTTON_CREATE");
        // EZ GUI calls methodToInvoke by name on scriptWithMethodToInvoke, so renaming any of
        // these methods, including private ones, breaks its button without a compile error.
        _createButton.methodToInvoke = "GoToCreateGCRoom";
        _createButton.scriptWithMethodToInvoke = this;

        _JoinButton.Text = LanguageTextManager.GetString("IDS_JOIN");
        _JoinButton.methodToInvoke = "Join";
        _JoinButton.scriptWithMethodToInvoke = this;

        _voiceButton.methodToInvoke = "OnVoiceEnableChanged";
        _voiceButton.scriptWithMethodToInvoke = this;

        _SwitchHostButton.Text = LanguageTextManager.GetString("IDS_BUTTON_SWITCH_HOST");
        _SwitchHostButton.methodToInvoke = "OnSwitchHost";
        _SwitchHostButton.scriptWithMethodToInvoke = this;

		_backButton.methodToInvoke = "BackToMainMenu";
        _backButton.scriptWithMethodToInvoke = this;

        // Leaves any room still held from an earlier session and clears the load-level list before
        // the lobby is used again.
        NetworkManager.Instance.LeaveRoom();

        NetworkManager.Instance.LoadLevelSuccessPlayerList.Clear();

        _showing = true;

        // Load GC info
        _hostAlias = string.Empty;
        _clientAlias = string.Empty;
        // The alias is cleared both here and in NetworkManager's copy, so the two start out
        // matching.
        _matchClientAlias = string.Empty;
        NetworkManager.Instance.MatchClientAlias = string.Empty;

		// Default photos
		SetGameObjectPhotoMaterial(_hostPhoto, _defPhotoTexture);
		// Default texture first; SetGameObjectPhotoMaterial never destroys _defPhotoTexture, so a
		// real photo can later replace it without freeing the shared asset.
		SetGameObjectPhotoMaterial(_clientPhoto, _defPhotoTexture);

        // Lays out the host or guest controls and starts photo retrieval; the voice toggle is then
        // forced ON and its handler is called once.
        OnHostChanged();
        _voiceButton.SetToggleState((int)TOGGLE_STATE.ON);
        OnVoiceEnableChanged();
    }
	

    public void Hide()
    {
        _showing = false;

		_hostStatusInfo.Text = string.Empty;
		_clientStatusInfo.Text = string.Empty;
	
		// StopCoroutine with a string only stops coroutines started with the same string, which is
		// how Join starts AutoJoinRoom.
		StopCoroutine("AutoJoinRoom");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void BackToMainMenu()
    {
		Hide();

        // Leaves the Game Center match before returning to the home screen.
        GameCenterMultiplayerBinding.disconnectFromMatch();
		HomeUIController.Instance.GoToHome();
    }

    private void GoToCreateGCRoom()
    {
        // Check server area
        if (GameManager.Instance.PlayerProfile.ServerAreaHaveSelected == false) {
            HomeUIController.Instance.DoGoToServerSelect();
            return;
        }

        DoToCreateGCRoom();
    }

    public void DoToCreateGCRoom()
    {
        // Asia/EU server
        _hostServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
        
        // Connects only when not already connected, unlike Join, which always connects.
        if (!PhotonNetwork.connected) {
            NetworkManager.Instance.ConnectToPhotonCloudServer(_hostServerAddress);
        }

		Hide();

        RoomController.Instance.Clear();
        // The mode is set before stage selection so later room code sees an invite session;
        // PlayerCardListController leaves room visibility unchanged in this mode.
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
        HomeUIController.Instance.GoToStageSelect();        
    }
    
    public void Join()
    {
        // Pure photon client
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
        NetworkManager.Instance.ConnectToPhotonCloudServer(HostServerAddress);

        StartCoroutine("AutoJoinRoom");
    }

    private IEnumerator AutoJoinRoom()
    {
        // Polls once per frame until Photon reports a connection; there is no timeout, so it waits
        // until connected or until Hide stops it.
        while (!PhotonNetwork.connected) {
            yield return null;
        }

        // The name is checked only after connecting, so a name set while the connection was being
        // made is still used.
        if (string.IsNullOrEmpty(InvitedRoomName)) {
            yield break;
        }

        yield return new WaitForSeconds(1);

        // Joins after a one-second pause, passing an empty string where
        // RoomCardBoxController.OnJoin passes the room's GUID property.
        NetworkManager.Instance.JoinRoom(InvitedRoomName, string.Empty);
    }

    // Change host
    private void OnSwitchHost()
    {
        // Makes the local player the guest and re-enables auto-join, so the guest layout keeps the
        // Join button hidden.
        NetworkManager.Instance._isGCHost = false;
        IsAutoJoinEnabled = true;
        // The peer takes the host's part.
        GameCenterMultiplayerBinding.sendRawMessageToAllPeers("GCReceiver", "receivedSwitchToHost", new byte[0], true);
        OnHostChanged();
    }

	// GC host info
    public void OnHostChanged()
    {
        // Photo ids are ordered host first: the local id when hosting, the first match player's id
        // when a guest, so the host slot always shows whoever hosts.
        if (NetworkManager.Instance._isGCHost == true) {
            // Local is host
            _createButton.Hide(false);
            _SwitchHostButton.Hide(false);
            _JoinButton.Hide(true);
            _message.Text = LanguageTextManager.GetString("IDS_GAMECENTER_HOST_MASSAGE");
            _hostStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_WAITING_IN_LOBBY");
            _clientStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_READY");
            RetrieveGameCenterPhoto(GameCenterBinding.playerIdentifier(), GameCenterMultiplayerBinding.GetFirstMatchPlayId());
        }
        else { 
            // Local is guest
            _createButton.Hide(true);
            _SwitchHostButton.Hide(true);
            if (IsAutoJoinEnabled == true) {
                _hostStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_WAITING_IN_LOBBY");
                _JoinButton.Hide(true);
            }
            else {
                _JoinButton.Hide(false);
            }
            _message.Text = LanguageTextManager.GetString("IDS_GAMECENTER_GUEST_MASSAGE");
            _clientStatusInfo.Text = LanguageTextManager.GetString("IDS_GAMECENTER_READY");
            RetrieveGameCenterPhoto(GameCenterMultiplayerBinding.GetFirstMatchPlayId(), GameCenterBinding.playerIdentifier());
        }
    }

    // Voice
    public void OnVoiceEnableChanged()
    {
    }

    /// <summary>
    /// Stores the pair before loading, so later photo callbacks reuse exactly these ids.
    /// </summary>
    public void RetrieveGameCenterPhoto(string hostId, string clientId)
    {
        _hostId = hostId;
        _clientId = clientId;

        // Retrieve local player photo
		GetUserPhotoTexture(hostId, clientId);
    }

    /// <summary>
    /// The file path is ignored; any loaded photo triggers a reload of both slots from the stored
    /// ids.
    /// </summary>
    private void GameCenterPhotoLoaded(string filePath)
    {
        if (!_showing) {
            return;
        }

        // Retrieve cached photo
        GetUserPhotoTexture(_hostId, _clientId);
    }

    private void GameCenterplayerDataLoaded(List<GameCenterPlayer> playerList)
    {
        if (!_showing) {
            return;
        }
    }

    /// <summary>
    /// A slot changes only when AppInterface returns a texture, so a missing photo leaves the
    /// previous image, at first the default, in place.
    /// </summary>
    private void GetUserPhotoTexture(string hostId, string clientId)
    { 
        Texture2D texture = AppInterface.GetAvatarTextrueWithName(hostId);
        if (texture != null) {
            SetGameObjectPhotoMaterial(_hostPhoto, texture);
        }
        
        texture = null;
        texture = AppInterface.GetAvatarTextrueWithName(clientId);
        if (texture != null) {
            SetGameObjectPhotoMaterial(_clientPhoto, texture);
        }
    }

    /// <summary>
    /// Places each name texture to the right of its photo: x = photo x + half the photo width +
    /// half the text width + 10. Example: a photo at x 0 that is 100 wide and a text texture 80
    /// wide give 0 + 50 + 40 + 10 = 100. The half text width uses integer division.
    /// </summary>
    private void GetUserAliasTexture(string hostAlias, string clientAlias)
    {
		Texture2D texture = AppInterface.GetTextTexture(hostAlias);
		if (texture != null) {
            _hostGCName.transform.localPosition = new Vector3(_hostPhoto.transform.localPosition.x + _hostPhoto.GetComponent<SimpleSprite>().width / 2f + texture.width / 2 + 10, _hostGCName.transform.localPosition.y, _hostGCName.transform.localPosition.z);
            SetGameObjectAliasMaterial(_hostGCName, texture);
		}

        texture = null;
        texture = AppInterface.GetTextTexture(clientAlias);
        if (texture != null) {
            _clientName.transform.localPosition = new Vector3(_clientPhoto.transform.localPosition.x + _clientPhoto.GetComponent<SimpleSprite>().width / 2f + texture.width / 2 + 10, _clientName.transform.localPosition.y, _clientName.transform.localPosition.z);
            SetGameObjectAliasMaterial(_clientName, texture);
		}
    }

    /// <summary>
    /// Frees the material's previous texture unless it is the default, then swaps in the new one.
    /// Because sharedMaterial is used, every renderer sharing that material changes too. The sprite
    /// keeps its size and maps the whole texture.
    /// </summary>
    private void SetGameObjectPhotoMaterial(GameObject obj, Texture2D texture)
    {
        if (obj != null && texture != null) {
            Texture tex = obj.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
            if (tex != null && tex != _defPhotoTexture) {
                Destroy(tex);
                tex = null;
            }

            obj.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
            float width = obj.GetComponent<SimpleSprite>().width;
            float height = obj.GetComponent<SimpleSprite>().height;
            obj.GetComponent<SimpleSprite>().Setup(width, height, Vector2.zero, new Vector2(texture.width, texture.height));
        }
    }

    /// <summary>
    /// Unlike the photo setter, this frees any previous texture with no default exemption and
    /// resizes the sprite to the text texture's pixel size.
    /// </summary>
    private void SetGameObjectAliasMaterial(GameObject obj, Texture2D texture)
    {
        if (obj != null && texture != null) {
            Texture tex = obj.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
            if (tex != null) {
                Destroy(tex);
                tex = null;
            }
            obj.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
            obj.GetComponent<SimpleSprite>().Setup(texture.width, texture.height, Vector2.zero, new Vector2(texture.width, texture.height));
        }
    }
}
