/*
 * Shows the room the player has joined. It fills in the room name, the level and stage names
 * resolved from the room's LevelID property, and a waiting hint for clients. It also starts the
 * match or returns to the matching lobby. Other code reaches it through a static Instance that is
 * found lazily and cached.
 */
using UnityEngine;

public class RoomController : MonoBehaviour {

	public PlayerCardListController _playerListController;
	public SpriteText _roomNameText;
	public SpriteText _levelNameText;
	public SpriteText _stageNameText;

	public GameObject _gcRoomNameText;

	public GameObject _startButton;	
	public SpriteText _startButtonText;

	public SpriteText _waitingText;

	private static RoomController _instance = null;
	
	public static RoomController Instance
	{
		get
		{
			// The second test catches a destroyed component, which Unity's overloaded equality
			// treats as null while the C# reference is still set.
			if( _instance == null || !_instance )
			{
                _instance = (RoomController)UnityEngine.Object.FindObjectOfType(typeof(RoomController));
			}
			
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	
	// Use this for initialization
	void Start () 
	{		
		_startButtonText.Text = LanguageTextManager.GetString("IDS_START");
		_waitingText.Text = "";
	}
	
	public void Clear()
	{
		_roomNameText.Text = "";
		_levelNameText.Text = "";
		_stageNameText.Text = "";
		
		_waitingText.Text = "";
		
		_playerListController.ResetData();
	}

	public void Show()
	{
		_playerListController.Show();
		
		RoomInfo room = PhotonNetwork.room;
		
		// In Game Center invite mode, the room label uses the local player's Game Center alias on
		// the host and MatchClientAlias on other devices, and the separate label object is shown.
		// Other modes hide that object and use the Photon room name.
		if( null != NetworkManager.Instance && NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE ) 
		{	if( null != _gcRoomNameText )
				_gcRoomNameText.renderer.enabled = true;
			
			string s = "";
			
			if( NetworkManager.Instance._isGCHost )
			{
				s = string.Format(LanguageTextManager.GetString("IDS_ROOM"),GameCenterBinding.playerAlias());
				SetGCRoomNameText( s, 0.8f );
			}
			else
			{
				s = string.Format(LanguageTextManager.GetString("IDS_ROOM"),NetworkManager.Instance.MatchClientAlias);
				SetGCRoomNameText( s, 0.8f );
			}
			
		}
		else
		{	if( null != _gcRoomNameText )
				_gcRoomNameText.renderer.enabled = false;
			_roomNameText.Text = string.Format(LanguageTextManager.GetString("IDS_ROOM"),NetworkManager.Instance.GetPlayerNameFull(room.name));
            
		}


        NetworkManager.RoomCustomPropertiesType roomType = NetworkManager.RoomCustomPropertiesType.INVALID;
        string levelID = string.Empty;
        string strValue;
		// Picks out the LevelID property as a string. levelID stays empty when the room has none,
		// which makes the lookup below fail.
		foreach( string item in room.customProperties.Keys )
		{
			if( item == NetworkManager.RoomCustomPropertiesType.LevelID.ToString() )
				roomType = NetworkManager.RoomCustomPropertiesType.LevelID;
			else
				roomType = NetworkManager.RoomCustomPropertiesType.INVALID;
			
			strValue = room.customProperties[item].ToString();
			switch( roomType )
			{
			case NetworkManager.RoomCustomPropertiesType.LevelID:
				levelID = strValue;
				break;
			default:
				break;
			}
		}
		
        string levelName, stageName, difficultyName;
		bool found = GameManager.Instance.ResolveLevelInfo( levelID, out levelName, out stageName, out difficultyName);
        // On failure it logs and leaves the room, but execution carries on and still writes the
        // label texts from the out values.
        if (found != true) 
        {
            Logger.logError(LOG_TYPE.Normal, "Dont have that level = " + levelID);
            BackToLobby();
        }
		
		_levelNameText.Text = levelName;
        _stageNameText.Text = stageName;
		
		// Only a side that is not the server gets the wait-for-host hint.
		if( !NetworkManager.Instance._isServer )
			_waitingText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
	}
	public void Hide()
	{
		_playerListController.Hide();
	}
	/// <summary>
	/// Clears the home screen's room, stage and tower flags and closes any popup before leaving the
	/// Photon room. It then returns to the Game Center lobby in invite mode and to the normal lobby
	/// otherwise.
	/// </summary>
	public void BackToLobby()
	{
		HomeUIController.Instance.isShowingMultiplayerRoom = false;
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		PopupManager.Instance.Close();
		
		NetworkManager.Instance.LeaveRoom();
		if( NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE ) 
			HomeUIController.Instance.DoGoToLobby();
		else
			HomeUIController.Instance.DoToGCLobby();
	}

    /// <summary>
    /// Closing and hiding the Photon room first stops new joins and drops the room from lobby room
    /// lists before the level starts.
    /// </summary>
    void StartLevel()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_fight");

        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;


        NetworkManager.Instance.StartLevel();
    }
	
	public void SetGCRoomNameText( string nickName, float scale )
	{
	}
}
