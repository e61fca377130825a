// Multiplayer, played from the home screen of a returning player: the Photon lobby (server
// choice, room list, create, the room screen, leave), the Game Center invite lobby and a match
// started in a room. The Photon stand-in has no second machine: this player is alone in a room.
using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    // A returning player (tutorial finished) on the home screen.
    static void Home()
    {
        TestGame.Returning();
        TestGame.Wait(1);
    }

    // Multiplayer, then the first visit's server picker: the server, OK; the lobby connects.
    static void Lobby()
    {
        Home();
        TestGame.Do("tap _multiplayerBtn");
        TestGame.Do("tap ServerPanel/ServerList/ServerButton(Clone)/Button");
        TestGame.Do("tap ServerPanel/_okButton");
        TestGame.Wait(1);
    }

    // Create (in the lobby) or the Game Center lobby's create, then the first tower's first level.
    static void CreateRoom(string create)
    {
        TestGame.Do("tap " + create);
        TestGame.Do("tap Tower_tower_01/_selectButton");
        TestGame.Wait(2);
        TestGame.Do("tap _levelSelectButtons_0");
        TestGame.Wait(1);
    }

    static string Panel() { return TestGame.Find<HomeUIController>().GetComponent<UIPanelManager>().CurrentPanel.name; }

    static string S(string id) { return LanguageTextManager.GetString(id); }

    [Fact]
    public void LobbyCreatesListsShowsAndLeavesARoom()
    {
        Lobby();
        Assert.Equal("LobbyPanel", Panel());
        Assert.True(GameManager.Instance.PlayerProfile.ServerAreaHaveSelected);
        Assert.Equal(GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[0], PhotonNetwork.PhotonServerSettings.ServerAddress);
        Assert.True(PhotonNetwork.connected);
        LobbyController lobby = LobbyController.Instance;
        Assert.Equal(S("IDS_MASSAGE_NO_ROOM_LIST"), lobby._message.Text);

        CreateRoom("LobbyUI/CreateButton");
        Assert.Equal("RoomPanel", Panel());
        Assert.NotNull(PhotonNetwork.room);
        Assert.True(PhotonNetwork.isMasterClient);
        RoomController room = RoomController.Instance;
        string name = NetworkManager.Instance.GetPlayerNameFull(NetworkManager.Instance.NickName);
        Assert.Contains(name, room._roomNameText.Text);
        Assert.Equal(S("IDS_TOWER_01"), room._levelNameText.Text);
        Assert.Equal(name, room._playerListController._playerlist[0].GetComponent<PlayerCardBoxController>()._playerName.Text);
        Assert.Equal(S("IDS_WAITING"), room._playerListController._playerlist[1].GetComponent<PlayerCardBoxController>()._playerName.Text);

        // A lobby on the same server lists the room with its free seat (a new card clears itself
        // as it starts: the next timed refresh fills it).
        RoomCardListController list = lobby._roomCardListController;
        list.StartUpdateRoomList();
        TestGame.Wait(GameManager.Instance.LateGameConst.LOBBY_REFEASH_INTERVAL + 0.5f);
        Assert.Equal(PhotonNetwork.room.name, list.RoomsInfo.Single().name);
        RoomCardBoxController card = list.GetComponentsInChildren<RoomCardBoxController>().Single();
        Assert.Equal("1/2", card._membersInfo.Text);
        Assert.Equal(name, card._roomName.Text);
        Assert.Equal(S("IDS_TOWER_01"), card._levelName.Text);

        // Leaving closes the room the player was alone in: the lobby lists nothing.
        TestGame.Do("tap RoomUI/BackButton");
        TestGame.Wait(1);
        Assert.Equal("LobbyPanel", Panel());
        Assert.Null(PhotonNetwork.room);
        Assert.Empty(list.RoomsInfo);
        Assert.Equal(S("IDS_MASSAGE_NO_ROOM_LIST"), lobby._message.Text);
    }

    [Fact]
    public void GameCenterLobbyHostsAnInviteRoomHiddenFromTheLobby()
    {
        Lobby();
        TestGame.Do("tap LobbyUI/BackButton");
        // Game Center is not signed in: its button opens the invite lobby with this player hosting.
        HomeUIController.Instance.GoToGCLobby();
        TestGame.Wait(0.5f);
        Assert.Equal("GameCenterLobbyPanel", Panel());
        GameCenterLobbyController gc = GameCenterLobbyController.Instance;
        Assert.False(gc._createButton.IsHidden());
        Assert.True(gc._JoinButton.IsHidden());
        Assert.Equal(S("IDS_GAMECENTER_HOST_MASSAGE"), gc._message.Text);

        CreateRoom("GameCenterLobbyUI/_createButton");
        Assert.Equal("RoomPanel", Panel());
        Assert.False(PhotonNetwork.room.visible);
        Assert.Empty(PhotonNetwork.GetRoomList());
        Assert.True(RoomController.Instance._gcRoomNameText.renderer.enabled);

        // Back from the room leads to the invite lobby, and from there home, leaving the match.
        TestGame.Do("tap RoomUI/BackButton");
        TestGame.Wait(0.5f);
        Assert.Equal("GameCenterLobbyPanel", Panel());
        Assert.Null(PhotonNetwork.room);
        TestGame.Do("tap GameCenterLobbyUI/_backButton");
        Assert.Equal("HomePanel", Panel());
        Assert.Contains("GameCenterMultiplayerBinding.disconnectFromMatch", GameCenterMultiplayerBinding.Calls);
    }

    [Fact]
    public void GameCenterPeerMessagesSettleRolesAndTheGuestJoinsTheNamedRoom()
    {
        Lobby();
        TestGame.Do("tap LobbyUI/BackButton");
        GameObject receiver = TestGame.Find<GCReceiver>().gameObject;
        NetworkManager.Instance._isGCHost = true;
        // A guest's mode message: this side stays host and the invite lobby opens.
        receiver.SendMessage("receivedRemoteMode", System.Text.Encoding.UTF8.GetBytes("ClientMode,peer"));
        TestGame.Wait(0.5f);
        Assert.Equal("GameCenterLobbyPanel", Panel());
        Assert.True(NetworkManager.Instance._isGCHost);
        Assert.False(GameCenterLobbyController.Instance._createButton.IsHidden());

        // The peer takes the host's part: this side becomes the guest and waits for the room name.
        TestGame.Do("tap GameCenterLobbyUI/_SwitchHostButton");
        Assert.False(NetworkManager.Instance._isGCHost);
        Assert.True(GameCenterLobbyController.Instance._createButton.IsHidden());
        // The host's room name joins it by itself; a room that is gone fails to the invite lobby.
        receiver.SendMessage("receivedHostServerRegion", System.Text.Encoding.UTF8.GetBytes("127.0.0.1:5055"));
        receiver.SendMessage("receivedRoomName", System.Text.Encoding.UTF8.GetBytes("gone"));
        TestGame.Wait(2);
        Assert.False(GameCenterLobbyController.Instance.IsAutoJoinEnabled);
        Assert.True(PhotonNetwork.connected);
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(S("IDS_MULTI_FAILED_JOIN_GAME"), TestGame.Find<GeneralPopupControl>()._message.Text);
    }

    [Fact]
    public void RoomOnALevelThePlayerHasNotUnlockedIsNotListed()
    {
        Lobby();
        GameManager.Instance.SelectedStageId = "tower_02_level_01_normal";
        NetworkManager.Instance.LaunchServer();
        TestGame.Wait(0.5f);
        Assert.Equal("tower_02_level_01_normal", PhotonNetwork.room.customProperties["LevelID"]);
        RoomCardListController list = LobbyController.Instance._roomCardListController;
        list.StartUpdateRoomList();
        TestGame.Wait(0.5f);
        Assert.Empty(list.RoomsInfo);
        Assert.Equal(S("IDS_MASSAGE_NO_ROOM_LIST"), LobbyController.Instance._message.Text);
    }

    [Fact]
    public void MatchStartedInTheRoomRunsWithThisPlayerAsHost()
    {
        Lobby();
        CreateRoom("LobbyUI/CreateButton");
        // The host's start button (shown once the room is full: here the room never fills).
        RoomController.Instance.SendMessage("StartLevel");
        TestGame.Wait(2);
        // The level-load RPC reached every player in the room: this one, alone.
        Assert.Equal(GameManager.State.COMBAT, GameManager.Instance.CurrentState);
        Assert.Equal(GameManager.GameMode.Multiplay, GameManager.Instance.SelectedGameMode);
        Assert.Equal("tower_01_level_01_normal", GameManager.Instance.SelectedStageId);
        Assert.True(NetworkManager.Instance.IsMultiplayerEnabled && NetworkManager.Instance._isServer);
        Assert.Equal(1, GameManager.Instance.GetPlayerCount());

        // The host spawns the zombie bound to network views it owns; its setup came by RPC.
        CombatController cc = CombatController.Instance;
        ActionController zombie = Assert.Single(cc.Enemys);
        Assert.True(zombie.IsNetworkSyncEnabled && zombie.IsMine);
        Assert.Equal(200f, zombie.HitPoint);
        Assert.True(zombie.IsAlive);

        TestGame.Do("press ButtonInput/_button0");
        for (int i = 0; i < 40 && zombie.IsAlive; i++) TestGame.Wait(0.5f);
        TestGame.Do("release ButtonInput/_button0");
        Assert.False(zombie.IsAlive);
        // Once it has fallen the host's destroy RPC reaches its RPC view: it leaves the enemies.
        TestGame.Wait(5);
        Assert.Empty(cc.Enemys);
        Assert.Equal(1, cc.KillCount);
    }
}
