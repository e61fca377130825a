/*
 * Connects the Game Center matchmaking and peer-message events to the game's screens, and keeps a
 * small static hook for raw messages. Start subscribes every handler to static events, and the
 * object then lives across scene loads. When a match or peer connection appears, each side sends
 * its mode and player id. The receiver settles who hosts from that, closes the connecting popup
 * and opens the lobby. Later peer messages carry the room name, server region, status text and
 * host changes into the lobby controller, which decides whether the client joins on its own.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

#endregion

public class GameCenterMultiplayerEventListener : MonoBehaviour
{
    /// <summary>
    /// Mode tags that SendModeToRemotePlayer writes before the comma and wasReceivedRemoteMode
    /// compares after splitting, so both sides must use the same text.
    /// </summary>
    private const string HOST_MODE = "HostMode";
    private const string CLIENT_MODE = "ClientMode";

    private void Start()
    {
        // The handlers are attached to static events, so they keep firing for as long as this
        // object lives, whichever scene is loaded.
        GameCenterMultiplayerManager.matchmakerCancelled += matchmakerCancelled;
        GameCenterMultiplayerManager.matchmakerFoundMatch += matchmakerFoundMatch;
        GameCenterMultiplayerManager.matchmakerFailedEvent += matchmakerFailedEvent;
        GameCenterMultiplayerManager.friendRequestControllerFinished += friendRequestControllerFinished;
        GameCenterMultiplayerManager.playerConnected += playerConnected;
        GameCenterMultiplayerManager.playerDisconnected += playerDisconnected;
        GameCenterMultiplayerManager.playerConnectionFailed += playerConnectionFailed;
        GameCenterMultiplayerManager.inviteRequestWasReceived += inviteRequestWasReceived;
        GameCenterMultiplayerManager.playerBeganSpeaking += playerBeganSpeaking;
        GameCenterMultiplayerManager.playerStoppedSpeaking += playerStoppedSpeaking;

        // Match
        GameCenterMultiplayerManager.findMatchFailed += findMatchFailed;
        GameCenterMultiplayerManager.findMatchFinished += findMatchFinished;
        GameCenterMultiplayerManager.addPlayersToMatchFailed += addPlayersToMatchFailed;

        // Activity(Room)
        GameCenterMultiplayerManager.findActivityFailed += findActivityFailed;
        GameCenterMultiplayerManager.findActivityFinished += findActivityFinished;
        GameCenterMultiplayerManager.findActivityForGroupFailed += findActivityForGroupFailed;
        GameCenterMultiplayerManager.findActivityForGroupFinished += findActivityForGroupFinished;

        // Scores
        GameCenterMultiplayerManager.retrieveMatchesBestScoresFailed += retrieveMatchesBestScoresFailed;
        GameCenterMultiplayerManager.retrieveMathesBestScoresFinished += retrieveMatchesBestScoresFinished;

        // Receive
        GCReceiver.wasReceivedRawBytes += wasReceivedRawBytes;
        GCReceiver.wasReceivedRoomName += wasReceivedRoomName;
        GCReceiver.wasReceivedSwitchToHost += wasReceivedSwitchToHost;
        GCReceiver.wasReceivedHostStatusIDS += wasReceivedHostStatusIDS;
        GCReceiver.wasReceivedHostServerRegion += wasReceivedHostServerRegion;
        GCReceiver.wasReceivedHostLeaveRoom += wasReceivedHostLeaveRoom;
        GCReceiver.wasReceivedRemoteMode += wasReceivedRemoteMode;

        // Without this the listener would be destroyed on the next scene load, and Game Center
        // callbacks arriving during a match would have no receiver.
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        GameCenterMultiplayerManager.matchmakerCancelled -= matchmakerCancelled;
        GameCenterMultiplayerManager.matchmakerFoundMatch -= matchmakerFoundMatch;
        GameCenterMultiplayerManager.matchmakerFailedEvent -= matchmakerFailedEvent;
        GameCenterMultiplayerManager.friendRequestControllerFinished -= friendRequestControllerFinished;
        GameCenterMultiplayerManager.playerConnected -= playerConnected;
        GameCenterMultiplayerManager.playerDisconnected -= playerDisconnected;
        GameCenterMultiplayerManager.playerConnectionFailed -= playerConnectionFailed;
        GameCenterMultiplayerManager.inviteRequestWasReceived -= inviteRequestWasReceived;
        GameCenterMultiplayerManager.playerBeganSpeaking -= playerBeganSpeaking;
        GameCenterMultiplayerManager.playerStoppedSpeaking -= playerStoppedSpeaking;
        GameCenterMultiplayerManager.findMatchFailed -= findMatchFailed;
        GameCenterMultiplayerManager.findMatchFinished -= findMatchFinished;
        GameCenterMultiplayerManager.addPlayersToMatchFailed -= addPlayersToMatchFailed;
        GameCenterMultiplayerManager.findActivityFailed -= findActivityFailed;
        GameCenterMultiplayerManager.findActivityFinished -= findActivityFinished;
        GameCenterMultiplayerManager.findActivityForGroupFailed -= findActivityForGroupFailed;
        GameCenterMultiplayerManager.findActivityForGroupFinished -= findActivityForGroupFinished;
        GameCenterMultiplayerManager.retrieveMatchesBestScoresFailed -= retrieveMatchesBestScoresFailed;
        GameCenterMultiplayerManager.retrieveMathesBestScoresFinished -= retrieveMatchesBestScoresFinished;
        GCReceiver.wasReceivedRawBytes -= wasReceivedRawBytes;
        GCReceiver.wasReceivedRoomName -= wasReceivedRoomName;
        GCReceiver.wasReceivedSwitchToHost -= wasReceivedSwitchToHost;
        GCReceiver.wasReceivedHostStatusIDS -= wasReceivedHostStatusIDS;
        GCReceiver.wasReceivedHostServerRegion -= wasReceivedHostServerRegion;
        GCReceiver.wasReceivedHostLeaveRoom -= wasReceivedHostLeaveRoom;
        GCReceiver.wasReceivedRemoteMode -= wasReceivedRemoteMode;
    }


    #region Matchmaking Event Listeners

    public void matchmakerCancelled()
    {
        Debug.Log("matchmakerCancelled");

        // Cancelling matchmaking drops the player back to the home screen.
        HomeUIController.Instance.GoToHome();
    }

    public void playerConnectionFailed(string error)
    {
        Debug.Log("playerConnectionFailed: " + error);
    }

    [ContextMenu("inviteRequestWasReceived")]
    public void matchmakerFailedEvent(string error)
    {
        Debug.Log("matchmakerFailedEvent: " + error);
    }

    public void inviteRequestWasReceived()
    {
        Debug.Log("inviteRequestWasReceived");

        // Invites that arrive during any tutorial step are dropped, with no popup and no later
        // retry.
        if (TutorialManager.Instance != null)
            if (TutorialManager.Instance.IsTutorialUI || TutorialManager.Instance.IsTutorialLevel
                || TutorialManager.Instance.IsTutorialBlock || TutorialManager.Instance.IsTutorialSkill
                || TutorialManager.Instance.IsTutorialUpgradeFail)
                return;


        StartCoroutine(HandleInvite());
    }

    /// <summary>
    /// Polls once a second until both GameManager and PopupManager exist, shows the invite popup
    /// exactly once, then ends. If GameManager never appears, it keeps polling.
    /// </summary>
    public IEnumerator HandleInvite()
    {
        while (true)
        {
            if (GameManager.Instance != null)
            {
                if (PopupManager.Instance != null)
                {
                    ShowInviteNotification();
                    break;
                }
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    public void ShowInviteNotification()
    {
        var content = LanguageTextManager.GetString("IDS_MULTI_INVITE");
        // The buttons name their handlers as strings on this script, so renaming
        // showInviteInterface or IngoreInvite would leave the buttons with nothing to call.
        ButtonConfig okBtn = new ButtonConfig();
        okBtn._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        okBtn.script = this;
        okBtn._method = "showInviteInterface";

        ButtonConfig cancelBtn = new ButtonConfig();
        cancelBtn._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        cancelBtn.script = this;
        cancelBtn._method = "IngoreInvite";

        PopupManager.Instance.ShowPopup(string.Empty, content, string.Empty, string.Empty, null, okBtn, null, cancelBtn, null);
    }

    public void IngoreInvite()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Accepting an invite always makes this side the client. GCInviteState records which screen
    /// the player was on: 1 in combat, where the match is left first, 2 on the home screen, and 3
    /// otherwise.
    /// </summary>
    public void showInviteInterface()
    {
        Debug.Log("showInviteInterface");
        PopupManager.Instance.Close();
        // Game Center's matchmaker takes the invite and connects the match.
        GameCenterMultiplayerBinding.showMatchmakerWithMinPlayers(2, 2);
        NetworkManager.Instance._isGCHost = false;
        if (CombatController.Instance != null)
        {
            CombatController.Instance._pauseWindow.OnMainMenu();
            TutorialManager.Instance.IsTutorialUI = false;
            TutorialManager.Instance.IsTutorialSkill = false;
            GameManager.Instance.GCInviteState = 1;
        }
        else if (HomeUIController.Instance != null)
        {
            HomeUIController.Instance.GoToHome();
            GameManager.Instance.GCInviteState = 2;
        }
        else
        {
            GameManager.Instance.GCInviteState = 3;
        }
    }

    private void playerDisconnected(string playerId)
    {
        Debug.Log("playerDisconnected: " + playerId);
        // Shows an error popup whose button calls OnHandleDisconnected, then returns to the home
        // screen right away instead of waiting for the button.
        NetworkManager.Instance.PopUpErrorMessage(LanguageTextManager.GetString("IDS_GAMECENTER_CONNECTION_DISCONNECTED"),
            LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
        HomeUIController.Instance.GoToHome();
    }


    private void playerConnected(string playerId)
    {
        Debug.Log("playerConnected: " + playerId);
        if (ConsoleManager.Instance)
        {
            ConsoleManager.Instance.OutputToConsole("playerConnected playerId = " + playerId, EW_OUTPUT_TYPE.NETWORK);
        }
        // Each newly connected peer triggers one mode message, which lets both sides work out who
        // hosts in wasReceivedRemoteMode.
        SendModeToRemotePlayer();
    }

    private void matchmakerFoundMatch(int count)
    {
        Debug.Log("NetworkManager.Instance._isGCHost = " + NetworkManager.Instance._isGCHost);
        if (ConsoleManager.Instance)
        {
            ConsoleManager.Instance.OutputToConsole("matchmakerFoundMatch count = " + count, EW_OUTPUT_TYPE.NETWORK);
        }
        string strDisp = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
        GameManager.Instance.ShowStateMessagePopup(strDisp, null, null);
        // Stopping by name before starting keeps only one timeout coroutine running if matches are
        // reported more than once.
        NetworkManager.Instance.StopCoroutine("TestGoToRoomTimeOut");
        NetworkManager.Instance.StartCoroutine("TestGoToRoomTimeOut");
        // A positive count means players are still expected. The mode is then sent later, from
        // playerConnected, once a peer is actually there.
        if (count > 0)
        {
            Debug.Log("myPlayerID = " + GameCenterBinding.playerIdentifier());
            Debug.Log("Haven't got friend playerID yet!");

            return;
        }

        SendModeToRemotePlayer();

        Debug.Log("matchmakerFoundMatch with expected player count: " + count);
    }

    private void friendRequestControllerFinished()
    {
        Debug.Log("friendRequestControllerFinished");
    }


    public void playerBeganSpeaking(string playerId)
    {
        Debug.Log("playerBeganSpeaking: " + playerId);
    }


    public void playerStoppedSpeaking(string playerId)
    {
        Debug.Log("playerStoppedSpeaking: " + playerId);
    }


    #endregion

    #region Match Event Listeners

    public void findMatchFailed(string error)
    {
        Debug.Log("findMatchFailed: " + error);
    }


    public void findMatchFinished(int count)
    {
        Debug.Log("findMatchFinished with expected count: " + count);
    }


    public void addPlayersToMatchFailed(string error)
    {
        Debug.Log("addPlayersToMatchFailed: " + error);
    }

    #endregion

    #region Activity Event Listeners

    public void findActivityFailed(string error)
    {
        Debug.Log("findActivityFailed: " + error);
    }


    public void findActivityFinished(int count)
    {
        Debug.Log("findActivityFinished with count: " + count);
    }


    public void findActivityForGroupFailed(string error)
    {
        Debug.Log("findActivityForGroupFailed: " + error);
    }


    public void findActivityForGroupFinished(int count)
    {
        Debug.Log("findActivityForGroupFinished with count: " + count);
    }


    #endregion


    public void retrieveMatchesBestScoresFailed(string error)
    {
        Debug.Log("retrieveMatchesBestScoresFailed: " + error);
    }


    private void retrieveMatchesBestScoresFinished(List<GameCenterScore> scores)
    {
        foreach (GameCenterScore score in scores)
        {
            Debug.Log(score);
        }
    }


    #region event listeners

    private void wasReceivedRawBytes(byte[] bytes)
    {
    }

    private void wasReceivedHostServerRegion(byte[] bytes)
    {
        // The bytes are the UTF-8 server region sent by the host. It is stored as the lobby's host
        // server address.
        string serverRegion = System.Text.Encoding.UTF8.GetString(bytes);
        Debug.Log("wasReceivedRawBytes: " + serverRegion);
        GameCenterLobbyController.Instance.HostServerAddress = serverRegion;
    }

    private void wasReceivedRoomName(byte[] bytes)
    {
        string strRoomName = System.Text.Encoding.UTF8.GetString(bytes);
        Debug.Log("wasReceivedRawBytes: " + strRoomName);
        // The stored room name is what Join uses, whether the join happens automatically or later
        // from the button.
        GameCenterLobbyController.Instance.InvitedRoomName = strRoomName;
        // The client will join the room automatically.
        if (GameCenterLobbyController.Instance.IsAutoJoinEnabled)
        {
            // The flag is cleared before joining, so only the first room name after it is enabled
            // triggers an automatic join. Later ones show the join button instead.
            GameCenterLobbyController.Instance.IsAutoJoinEnabled = false;
            GameCenterLobbyController.Instance.Join();
        }
        else // when it is host, show join button for reconnection
        {
            GameCenterLobbyController.Instance._JoinButton.Hide(false);
        }
    }

    private void wasReceivedSwitchToHost(byte[] bytes)
    {
        // A peer message can hand hosting to this side. The lobby is told at once so it can react
        // to the new role.
        NetworkManager.Instance._isGCHost = true;
        GameCenterLobbyController.Instance.OnHostChanged();
    }

    private void wasReceivedHostStatusIDS(byte[] bytes)
    {
        string stringIds = System.Text.Encoding.UTF8.GetString(bytes);
        // The message carries a text key, not display text, so each device shows the status in its
        // own language.
        GameCenterLobbyController.Instance._hostStatusInfo.Text = LanguageTextManager.GetString(stringIds);
    }

    private void wasReceivedHostLeaveRoom(byte[] bytes)
    {
        // Turning auto-join back on means the next room name from the new host makes this client
        // rejoin without a tap.
        GameCenterLobbyController.Instance.IsAutoJoinEnabled = true;
        RoomController.Instance.BackToLobby();
    }

    private void wasReceivedRemoteMode(byte[] bytes)
    {
        if (ConsoleManager.Instance)
        {
            ConsoleManager.Instance.OutputToConsole("wasReceivedRemoteMode", EW_OUTPUT_TYPE.NETWORK);
        }
        string strData = System.Text.Encoding.UTF8.GetString(bytes);
        Debug.Log("wasReceivedRemoteMode str = " + strData);
        // The message is "<mode>,<playerId>". It is split at the first comma, so "HostMode,p1"
        // gives remoteMode "HostMode" and remotePlayerID "p1".
        int nIdx = strData.IndexOf(',');
        Debug.Log("wasReceivedRemoteMode idx = " + nIdx);
        string remoteMode = strData.Substring(0, nIdx);
        Debug.Log("wasReceivedRemoteMode remoteMode = " + remoteMode);
        string remotePlayerID = strData.Substring(nIdx + 1);
        Debug.Log("wasReceivedRemoteMode : theStr = " + strData);
        Debug.Log("wasReceivedRemoteMode : remoteMode = " + remoteMode);
        Debug.Log("wasReceivedRemoteMode : remotePlayerID = " + remotePlayerID);

        // Only when both sides claim to host is a tie-break needed. A client message, or a host
        // message to a client, leaves roles as they are.
        if (remoteMode.Equals(HOST_MODE) && NetworkManager.Instance._isGCHost)
        {
            decideHostMode(remotePlayerID);
        }

        // stop connecting message here
        NetworkManager.Instance.StopCoroutine("TestGoToRoomTimeOut");
        StateMessagePopupManager.Instance.Close();
        GameCenterLobbyController.Instance.IsAutoJoinEnabled = true;
        GameCenterMultiplayerBinding.enableVoiceChat(true);
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
        HomeUIController.Instance.DoToGCLobby();
    }

    /// <summary>
    /// Builds the message that wasReceivedRemoteMode parses, for example "ClientMode,abc". It is
    /// sent as UTF-8 to every peer, addressed to the receivedRemoteMode handler of GCReceiver.
    /// </summary>
    void SendModeToRemotePlayer()
    {
        string strData = string.Empty;
        if (NetworkManager.Instance._isGCHost)
        {
            strData = HOST_MODE;
        }
        else
        {
            strData = CLIENT_MODE;
        }
        strData = strData + "," + GameCenterBinding.playerIdentifier();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strData);
        GameCenterMultiplayerBinding.sendRawMessageToAllPeers("GCReceiver", "receivedRemoteMode", bytes, true);
        Debug.Log("SendModeToRemotePlayer remotePlayerID = " + GameCenterMultiplayerBinding.GetFirstMatchPlayId());
        if (ConsoleManager.Instance)
        {
            ConsoleManager.Instance.OutputToConsole("SendModeToRemotePlayer strData = " + strData, EW_OUTPUT_TYPE.NETWORK);
        }
    }

    /// <summary>
    /// Both peers run this with the other's id, so the ids are compared in opposite order. If the
    /// remote id sorts after the local one, this side hosts, while the peer sees the reverse and
    /// becomes client. The ordinal comparison gives the same result on every device. If the ids
    /// are equal, both sides become client.
    /// </summary>
    void decideHostMode(string remotePlayerID)
    {
        Debug.Log("remote player id hash :" + remotePlayerID.GetHashCode());
        Debug.Log("my id hash :" + GameCenterBinding.playerIdentifier().GetHashCode());
        if (string.CompareOrdinal(remotePlayerID, GameCenterBinding.playerIdentifier()) > 0)
        {
            NetworkManager.Instance._isGCHost = true;
        }
        else
        {
            NetworkManager.Instance._isGCHost = false;
        }
        // Auto-join is turned on whichever role results, so if this side becomes client it joins
        // as soon as the host's room name arrives.
        GameCenterLobbyController.Instance.IsAutoJoinEnabled = true;
        GameCenterLobbyController.Instance.OnHostChanged();
    }

    #endregion
}
/// <summary>
/// Holds one static byte handler that ReceiveMessage forwards to.
/// </summary>
public class MessageHook
{
    public delegate void MessageHandler(byte[] bytes);

    private static MessageHandler mMessageHandler;

    /// <summary>
    /// When no handler is set, the bytes are dropped without error.
    /// </summary>
    public static void ReceiveMessage(byte[] bytes)
    {
        if (mMessageHandler != null)
        {
            mMessageHandler(bytes);
        }
    }

    /// <summary>
    /// Replaces any earlier handler instead of adding to it, and passing null turns forwarding off.
    /// </summary>
    public static void SetMessageHandler(MessageHandler handler)
    {
        mMessageHandler = handler;
    }
}
