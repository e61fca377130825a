/*
 * Connects this game to Photon rooms (or to Unity's built-in networking when IsPhotonEnabled is
 * false) and runs multiplayer sessions on a single MonoBehaviour reached through Instance.
 * ConnectToPhotonCloudServer starts the DoConnectToServer coroutine. LaunchServer or JoinRoom then
 * creates or joins a two-player room and starts the TestGoToRoomTimeOut watchdog, which Photon
 * callbacks such as OnJoinedRoom or OnPhotonJoinRoomFailed stop by name. StartLevel broadcasts a
 * buffered RPC that sets the level prefix and moves every peer into combat. BindNetworkComponent
 * allocates view IDs and has each peer build a matching object. Update, the callbacks and the
 * popup buttons share _isServer, _isMultiplayerEnabled, _isShowPopUp and the elapsed-time
 * counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour{
	/// <summary>
	/// Enum names, via ToString, become the keys of the player's Photon custom properties, such as
	/// "Level" and "Title".
	/// </summary>
	public enum PlayerCustomPropertiesType
	{
		Level,
		Attack,
		Defense,
		Title,
		INVALID
	}
	/// <summary>
	/// Names used, via ToString, as room custom property keys; SetRoomInfo writes LevelID,
	/// PLAYER_LV and Title.
	/// </summary>
	public enum RoomCustomPropertiesType
	{
		LevelID,
		PLAYER_LV,
		Title,
		GUID,
		PHOTON_FLG,
		CONNECT_STATUS,
		INVALID
	}
	/// <summary>
	/// PHOTON_MODE has the same value as PURE_PHOTON_MODE, so the two compare equal;
	/// GC_INVITE_PHOTON_MODE hides the created room from the lobby and changes the join-failure and
	/// version-string branches.
	/// </summary>
	public enum MULTI_CONNECTION_MODE
	{
		PURE_PHOTON_MODE,
		GC_INVITE_PHOTON_MODE,
		PHOTON_MODE = PURE_PHOTON_MODE,
	}
	private const int CONNECT_COUNT_ALLOWED = 32;
	public const string LEVEL_ID = "Level_ID";
	
	public MULTI_CONNECTION_MODE _multiConnMode;
	public bool _isGCHost;
	private string _matchClientAlias;
	private bool _isMultiplayerEnabled;
	public bool isDisconnectedShown;
	/// <summary>
	/// Cached singleton, filled lazily by Instance and cleared in OnDestroy so the next access
	/// searches the scene again.
	/// </summary>
	private static NetworkManager _instance = null;
	/// <summary>
	/// Returns null when no NetworkManager exists in the scene; FindObjectOfType runs only while
	/// the cache is empty.
	/// </summary>
	public static NetworkManager Instance { 
		get { 
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
			}
			return _instance;
		} 
	}
	public string MatchClientAlias
	{
		get{return _matchClientAlias;}
		set{_matchClientAlias = value;}
	}

	public bool IsMultiplayerEnabled
	{
		get { return _isMultiplayerEnabled; }
		set { _isMultiplayerEnabled = value; }
	}

	public GameObject _networkSyncComponentPrefab;
	
	public GameObject NetworkSyncComponentPrefab
	{
		get{return _networkSyncComponentPrefab;}
	}
	
	/// <summary>
	/// Debug-overlay and role flags: _isServer is set by OnCreatedRoom and cleared by every
	/// connect, join, leave or failure path; _useNat is decided by LaunchServer or
	/// DoTestConnection.
	/// </summary>
	public bool _isRealiableEnabled = false;
	public bool _isServer = false;
	public bool _useNat = false;
	public bool _isShowDebugInfo = false;
	private bool _isConnected = false;
	//NAT test	
	public ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	/// <summary>
	/// Deadline for the second NAT probe in DoTestConnection, stored as Time.time + 10.
	/// </summary>
	private float timer;
	bool probingPublicIP = false;
	bool doneTesting = false;	
	private string testStatus = "Testing network connection capabilities.";
	private string testMessage = "Test in progress";
	private string shouldEnableNatMessage = string.Empty;
	/// <summary>
	/// Seconds spent in the Connecting or Disconnecting state, accumulated by Update and read by
	/// DoConnectToServer; reset to 0 on connect start, on timeout and on reaching Disconnected.
	/// </summary>
	private float timeElapsedConnecting;

	private int PORT = 25000;
	/// <summary>
	/// Limit in seconds shared by Update, DoConnectToServer and TestGoToRoomTimeOut; with the
	/// default 15 each shows its timeout popup after about 15 s.
	/// </summary>
	public float CONNECTING_TIME_OUT = 15;
	/// <summary>
	/// When false, OnDisconnectedFromPhoton shows no popup; OnHandleDisconnected and
	/// OnFailedToConnectToPhoton clear it.
	/// </summary>
	private bool _isShowDisconnectMsg = true;
	public bool IsShowDisconnectMsg 
	{
		get { return _isShowDisconnectMsg; }
		set { _isShowDisconnectMsg = value; }
	}
	/// <summary>
	/// Gates the region picker in OnGUI; it starts true, so the picker only shows once this becomes
	/// false.
	/// </summary>
	private bool _isSelectedServerRegion = true;
	public bool IsPVPEnabled {get;set;}
	private bool _isPhotonEnabled = true;
	private string roomName = "myRoom";
	private Vector2 scrollPos = Vector2.zero;
	
	private PhotonView _photonView = null;
	/// <summary>
	/// Looks up the PhotonView on this object once and caches it; Awake, StartLevel and
	/// BindNetworkComponent send RPCs through it.
	/// </summary>
	public PhotonView PhotonView
	{
		get
		{
			if(_photonView == null)
			{
				_photonView = GetComponent<PhotonView>();
			}
			
			return _photonView;
		}			
	}
	
	public bool IsPhotonEnabled
	{
		get{return _isPhotonEnabled;}
		set{_isPhotonEnabled = value;}
	}
	
	/// <summary>
	/// Round-trip delays in seconds, set from outside through DelayTimeRPC and DelayTime and shown
	/// in milliseconds by OnGUI.
	/// </summary>
	double _delayTimeRPC = 0.0;
	double _delayTime = 0.0;
	
	public double DelayTimeRPC
	{
		set{_delayTimeRPC = value;}
		get{return _delayTimeRPC;}
	}
	
	public double DelayTime
	{
		set{_delayTime = value;}
		get{return _delayTime;}
	}
	
	/// <summary>
	/// Players counted by Photon across the whole application, unlike PlayerCounts, which counts
	/// only the current room.
	/// </summary>
	public int PlayerCountOnline
	{
		get
		{ 			
			return PhotonNetwork.countOfPlayers;
		}
	}

	/// <summary>
	/// Scratch tables rebuilt by SetRoomInfo and SetPlayerInfo; _roomInfo is passed to CreateRoom
	/// in LaunchServer.
	/// </summary>
	Hashtable _roomInfo = new Hashtable();
	Hashtable _playerInfo = new Hashtable();
  
	/// <summary>
	/// Peers that reported a finished level load, on the Unity path and the Photon path
	/// respectively; both lists are cleared when OnRPCNetworkLoadedLevel starts a new level.
	/// </summary>
	List<NetworkPlayer> _loadLevelSuccessPlayerList_Unity = new List<NetworkPlayer>();
	public List<NetworkPlayer> LoadLevelSuccessPlayerList_Unity
	{
		get{return _loadLevelSuccessPlayerList_Unity;}
	}
	
	List<PhotonPlayer> _loadLevelSuccessPlayerList = new List<PhotonPlayer>();
	public List<PhotonPlayer> LoadLevelSuccessPlayerList
	{
		get{return _loadLevelSuccessPlayerList;}
	}
	
	/// <summary>
	/// Last prefix applied by OnRPCNetworkLoadedLevel, kept for logging.
	/// </summary>
	private int lastLevelPrefix = 0;
  	private int _NID = 0;
	public int NID
	{
		get{return _NID;}
		set{_NID = value;}
	}
	
	public int PlayerCounts
	{
		get{return PhotonNetwork.playerList.Length;}
	}
	
	/// <summary>
	/// On first use with no Photon name set, assigns a random guest number and stores it as the
	/// Photon player name, so later reads return the same value. Random.Range with ints excludes
	/// the upper bound: with MAX_GUEST_NAME_COUNT 1000 the name is one of "1" to "999".
	/// </summary>
	public string NickName
	{
		get
		{
			if(string.IsNullOrEmpty(PhotonNetwork.playerName))
			{
				int max = GameManager.Instance.LateGameConst.MAX_GUEST_NAME_COUNT;
				int randomNumber = Random.Range(1, max);
				
				return PhotonNetwork.playerName = randomNumber.ToString();
			}
			else
			{
				return PhotonNetwork.playerName;
			}
		}
	}
	
	/// <summary>
	/// Formats NickName into the localized username template; GetPlayerNameFull does the same for
	/// any name.
	/// </summary>
	public string NickNameFull
	{
		get{return string.Format(LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), NickName);}
	}
	
	/// <summary>
	/// Room size captured when a level starts, used by code that compares it with the load-success
	/// lists.
	/// </summary>
	private int _playerCountStartLevel = 0;
	public int PlayerCountStartLevel
	{
		get{return _playerCountStartLevel;}
	}
	
	GUIStyle myStyle = new GUIStyle();
	GUIStyle myStyleLabel = new GUIStyle();
	
	/// <summary>
	/// Runs before any other method of this component. It sets flags, GUI styles and offline mode,
	/// so the game runs locally until a real connect is started.
	/// </summary>
	void Awake()
	{
		IsPVPEnabled = false;
		
		if(IsPhotonEnabled)
		{
			//Photon multiplayer protocol, 
			//we use a compatible viewID with unity network engine to make things simple.
			PhotonView.viewID = new PhotonViewID(1,null);
			networkView.enabled = false;
		}
		_isMultiplayerEnabled = false;
		myStyle.fontSize = 50;
		myStyle.normal.textColor = Color.white;
		myStyle.border = new RectOffset(0, 10, 0, 10);
		
		myStyleLabel.fontSize = 18;
		myStyleLabel.normal.textColor = Color.white;

		// Offline mode lets Photon calls work without a server until ConnectToPhotonCloudServer is
		// used.
		PhotonNetwork.offlineMode = true;
		
		_multiConnMode = MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		// Limits how many rooms the lobby lists, when the game constants ask for it.
		if(GameManager.Instance.LateGameConst.IsMaxRoomListLimited)
		{
			PhotonNetwork.SetLobbyFilter(GameManager.Instance.LateGameConst.MAX_ROOM_LIST,null);
		}
	}
	
	/// <summary>
	/// Resets NID, drops the Photon connection and clears the cached singleton so a later Instance
	/// lookup does not return a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		NID = 0;
		//disconnect Photon
		PhotonNetwork.Disconnect();
		_instance = null;
	}	
	
	/// <summary>
	/// Draws two immediate-mode overlays each GUI event: a server-region picker on the home screen,
	/// and a debug panel shown only while _isShowDebugInfo is true.
	/// </summary>
	public void OnGUI()
	{
		// Screen centre used to place buttons; integer division means a 1024x768 screen gives posX
		// 512 and posY 384.
		int posX = Screen.width / 2;
		int posY = Screen.height / 2;		
		
		if(!_isSelectedServerRegion && GameManager.Instance.CurrentState == GameManager.State.HOME)
		{
			GUILayout.Label("Please select server region first ----------- !");
			
			// The three region buttons sit 250 px apart, each 200 wide: at width 1024 the US, EU
			// and ASIA buttons start at x 162, 412 and 662. A press writes the Photon server
			// address used by the next ConnectToPhotonCloudServer call.
			if(GUI.Button(new Rect(posX - 100 - 250, posY - 50 ,200,100), "Server US"))
			{   
				print("Select Server : " + EW_CONST.PHOTON_SERVER_US);
				
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_US;
				_isSelectedServerRegion = true;
			}
			else if(GUI.Button(new Rect(posX - 100, posY - 50 ,200,100), "Server EU"))
			{   
				print("Select Server : " + EW_CONST.PHOTON_SERVER_EU);
				
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_EU;
				_isSelectedServerRegion = true;
			}
			else if(GUI.Button(new Rect(posX - 100 + 250, posY - 50 ,200,100), "Server ASIA"))
			{   
				print("Select Server : " + EW_CONST.PHOTON_SERVER_ASIA);
				
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_ASIA;
				_isSelectedServerRegion = true;
			}			
		}		
		
		// OnNetworkStart turns the debug panel on and OnNetworkLoadedLevel turns it off.
		if(!_isShowDebugInfo)
		{
			return;
		}
			
		// Before a game connects, lists lobby rooms with a JOIN button each; a press goes straight
		// to PhotonNetwork.JoinRoom, bypassing the popup and watchdog of this class's JoinRoom.
		if(!_isConnected)
		{
			GUILayout.BeginArea(new Rect((Screen.width - 400) / 2, (Screen.height - 300) / 2, 400, 300));
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList()) {
				GUILayout.BeginHorizontal();
				GUILayout.Label(roomInfo.name + " " + roomInfo.playerCount + "/" + roomInfo.maxPlayers);
					if (GUILayout.Button("JOIN"))
					{
						PhotonNetwork.JoinRoom(roomInfo.name);
					}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndScrollView();
			GUILayout.EndArea();			
			
			if(_isServer && PhotonNetwork.playerList.Length > 1)
			{
				if(GUI.Button(new Rect(posX - 100 ,posY - 50 ,200,100), "Start"))
				{   
					print("You clicked the Host button!");
				}
			}
		}
	
		
		string localConnectStatus = string.Empty;
		
		if(CombatController.Instance && !_isServer)
		{
			localConnectStatus = "finding host...";
		}
		

		// ConnectedToMaster is labelled as server; player count minus one gives the other players,
		// so a ping line appears once anyone else is present.
		if(PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToMaster)
		{	//Server
			localConnectStatus = "Connection status: Server!";
			
			localConnectStatus +=
				"\nConnection: " + (PhotonNetwork.playerList.Length - 1);
			
			if(PhotonNetwork.playerList.Length - 1 >= 1)
			{
				localConnectStatus += "\n\n";
				localConnectStatus +=  "Ping to first player: " + PhotonNetwork.GetPing();
			}	
			
			localConnectStatus += "\nPlayerID = " + NID;
		}
		else if(PhotonNetwork.connectionStateDetailed == PeerState.Joined)
		{	//client
			localConnectStatus = "Connection status: Client!\nWaiting for start...\n";
			localConnectStatus += "\nPing to server: " + PhotonNetwork.GetPing();
			localConnectStatus += "\nPlayerID = " + NID;
		}
		
		if(_isConnected)
		{
			string serverMessageDelayTime, roomMessageDelayTime;
			
			// Seconds converted to whole milliseconds by truncation: 0.0456 s shows as "45".
			serverMessageDelayTime = ((int)(_delayTimeRPC * 1000)).ToString();
			roomMessageDelayTime = ((int)(_delayTime * 1000)).ToString();
			
			if(IsPhotonEnabled)
			{
				localConnectStatus += "\nGet Photon Ping: " +  PhotonNetwork.GetPing();
			}
			else
			{
				localConnectStatus += "\nGet Network Last Ping: " + Network.GetLastPing(Network.connections[0])
					+ " , Avg Ping : " + Network.GetAveragePing(Network.connections[0]);	
			}
			
			localConnectStatus += "\nnetwork package [RPC delay]= " + serverMessageDelayTime + " ms"
				               + "\n[sync delay]= " + roomMessageDelayTime + " ms";
		}		
		
		// Anchors the status text 120 px above the bottom edge: a height of 768 gives y 648, and
		// an odd height such as 767 gives posY 383 and y 646.
		GUILayout.BeginArea(new Rect(0f, posY * 2 - 120, 500, 100), string.Empty);
		GUILayout.Label(localConnectStatus, myStyleLabel);
		GUILayout.EndArea();		
	}
 	
	public string GetPlayerNameFull(string playerName)
	{
		return string.Format(LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), playerName);
	}

	public void OnNetworkStart()
	{
		_isShowDebugInfo = true;
	}
	
	/// <summary>
	/// Publishes the local player's level and title ID as Photon custom properties. Clearing first
	/// keeps only these two keys in the shared table.
	/// </summary>
	private void SetPlayerInfo()
	{
		_playerInfo.Clear();
		
		_playerInfo.Add(PlayerCustomPropertiesType.Level.ToString(), GameManager.Instance.PlayerProfile.CurrentLevel.ToString());
		_playerInfo.Add(PlayerCustomPropertiesType.Title.ToString(), GameManager.Instance.GetCurrentTitleData()._id);
			
		PhotonNetwork.player.SetCustomProperties(_playerInfo);
	}
	
	/// <summary>
	/// Fills _roomInfo with three keys: stage ID, player level and title ID. LaunchServer relies on
	/// that count when sizing its lobby-property array.
	/// </summary>
	private void SetRoomInfo()
	{
		_roomInfo.Clear();
		_roomInfo[RoomCustomPropertiesType.LevelID.ToString()] = GameManager.Instance.SelectedStageId;
		Debug.Log("guid = " + Network.player.guid);
		string guid = Network.player.guid.ToString();
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		_roomInfo[RoomCustomPropertiesType.PLAYER_LV.ToString()] = level;
		_roomInfo[RoomCustomPropertiesType.Title.ToString()] = GameManager.Instance.GetCurrentTitleData()._id;
	}
	
	private void OnCreatedRoom()
	{
		// Photon callback after CreateRoom succeeds; stores the room info and marks this client as
		// the server.
		SetRoomInfo();
		_isServer = true;
		// The Game Center host tells its guest where the room is: the server, then the room's name.
		if(_multiConnMode == MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			GameCenterMultiplayerBinding.sendRawMessageToAllPeers("GCReceiver", "receivedHostServerRegion"
				, System.Text.Encoding.UTF8.GetBytes(GameCenterLobbyController.Instance.HostServerAddress), true);
			GameCenterMultiplayerBinding.sendRawMessageToAllPeers("GCReceiver", "receivedRoomName"
				, System.Text.Encoding.UTF8.GetBytes(PhotonNetwork.room.name), true);
		}
	}
	
	/// <summary>
	/// Photon callback when another player enters the room; from here the session counts as
	/// multiplayer.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		_isMultiplayerEnabled = true;
	}
	
	/// <summary>
	/// Photon callback when a player leaves the room. JoinRoom turns off Photon's automatic
	/// cleanup, so this method removes the leaver's RPCs and objects itself and destroys every
	/// non-local PlayerWarrior along with its network controller.
	/// </summary>
	private void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if(!Instance._isPhotonEnabled)
		{
			return;
		}
		
		LoadLevelSuccessPlayerList.Remove(player);
		Logger.log(LOG_TYPE.NetworkDebug, "Clean up after player " + player);
		PhotonNetwork.RemoveRPCs(player);
		PhotonNetwork.DestroyPlayerObjects(player);
		
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		
		foreach (GameObject p in players)
		{
			PlayerWarrior pw = p.GetComponent<PlayerWarrior>();
			
			if(pw && !pw.IsMine)
			{
				GameManager.Instance.DestoryObject(pw.Networkcontroller.gameObject);
				pw.Networkcontroller = null;
				GameManager.Instance.DestoryObject(p);
			}
		}
		
		// Only reacts while a multiplayer game is active. Actor ID 1 is treated as the host, whose
		// loss ends the game through a popup; any other loss shows a message only during combat.
		// Either branch clears IsMultiplayerEnabled, except when that non-combat early return is
		// taken.
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay  && IsMultiplayerEnabled)
		{
			if(player.ID == 1)
			{
				string errMsg = LanguageTextManager.GetString("IDS_POPUP_DISCONNECTED_WITH_HOST");
				ButtonConfig buttonConfig = new ButtonConfig();
				buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
				buttonConfig.script = this;
				buttonConfig._method = "OnHandleDisconnected";
				
				GameManager.Instance.ShowStateMessagePopup(errMsg, buttonConfig);
				isDisconnectedShown = true;
			}
			else
			{
				if(GameManager.Instance.CurrentState != GameManager.State.COMBAT)
				{
					// Outside combat a non-host leaving shows nothing and leaves
					// IsMultiplayerEnabled as it was.
					return;
				}
				
				string msg = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), 
				                           LanguageTextManager.GetString("IDS_YOUR_FRIEND"));
				
				MessageController.Instance.AddMessage(msg, MessageController.Instance.SHOW_INTERVAL, true);				
			}				

			IsMultiplayerEnabled = false;
		}	
	}
		
	/// <summary>
	/// Closes the state popup and restores normal time scale.
	/// </summary>
	private void ResumeAfterLostPlayer()
	{
		StateMessagePopupManager.Instance.Close();
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Reached from the popup Close buttons, which name it by string, and from Escape in
	/// UpdateInput. It stops the room watchdog, closes popups and returns the player to the Game
	/// Center lobby or home, depending on the current state and the Game Center connection.
	/// </summary>
	private void OnHandleDisconnected()
	{
		// Stopping by string only affects coroutines started by string, which is how LaunchServer
		// and JoinRoom start TestGoToRoomTimeOut.
		StopCoroutine("TestGoToRoomTimeOut");
		
		_isShowDisconnectMsg = false;
		isDisconnectedShown = false;
		
		StateMessagePopupManager.Instance.Close();
		
		PopupManager.Instance.Close();
		
		if(GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			// In combat without the summary showing, the mission is ended as failed; with the
			// summary up, the player leaves to a lobby instead.
			if(!MultiSummaryController.Instance.IsShowing)
			{
				CombatController.Instance.MissionFinished(false, false);
			}
			else //show multiplayer summary
			{
				if(GameCenterMultiplayerManager.IsConnneted)
				{
					HomeUIController.Instance.DoToGCLobby();
				}
				else
				{
					HomeUIController.Instance.GoToHome();
				}
			}
		}
		else
		if(GameManager.Instance.CurrentState == GameManager.State.HOME)
		{
			if(GameCenterMultiplayerManager.IsConnneted)
			{
				HomeUIController.Instance.DoToGCLobby();
			}
			else
			{
				HomeUIController.Instance.GoToHome();
			}
		}
	}

	/// <summary>
	/// Photon callback after creating or joining a room. It stops the room watchdog, publishes
	/// player properties, resets the level prefix to -1 and opens the room screen.
	/// </summary>
	private void OnJoinedRoom()
	{
		StopCoroutine("TestGoToRoomTimeOut");
		
		StateMessagePopupManager.Instance.Close();
		
		_isMultiplayerEnabled = true;
		Logger.log(LOG_TYPE.NetworkDebug, "Connected to server");

		SetPlayerInfo();
		PhotonNetwork.SetLevelPrefix(-1);
		HomeUIController.Instance.GoToRoom();
		RoomController.Instance.Show();
		// The master client created the room and stays unconnected here; only a joining client
		// marks itself connected, which hides the debug room list.
		if(!PhotonNetwork.isMasterClient)
		{
			_isConnected = true;
		}
	}
	
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
	}
	
	/// <summary>
	/// Unity-networking callback for a failed connect; only clears the multiplayer flag and logs.
	/// </summary>
	private void OnFailedToConnect(NetworkConnectionError error)
	{
		_isMultiplayerEnabled = false;
		Logger.log(LOG_TYPE.NetworkDebug, "Could not connect to server: " + error);
	}
	
	//EventHandler
	private void OnPhotonCreateRoomFailed()
	{
		// Photon callback when room creation fails; resets the role and shows a popup whose Close
		// button calls PopupManager.Close.
		_isServer = false;
		_isMultiplayerEnabled = false;
		string message = LanguageTextManager.GetString("IDS_MULTI_FAILED_CREATE_GAME");
		string close = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		
		PopupManager.Instance.ShowGeneralPopup(message, close, PopupManager.Instance, "Close");	
	}	
	
	/// <summary>
	/// Photon callback on losing the connection; does nothing when Photon is disabled, and shows a
	/// popup only in multiplayer mode while IsShowDisconnectMsg is true.
	/// </summary>
	private void OnDisconnectedFromPhoton()
	{
		if(!Instance.IsPhotonEnabled)
		{
			return;
		}
		
		_isMultiplayerEnabled = false;
		
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			if(!IsShowDisconnectMsg)
			{
				return;
			}
			
			if(StateMessagePopupManager.Instance)
			{
				StateMessagePopupManager.Instance.Close();
			}
			
			if(IsShowDisconnectMsg)
			{
				string errMsg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
				
				ButtonConfig buttonConfig = new ButtonConfig();
				buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
				buttonConfig.script = this;
				buttonConfig._method = "OnHandleDisconnected";
				
				GameManager.Instance.ShowStateMessagePopup(errMsg, buttonConfig);
			}
		}
	}
	
	private void OnFailedToConnectToPhoton()
	{
		// Photon callback when the initial connect fails; resets the role and shows a popup with a
		// Close button bound to OnHandleDisconnected.
		StateMessagePopupManager.Instance.Close();
		
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		ButtonConfig buttonConfigRetry = new ButtonConfig();
		buttonConfigRetry._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
		buttonConfigRetry.script = this;
		buttonConfigRetry._method = "Retry";
		
		ButtonConfig buttonConfigClose = new ButtonConfig();
		buttonConfigClose._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		buttonConfigClose.script = this;
		buttonConfigClose._method = "OnHandleDisconnected";

		// Clearing the flag makes OnDisconnectedFromPhoton skip its own popup, so this one is the
		// only error shown.
		IsShowDisconnectMsg = false;
		GameManager.Instance.ShowStateMessagePopup(LanguageTextManager.GetString("IDS_MULTI_CANNOT_CONNECT_TO_SERVER"),buttonConfigClose); 
	}
	
	/// <summary>
	/// Photon callback for a failed JoinRoom; the popup's button returns to the room lobby, or to
	/// the Game Center lobby in invite mode.
	/// </summary>
	private void OnPhotonJoinRoomFailed()
	{
		StopCoroutine("TestGoToRoomTimeOut");
		StateMessagePopupManager.Instance.Close();

		string message = LanguageTextManager.GetString("IDS_MULTI_FAILED_JOIN_GAME");
		string close = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		
		if(_multiConnMode != MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			PopupManager.Instance.ShowGeneralPopup(message, close, RoomController.Instance, "BackToLobby");	
		}
		else
		{
			PopupManager.Instance.ShowGeneralPopup(message, close, HomeUIController.Instance, "DoToGCLobby");	
		}		
	}
	
	/// <summary>
	/// Also called directly by JoinRandomRoom when the room list is empty.
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		StateMessagePopupManager.Instance.Close();
		
		string message = LanguageTextManager.GetString("IDS_MULTI_FAILED_QUICK_JOIN_GAME");
		string close = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		
		PopupManager.Instance.ShowGeneralPopup(message, close, RoomController.Instance, "BackToLobby");					
	}
	
	/// <summary>
	/// Closes both popup layers and goes back to the main menu.
	/// </summary>
	private void CancelReconnect()
	{
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		
		LobbyController.Instance.BackToMainMenu();
	}

	/// <summary>
	/// Runs at the end of OnRPCNetworkLoadedLevel. It hides the debug panel and enters combat; if
	/// combat is already the state, the second GotoState argument requests a reload.
	/// </summary>
	private void OnNetworkLoadedLevel()
	{
		_isShowDebugInfo = false;
		_isConnected = true;
		if(GameManager.Instance.CurrentState != GameManager.State.COMBAT)
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
		else
		{	//already in combat, means reconnect
			GameManager.Instance.GotoState(GameManager.State.COMBAT,true);	//reload
		}
	}

	/// <summary>
	/// Joins the room stored in roomName; the guid argument is not used.
	/// </summary>
	public void TryConnect(string guid)
	{
		Logger.log(LOG_TYPE.NetworkDebug, "Try to Connect Server2");
		PhotonNetwork.JoinRoom(roomName);
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// Escape closes the host-lost popup the same way its button does, but only while
	/// isDisconnectedShown is set.
	/// </summary>
	void UpdateInput()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(isDisconnectedShown)
			{
				OnHandleDisconnected();
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Does nothing until a PopupManager exists, since each branch below uses it.
		if(!PopupManager.Instance)
		{
			return;
		}
		
		UpdateInput();
		
		// While not connected, Disconnecting only adds to the timer, which DoConnectToServer
		// polls. Connecting reshows the "connecting" popup every frame until CONNECTING_TIME_OUT
		// passes. Disconnected resets the timer and closes the popup.
		if(!PhotonNetwork.connected)
		{
			if(PhotonNetwork.connectionState == ConnectionState.Disconnecting)
			{
				timeElapsedConnecting += Time.deltaTime;
			}			
			else
			if(PhotonNetwork.connectionState == ConnectionState.Connecting)
			{
				timeElapsedConnecting += Time.deltaTime;
				// With the default 15 s the popup is closed and reopened each frame for 15 s;
				// after that the timeout popup opens and the counter restarts at 0.
				if(timeElapsedConnecting < CONNECTING_TIME_OUT)
				{
					PopupManager.Instance.Close();
					string message = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
					PopupManager.Instance.ShowTextPopup(message);
					_isShowPopUp = true;
				}
				else
				{
					PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"), 
					                  	LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
					timeElapsedConnecting = 0;
				}
			}
			else
			if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
			{
				timeElapsedConnecting = 0;
				
				if(_isShowPopUp)
				{
					PopupManager.Instance.Close();
					_isShowPopUp = false;
				}
			}					
		}
		else
		{
			// Once connected, the connecting popup opened here or by ConnectToPhotonCloudServer is
			// closed a single time.
			if(_isShowPopUp)
			{
				PopupManager.Instance.Close();
				
				_isShowPopUp = false;
			}	
		}
	}

	/// <summary>
	/// Creates a two-player room named after the local nickname. On the Unity path it first starts
	/// a native server and uses NAT when no public address is available. It then shows a "creating
	/// room" popup and starts the watchdog; the outcome arrives via OnCreatedRoom or
	/// OnPhotonCreateRoomFailed.
	/// </summary>
	public void LaunchServer()
	{
		if(!IsPhotonEnabled)
		{//unity native
			_useNat = !Network.HavePublicAddress();
			Logger.log(LOG_TYPE.NetworkDebug, "Try to Start Server" + _useNat);
			Network.maxConnections = 2;
			Network.InitializeServer(2, PORT, _useNat);
		}
		
		SetRoomInfo();
		// SetRoomInfo just wrote three keys, so the array has length 3 and indexes 0 to 2 are
		// valid.
		string[] roomNamePropertiesToShow = new string[_roomInfo.Count];		
		roomNamePropertiesToShow[0] = RoomCustomPropertiesType.LevelID.ToString();
		roomNamePropertiesToShow[1] = RoomCustomPropertiesType.PLAYER_LV.ToString();
		roomNamePropertiesToShow[2] = RoomCustomPropertiesType.Title.ToString();
		bool isShowInLobby = true;
		
		// Game Center invites send the room name directly to the guest (see OnCreatedRoom), so the
		// room is kept out of the public list.
		if(_multiConnMode == MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			isShowInLobby = false;
		}
		
		// Arguments are: name, visible in lobby, open, maximum 2 players, custom properties, and
		// the property keys shown in the lobby.
		PhotonNetwork.CreateRoom(NickName, isShowInLobby, true, 
		                         2
		                         , _roomInfo, roomNamePropertiesToShow);	
		
		string message = LanguageTextManager.GetString("IDS_MASSAGE_CREATING_ROOM");
		GameManager.Instance.ShowStateMessagePopup(message, null);
		StartCoroutine("TestGoToRoomTimeOut");
	}
	
	/// <summary>
	/// Unlike LeaveRoom, this drops the whole Photon connection, which leads to
	/// OnDisconnectedFromPhoton.
	/// </summary>
	public void Disconnect()
	{
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		if(PhotonNetwork.connected)
		{
			// A prefix of -1 takes the client out of any level prefix set by
			// OnRPCNetworkLoadedLevel.
			PhotonNetwork.SetLevelPrefix(-1);
		}	
		PhotonNetwork.Disconnect();
	}
	
	public void LeaveRoom()
	{
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		if(PhotonNetwork.connected)
		{
			PhotonNetwork.SetLevelPrefix(-1);
		}
		
		// LeaveRoom is only called when a room exists.
		if(PhotonNetwork.room != null)
		{
			PhotonNetwork.LeaveRoom();	
		}		
	}
	
	/// <summary>
	/// Starts joining a named room and shows a "joining" popup until OnJoinedRoom or
	/// OnPhotonJoinRoomFailed closes it. The Unity path also connects by guid before the Photon
	/// join call.
	/// </summary>
	public void JoinRoom(string roomName, string guid)
	{
		Debug.Log("Join Room = " + roomName + ", guid = " + guid);
		// With automatic cleanup off, a leaving player's objects stay until
		// OnPhotonPlayerDisconnected removes them.
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		if(!IsPhotonEnabled)
		{
			Network.Connect(guid);
		}
		
		PhotonNetwork.JoinRoom(roomName);
		string message = LanguageTextManager.GetString("IDS_JOINING_ROOM");
		GameManager.Instance.ShowStateMessagePopup(message, null);
		StartCoroutine("TestGoToRoomTimeOut");
	}
	
	/// <summary>
	/// Picks a room from the lobby list at random; Random.Range with ints excludes the top, so a
	/// list of 3 gives an index from 0 to 2.
	/// </summary>
	public void JoinRandomRoom()
	{
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		IList<RoomInfo> roomsInfo = LobbyController.Instance._roomCardListController.RoomsInfo;
		
		if(roomsInfo.Count <= 0)
		{
			OnPhotonRandomJoinFailed();
			return;
		}
		
		int randomValue = Random.Range(0, roomsInfo.Count);
		string guid = RoomCustomPropertiesType.GUID.ToString();
		JoinRoom(roomsInfo[randomValue].name, string.Empty);
	}
	
	/// <summary>
	/// Closes popups and starts a new connect to the configured Photon server.
	/// </summary>
	void Retry()
	{
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		
		ConnectToPhotonCloudServer();

		string nickName = Instance.NickName;
		Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + nickName);
	}	
	
	/// <summary>
	/// Shows a state popup with one button that calls the named method on this component, such as
	/// "OnHandleDisconnected".
	/// </summary>
	public void PopUpErrorMessage(string errMsg, string buttonName, string invokeMethodName)
	{
		string message = errMsg;
		ButtonConfig buttonConfig = new ButtonConfig();
		buttonConfig._text = buttonName;
		buttonConfig.script = this;
		buttonConfig._method = invokeMethodName;
		GameManager.Instance.ShowStateMessagePopup(message, buttonConfig);
	}
	
	/// <summary>
	/// Waits, polling every 0.2 s, for an earlier disconnect to finish. It gives up with a timeout
	/// popup once the time counted by Update passes CONNECTING_TIME_OUT, then connects only from a
	/// fully Disconnected state.
	/// </summary>
	IEnumerator DoConnectToServer(string serverAddress)
	{
		while (PhotonNetwork.connectionState == ConnectionState.Disconnecting)
		{
			ConsoleManager.Instance.OutputToConsole("Connecting time elapsed = " + timeElapsedConnecting, EW_OUTPUT_TYPE.NETWORK);
			
			if(timeElapsedConnecting > CONNECTING_TIME_OUT)
			{
				PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"), 
				                  LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
				
				timeElapsedConnecting = 0;
				yield break;
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		// Any state other than Disconnected, such as an existing connection, ends the coroutine
		// without connecting.
		if(PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			yield break;
		}

		if(!PhotonNetwork.connected)
		{
			string gameVersion = string.Empty;
			int port = PhotonNetwork.PhotonServerSettings.ServerPort;
			string appID = PhotonNetwork.PhotonServerSettings.AppID;
			
			// Photon keeps clients with different version strings apart. Stage builds share one
			// version, pure Photon mode adds the device level (live version + "_" + level), and
			// invite mode uses the bare live version.
			if(AppManager._isStageBuild)
			{
				gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_STAGE;
			}
			else
			if(_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
			{
				gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE + "_" + GameManager.Instance.DeviceLevel;
			}
			else
			{
				gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE;
			}
			
			PhotonNetwork.Connect(serverAddress, port
			                      , appID
			                      , gameVersion);
			
			string nickName = Instance.NickName;
			Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + nickName);
		}	
	}	
	
	/// <summary>
	/// Frame-time total used by TestGoToRoomTimeOut, reset each time it starts.
	/// </summary>
	private float _testGoToRoomTimeElapsed;
	/// <summary>
	/// Watchdog for room create and join. It adds frame time until the total exceeds
	/// CONNECTING_TIME_OUT, then replaces the state popup with a timeout popup. Callers must stop
	/// it by its string name once the room step resolves.
	/// </summary>
	public IEnumerator TestGoToRoomTimeOut() 
	{
		_testGoToRoomTimeElapsed = 0;
		
		while(_testGoToRoomTimeElapsed <= CONNECTING_TIME_OUT)
		{
			_testGoToRoomTimeElapsed += Time.deltaTime;
			yield return null;
		}
		
		StateMessagePopupManager.Instance.Close();		
		PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"), 
		                  LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
	}

	/// <summary>
	/// Returns the saved region's Photon address by indexing the constant address table with the
	/// stored area ID, or an empty string when no region was saved.
	/// </summary>
	public string GetStoragedServerAddress()
	{
		if(GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			int serverAreaId = GameManager.Instance.PlayerProfile.ServerAreaId;
			return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[serverAreaId];
		}
		else
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Uses whatever address is in the Photon settings, which the OnGUI region buttons may have
	/// changed.
	/// </summary>
	public void ConnectToPhotonCloudServer()
	{
		string serverAddress = PhotonNetwork.PhotonServerSettings.ServerAddress;
		ConnectToPhotonCloudServer(serverAddress);
	}
	
	/// <summary>
	/// True while a "connecting" text popup from this class is open; Update closes it once the
	/// connection settles.
	/// </summary>
	private bool _isShowPopUp = false;
	/// <summary>
	/// Resets the role, opens the connecting popup and zeroes the shared timer before starting
	/// DoConnectToServer, so a previous attempt's elapsed time does not count.
	/// </summary>
	public void ConnectToPhotonCloudServer(string serverAddress)
	{
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		PopupManager.Instance.Close();
		
		string message = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
		PopupManager.Instance.ShowTextPopup(message);	
		_isShowPopUp = true;
		timeElapsedConnecting = 0;
		
		StartCoroutine(DoConnectToServer(serverAddress));
	}

	/// <summary>
	/// The level's bullet seed comes from time since start and is sent with the stage ID.
	/// AllBuffered runs the RPC on every peer, including the sender, and also on peers that join
	/// later, so all of them load the same stage with the same seed.
	/// </summary>
	public void StartLevel()
	{
		CombatController.BULLET_RANDOM_SEED = Time.realtimeSinceStartup;
		
		if(NetworkManager.Instance.IsPhotonEnabled)
		{
			NetworkManager.Instance.PhotonView.RPC("OnRPCNetworkLoadedLevel", PhotonTargets.AllBuffered
				, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
		}
		else
		{
			NetworkManager.Instance.networkView.RPC("OnRPCNetworkLoadedLevel", RPCMode.AllBuffered
				, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
		}		
	}

	/// <summary>
	/// Rejects an empty stage ID, or one whose fourth '_'-separated field is not an integer. For
	/// "a_b_c_7" the prefix is 7 and "b" is logged as the level. It then clears the load lists,
	/// records the room size, switches the level prefix and enters combat.
	/// </summary>
	[RPC]
	private void OnRPCNetworkLoadedLevel(string stageID, float bullet_random_seed)
	{
		if(string.IsNullOrEmpty(stageID))
		{
			Logger.log(LOG_TYPE.NetworkDebug, "Ignoring empty stage id");
			return;
		}
		
		char splitChar = '_';
		string[] strList = stageID.Split(splitChar);
		int levelPrefix;
		if(strList.Length < 4 || !int.TryParse(strList[3], out levelPrefix))
		{
			Logger.log(LOG_TYPE.NetworkDebug, "Ignoring malformed stage id " + stageID);
			return;
		}
		
		_loadLevelSuccessPlayerList_Unity.Clear();
		_loadLevelSuccessPlayerList.Clear();
		
		if(Instance._isPhotonEnabled)
		{
			// Photon's player list includes the local player; the Unity path adds 1 to the
			// connection count for the same reason.
			_playerCountStartLevel = PhotonNetwork.playerList.Length;
		}
		else
		{
			_playerCountStartLevel = Network.connections.Length + 1;
		}
		
		GameManager.Instance.SelectedStageId = stageID;
		Logger.log(LOG_TYPE.NetworkDebug,"Loading level " + strList[1] + " with prefix " + levelPrefix);
		lastLevelPrefix = levelPrefix;
		Logger.log(LOG_TYPE.NetworkDebug, "lastLevelPrefix = " + lastLevelPrefix);
		
		// Incoming dispatch and outgoing sends on group 0 are paused around the prefix change, so
		// no message is handled or sent while the prefix is being switched.
		TransferDataEnabled(false);
		PhotonNetwork.SetLevelPrefix(levelPrefix);
		TransferDataEnabled(true);	//resume
		
		OnNetworkLoadedLevel();
	}

	/// <summary>
	/// Each peer's load-finished RPC adds its sender; List.Add keeps repeats, so a peer that
	/// reports twice appears twice.
	/// </summary>
	[RPC]
	private void OnRPCLoadLevelFinish(bool isSuccess, PhotonMessageInfo info)
	{
		_loadLevelSuccessPlayerList.Add(info.sender);
	}

	[RPC]
	private void OnRPCLoadLevelFinishUnity(bool isSuccess, NetworkMessageInfo info)
	{
		Debug.Log("OnRPCLoadLevelFinishUnity ....");
		
		_loadLevelSuccessPlayerList_Unity.Add(info.sender);
	}
	
	public void TransferDataEnabled(bool isEnable)
	{
		if(IsPhotonEnabled)
		{
	        PhotonNetwork.isMessageQueueRunning = isEnable;
			PhotonNetwork.SetSendingEnabled(0,isEnable);
		}
		else
		{
	        Network.isMessageQueueRunning = isEnable;
			Network.SetSendingEnabled(0,isEnable);
		}
	}
	
	/**
	 * 
	 * do same thing while instance 
	 */	
	[RPC]
	private void OnRPCNetworkInstanceObjectByPhoton(PhotonViewID reliable_ID, 
	                                                PhotonViewID UnReliable_ID, PhotonViewID RPC_ID, 
	                                                string prefabName, Vector3 position, 
													Quaternion rotation, PhotonMessageInfo info)
	{	
		// Remote half of BindNetworkComponent on the Photon path. It matches the prefab name
		// against the player names, where index 1 means the single player prefab and any other
		// match means the dual prefab. Anything else is taken from the enemy pool. It then binds a
		// pooled sync component with the sender's three view IDs, so both sides share the same
		// views.
		GameObject prefabRef = null;
		GameObject prefab = null;
		bool isPlayer = false;
		
		for(int i=0; i<CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if(prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{//player
				if(i == 1) {
					prefabRef = CombatController.Instance.PlayerPrefab;
				} else {
					prefabRef = CombatController.Instance.PlayerDualPrefab;
				}
				prefab = GameManager.Instance.InstanceObjectLocal(prefabRef, position, rotation);
				isPlayer = true;
				break;
			}
		}
		
		if(!isPlayer)
		{//enemy
			bool isBossBullet = false;
			prefabRef = CombatController.Instance.GetEnemyPrefabByName(prefabName, out isBossBullet);
			prefab = GameObjectPool.Instance.AcquireLocal(prefabRef, position, rotation);
		}

		IObjectEW objScriptRef = prefab.GetComponent<IObjectEW>();
		GameObject networkSyncPrefab = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab
			, Vector3.zero, Quaternion.identity);

		NetworkComponentController ncc = networkSyncPrefab.GetComponent<NetworkComponentController>();
		// The Photon path keeps the Unity sync part inactive; only the Photon views are bound
		// below.
		ncc._networkSyncCom.gameObject.SetActiveRecursively(false);
		ncc.BindNetworkViewByPhoton(objScriptRef as IObjectEW, reliable_ID,UnReliable_ID,RPC_ID);
		
		// Enemies are scaled in arena levels and registered with the combat controller so local
		// combat logic sees them.
		if(objScriptRef.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
		{
    		if(CombatController.Instance.IsArenaLevel())
			{
				prefab.transform.localScale *= CombatController.EnemyCommonScaleFactor;
			}
	  		CombatController.Instance.Enemys.Add(objScriptRef as ActionController);
    	}
	}
	
	/// <summary>
	/// Unity-networking counterpart of the Photon instancing RPC. It passes the boss-bullet flag to
	/// the pool, activates the Unity sync part, and does not apply the arena scale.
	/// </summary>
	[RPC]
	private void OnRPCNetworkInstanceObjectByUnity(NetworkViewID reliable_ID, 
	                                                NetworkViewID UnReliable_ID, NetworkViewID RPC_ID, 
	                                                string prefabName, Vector3 position, 
													Quaternion rotation, NetworkMessageInfo info)
	{
		GameObject prefabRef = null;
		GameObject prefab = null;
		bool isPlayer = false;
		
		for(int i=0; i<CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if(prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{//player
				if(i == 1) {
					prefabRef = CombatController.Instance.PlayerPrefab;
				} else {
					prefabRef = CombatController.Instance.PlayerDualPrefab;
				}
				prefab = GameManager.Instance.InstanceObjectLocal(prefabRef, position, rotation);
				isPlayer = true;
				break;
			}
		}
		
		if(!isPlayer)
		{//enemy
			bool isBossBullet = false;
			prefabRef = CombatController.Instance.GetEnemyPrefabByName(prefabName, out isBossBullet);
			prefab = GameObjectPool.Instance.AcquireLocal(prefabRef, position, rotation, isBossBullet);
		}
		
		IObjectEW objScriptRef = prefab.GetComponent<IObjectEW>();
		GameObject networkSyncPrefab = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab
			, Vector3.zero, Quaternion.identity);
		NetworkComponentController ncc = networkSyncPrefab.GetComponent<NetworkComponentController>();
		ncc._networkSyncCom.gameObject.SetActiveRecursively(true);
		ncc.BindNetworkViewByUnity(objScriptRef as IObjectEW, reliable_ID,UnReliable_ID,RPC_ID);
		
		if(objScriptRef.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
		{
	  		CombatController.Instance.Enemys.Add(objScriptRef as ActionController);
	  	}
	}

	/// <summary>
	/// Unity-networking callback after InitializeServer; with NAT in use, writes the GUID and local
	/// address that clients need to the console.
	/// </summary>
	private void OnServerInitialized()
	{
		if(_isServer && _useNat)
		{
	        string message = "==> GUID is " + Network.player.guid + ". Use this on clients to connect with NAT punchthrough.";
	        
	        message += "\n==> Local IP/port is " + Network.player.ipAddress + "/" + Network.player.port + ". Use this on clients to connect directly.";
			ConsoleManager.Instance.OutputToConsole(message, EW_OUTPUT_TYPE.NETWORK);
	    }
	}

	/// <summary>
	/// Unity-networking callback on the client once connected; enables multiplayer.
	/// </summary>
	private void OnConnectedToServer()
	{
		_isMultiplayerEnabled = true;
		ConsoleManager.Instance.OutputToConsole("Connected to server", EW_OUTPUT_TYPE.NETWORK);
	}

	/// <summary>
	/// Gives a locally created object network views and tells the other peers to create a matching
	/// object. It reuses the object's existing network controller or takes one from the pool. On
	/// Photon, existing view IDs are kept only when all three views have an owner; otherwise three
	/// new IDs are allocated. The Unity path always allocates three new IDs.
	/// </summary>
	public void BindNetworkComponent(GameObject observer,string observerPrefabName
	                                 , Vector3 position, Quaternion rotation)
	{
		if(IsPhotonEnabled)
		{
			IObjectEW objScriptRef = observer.GetComponent<IObjectEW>();
			PhotonViewID viewIDReliable = null;
			PhotonViewID viewIDUnreliable = null;
			PhotonViewID viewIDRPC = null;
			
			if(objScriptRef.Networkcontroller == null)
			{
				GameObject networkSyncPrefab = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab
					, Vector3.zero, Quaternion.identity);
				NetworkComponentController ncc = networkSyncPrefab.GetComponent<NetworkComponentController>();
				ncc._networkSyncCom.gameObject.SetActiveRecursively(false);

				if(ncc._thisPhotonViewUnreliable.owner == null 
				   || ncc._thisPhotonViewReliable.owner == null
				   || ncc._thisPhotonViewRPC.owner == null)
				{
					viewIDReliable = PhotonNetwork.AllocateViewID();
					viewIDUnreliable = PhotonNetwork.AllocateViewID();
					viewIDRPC = PhotonNetwork.AllocateViewID();
				}
				else
				{
					viewIDReliable = ncc._thisPhotonViewReliable.viewID;
					viewIDUnreliable = ncc._thisPhotonViewUnreliable.viewID;
					viewIDRPC = ncc._thisPhotonViewRPC.viewID;
				}

				ncc.BindNetworkViewByPhoton(objScriptRef as IObjectEW, viewIDReliable, viewIDUnreliable, viewIDRPC);
			}
			else
			{
				objScriptRef.Networkcontroller._networkSyncCom.gameObject.SetActiveRecursively(false);		
				
				if(objScriptRef.Networkcontroller._thisPhotonViewUnreliable.owner == null 
				   || objScriptRef.Networkcontroller._thisPhotonViewReliable.owner == null
				   || objScriptRef.Networkcontroller._thisPhotonViewRPC.owner == null)
				{
					viewIDReliable = PhotonNetwork.AllocateViewID();
					viewIDUnreliable = PhotonNetwork.AllocateViewID();
					viewIDRPC = PhotonNetwork.AllocateViewID();						
				}
				else
				{
					viewIDReliable = objScriptRef.Networkcontroller._thisPhotonViewReliable.viewID;
					viewIDUnreliable = objScriptRef.Networkcontroller._thisPhotonViewUnreliable.viewID;
					viewIDRPC = objScriptRef.Networkcontroller._thisPhotonViewRPC.viewID;
				}
				
				objScriptRef.Networkcontroller.BindNetworkViewByPhoton(objScriptRef as IObjectEW, viewIDReliable, viewIDUnreliable, viewIDRPC);
			}

			// Sent to Others only, because this peer already has the object; each receiver runs
			// OnRPCNetworkInstanceObjectByPhoton with the same IDs, name and pose.
			NetworkManager.Instance.PhotonView.RPC("OnRPCNetworkInstanceObjectByPhoton", PhotonTargets.Others
				, viewIDReliable, viewIDUnreliable, viewIDRPC
				, observerPrefabName
				, position, rotation);	
		}
		else
		{
			NetworkViewID viewIDReliable = Network.AllocateViewID();
			NetworkViewID viewIDUnreliable = Network.AllocateViewID();
			NetworkViewID viewIDRPC = Network.AllocateViewID();
			
			IObjectEW objScriptRef = observer.GetComponent<IObjectEW>();
			
			if(objScriptRef.Networkcontroller == null)
			{
				GameObject networkSyncPrefab = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab
					, Vector3.zero, Quaternion.identity);
				NetworkComponentController ncc = networkSyncPrefab.GetComponent<NetworkComponentController>();
				ncc._photonSyncCom.gameObject.SetActiveRecursively(false);
				ncc.BindNetworkViewByUnity(objScriptRef as IObjectEW, viewIDReliable, viewIDUnreliable, viewIDRPC);
			}
			else
			{
				objScriptRef.Networkcontroller._photonSyncCom.gameObject.SetActiveRecursively(false);
				objScriptRef.Networkcontroller.BindNetworkViewByUnity(objScriptRef as IObjectEW, viewIDReliable, viewIDUnreliable, viewIDRPC);
			}
			
			// Same hand-off on Unity networking; receivers run OnRPCNetworkInstanceObjectByUnity.
			NetworkManager.Instance.networkView.RPC("OnRPCNetworkInstanceObjectByUnity", RPCMode.Others
				, viewIDReliable, viewIDUnreliable, viewIDRPC
				, observerPrefabName
				, position, rotation);
		}
	}

	/// <summary>
	/// Runs Unity's connection test and restarts itself every 0.2 s until doneTesting is set,
	/// leaving _useNat as the verdict. Undetermined clears doneTesting, so it keeps polling. Cases
	/// that leave doneTesting alone, such as PublicIPNoServerStarted, repeat while it is still
	/// false.
	/// </summary>
	public System.Collections.IEnumerator DoTestConnection()
	{
		connectionTestResult = Network.TestConnection();
		
		switch (connectionTestResult)
		{
			case ConnectionTesterStatus.Error:
	            testMessage = "Problem determining NAT capabilities";
	            doneTesting = true;
	            break;
			
			case ConnectionTesterStatus.Undetermined:
				testMessage = "Undetermined NAT capabilities";
	            doneTesting = false;
	            break;
			
			case ConnectionTesterStatus.PublicIPIsConnectable:
				testMessage = "Directly connectable public IP address.";
	            _useNat = false;
	            doneTesting = true;
	            break;
			
			// This case is a bit special as we now need to check if we can 
	        // circumvent the blocking by using NAT punchthrough
			case ConnectionTesterStatus.PublicIPPortBlocked:
	            testMessage = "Non-connectable public IP address (port " + PORT + " blocked), running a server is impossible.";
	            _useNat = false;
	            // NAT device seems to suport UPNP, another test is in order:
	            if (!probingPublicIP)
	            {
	                // First pass for a blocked port starts a NAT test and a 10 s deadline; later
	                // passes in this case give up once Time.time passes it, choosing NAT
	                // punchthrough.
	                connectionTestResult = Network.TestConnectionNAT();
	                probingPublicIP = true;
	                testStatus = "Testing if blocked public IP can be circumvented";
	                timer = Time.time + 10;
	            }
	            else if (Time.time > timer)
	            {
	                probingPublicIP = false;		// Only try once!!
	                _useNat = true;
	                doneTesting = true;
	            }
				break;
			
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.";
	            break;
			
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
				testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
	            _useNat = true;
	            doneTesting = true;
	            break;
			
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
	            _useNat = true;
	            doneTesting = true;
	            break;			
			
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				testMessage = "NAT punchthrough capable. Can connect to all servers and receive connections from all clients. Enabling NAT punchthrough functionality.";
	            _useNat = true;
	            doneTesting = true;
	            break;
	        default:
	            testMessage = "Error in test routine, got " + connectionTestResult;
				break;	
		}
		
		if (doneTesting)
		{
            if (_useNat)
                shouldEnableNatMessage = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
            else
                shouldEnableNatMessage = "NAT punchthrough not needed";

            testStatus = "Done testing";
			
			Debug.Log(testMessage);
			Debug.Log(testMessage);
			Debug.Log(shouldEnableNatMessage);
			Debug.Log(testStatus);
			
			// Closes the state popup once a verdict is reached.
			StateMessagePopupManager.Instance.Close();
		}
		else
		{
			Debug.Log("Try to get connection type ... ");
			yield return new WaitForSeconds(0.2f);
			// Waiting on the nested coroutine means the outer one finishes only when the innermost
			// test finishes.
			yield return StartCoroutine(DoTestConnection());
		}
	}	
	
	/// <summary>
	/// Reports whether two NAT types can connect: false only for port-restricted with symmetric in
	/// either order, or symmetric with symmetric; every other pair, including unknown types, gives
	/// true.
	/// </summary>
	public bool CanConnectTo(ConnectionTesterStatus type1, ConnectionTesterStatus type2)
    {

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
        {
            return false;
        }

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted)
        {
            return false;
        }

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
        {
            return false;
        }

        return true;

    }
}
