/*
 * Public room browser for pure Photon play. Show localises the labels, wires quick join, leaves
 * any room, clears the load list and starts the room card refresh, which Hide stops. Every exit
 * path calls Hide first. Update rewrites the online player count each frame. Create and quick join
 * both set PURE_PHOTON_MODE before handing control to stage select or to
 * NetworkManager.JoinRandomRoom.
 */
using UnityEngine;

public class LobbyController : MonoBehaviour
{
    private static LobbyController _instance = null;

    public static LobbyController Instance
    {
        get
        {
            // A destroyed instance is also treated as missing and looked up again.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(LobbyController)) as LobbyController;
            }
            
            return _instance;
        }
    }

    void OnDestroy()
	{
        _instance = null;
	}

    public RoomCardListController _roomCardListController;
    public SpriteText _message;
    public SpriteText _title;
    public SpriteText _playerCountOnline;
    public SpriteText _server;
    public SpriteText _createButtonText;
    public UIButton _quickJoinButton;

    // Page
    public void Show()
    {
        _createButtonText.Text = LanguageTextManager.GetString("IDS_BUTTON_CREATE");
        _title.Text = LanguageTextManager.GetString("IDS_LOBBY");
        // The IDS_CURRENT_SERVER format string receives the current server text as its first
        // argument.
        _server.Text = string.Format(LanguageTextManager.GetString("IDS_CURRENT_SERVER"), HomeUIController.Instance.ServerController.CurrentServerText);
        _quickJoinButton.Text = LanguageTextManager.GetString("IDS_QUICK_JOIN");
        // The button calls this by name, so the private RandomJoin is still reachable through it.
        _quickJoinButton.methodToInvoke = "RandomJoin";
        _quickJoinButton.scriptWithMethodToInvoke = this;

        NetworkManager.Instance.LeaveRoom();

        // Clean load lv status
        NetworkManager.Instance.LoadLevelSuccessPlayerList.Clear();

        _roomCardListController.StartUpdateRoomList();
    }
	

    public void Hide()
    {
		_roomCardListController.StopUpdateRoomList();
    }

    // Update is called once per frame
    void Update()
    {
        _playerCountOnline.Text = string.Format(LanguageTextManager.GetString("IDS_PLAYERS_ONLINE"), NetworkManager.Instance.PlayerCountOnline);
    }

    public void BackToMainMenu()
    {
        // Cancel special scene mode
        HomeUIController.Instance.isShowingMultiplayLobby = false;
        HomeUIController.Instance.isShowingTowerSelect = false;
        HomeUIController.Instance.isShowingStageSelect = false;
        HomeUIController.Instance.isShowingMultiplayerRoom = false;

		Hide();

		HomeUIController.Instance.GoToHome();
    }

    public void GoToCreateRoom()
    {
        // Hides the "goVip" element through AAds.Custom before leaving the lobby.
        AAds.Custom.Hide("goVip");

        Hide();

        RoomController.Instance.Clear();
        // The mode is set before stage select so the room created afterwards runs in pure Photon
        // mode.
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        HomeUIController.Instance.GoToStageSelect();        
    }

    private void RandomJoin()
    {
        AAds.Custom.Hide("goVip");

        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;

        // The room list refresh stops before the random join starts.
        Hide();
        NetworkManager.Instance.JoinRandomRoom();
    }
}
