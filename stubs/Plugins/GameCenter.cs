// Stand-in for the Game Center plugin (bindings, managers and their events), carried between the
// games on this machine by the Photon server stand-in's link (PhotonLink). Signing in opens the link
// at the Photon server settings' address; the local player is then "G<n>" (alias "Player <n>"),
// n its number on the server, else not signed in (empty id and alias). Game Center's own invite is
// made outside the game (GameCenterApp.Invite, a host command): the other games raise
// inviteRequestWasReceived; one that then shows the matchmaker joins the inviter in a match,
// raising matchmakerFoundMatch there and playerConnected at the inviter. Raw messages go to the
// peer's object of that name, by method name; leaving the match (or the game ending) raises
// playerDisconnected at the peer.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A Game Center player as the player-data event hands it over (never raised).</summary>
public class GameCenterPlayer
{
}

/// <summary>A score as the best-scores event hands it over (never raised).</summary>
public class GameCenterScore
{
}

public static class GameCenterBinding
{
	public static readonly List<string> Calls = new List<string>();

	/// <summary>Signs in by opening the link to the server.</summary>
	public static void authenticateLocalPlayer()
	{
		StandInQueue.Record(Calls, "GameCenterBinding.authenticateLocalPlayer");
		PhotonLink.Open(PhotonNetwork.PhotonServerSettings.ServerAddress, PhotonNetwork.PhotonServerSettings.ServerPort);
	}

	public static string playerIdentifier() { return PhotonLink.Id != 0 ? "G" + PhotonLink.Id : string.Empty; }
	public static string playerAlias() { return PhotonLink.Id != 0 ? "Player " + PhotonLink.Id : string.Empty; }
}

public static class GameCenterManager
{
	public static event Action<string> profilePhotoLoaded;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
}

public static class GameCenterMultiplayerBinding
{
	public static readonly List<string> Calls = new List<string>();

	/// <summary>The match's other player (empty without a match).</summary>
	public static string GetFirstMatchPlayId() { return GameCenterMultiplayerManager.peer != 0 ? "G" + GameCenterMultiplayerManager.peer : string.Empty; }

	public static void disconnectFromMatch()
	{
		StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.disconnectFromMatch");
		GameCenterMultiplayerManager.peer = 0;
		PhotonLink.Send("gcleave");
	}

	/// <summary>Game Center's matchmaker: with an invite received, it joins the inviter's match.</summary>
	public static void showMatchmakerWithMinPlayers(int minPlayers, int maxPlayers)
	{
		StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.showMatchmakerWithMinPlayers " + minPlayers + " " + maxPlayers);
		PhotonLink.Send("gcaccept");
	}
	public static void enableVoiceChat(bool enable) { StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.enableVoiceChat " + enable); }

	/// <summary>Sends the bytes to the match's other player's object of that name, by method.</summary>
	public static void sendRawMessageToAllPeers(string gameObjectName, string method, byte[] bytes, bool reliable)
	{
		StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.sendRawMessageToAllPeers " + gameObjectName + "." + method + " (" + bytes.Length + " bytes)");
		PhotonLink.Send("gcsend", gameObjectName, method, bytes);
	}
}

public static class GameCenterMultiplayerManager
{
	internal static int peer;

	/// <summary>In a match with another player.</summary>
	public static bool IsConnneted { get { return peer != 0; } }

	// An event reaches the listeners that are still alive.
	static void Raise(Delegate e, params object[] args)
	{
		if (e == null) return;
		foreach (Delegate d in e.GetInvocationList())
			if (!(d.Target is UnityEngine.Object) || (UnityEngine.Object)d.Target != null) d.DynamicInvoke(args);
	}

	/// <summary>What the server says of invites, the match and the peer's messages.</summary>
	internal static void Receive(object[] m)
	{
		switch ((string)m[0])
		{
			case "gcinvite": Raise(inviteRequestWasReceived); break;
			case "gcmatch":
				peer = (int)m[1];
				Raise(matchmakerFoundMatch, 0);
				break;
			case "gcconnected":
				peer = (int)m[1];
				Raise(playerConnected, "G" + peer);
				break;
			case "gcdisconnected":
				peer = 0;
				Raise(playerDisconnected, "G" + m[1]);
				break;
			case "closed":
				if (peer != 0) Receive(new object[] { "gcdisconnected", peer });
				break;
			case "gcmsg":
				GameObject go = GameObject.Find((string)m[1]);
				if (go != null) go.SendMessage((string)m[2], (byte[])m[3], SendMessageOptions.DontRequireReceiver);
				break;
		}
	}

	public static event Action matchmakerCancelled;
	public static event Action<int> matchmakerFoundMatch;
	public static event Action<string> matchmakerFailedEvent;
	public static event Action friendRequestControllerFinished;
	public static event Action<string> playerConnected;
	public static event Action<string> playerDisconnected;
	public static event Action<string> playerConnectionFailed;
	public static event Action inviteRequestWasReceived;
	public static event Action<string> playerBeganSpeaking;
	public static event Action<string> playerStoppedSpeaking;
	public static event Action<string> findMatchFailed;
	public static event Action<int> findMatchFinished;
	public static event Action<string> addPlayersToMatchFailed;
	public static event Action<string> findActivityFailed;
	public static event Action<int> findActivityFinished;
	public static event Action<string> findActivityForGroupFailed;
	public static event Action<int> findActivityForGroupFinished;
	public static event Action<string> retrieveMatchesBestScoresFailed;
	public static event Action<List<GameCenterScore>> retrieveMathesBestScoresFinished;
}

/// <summary>Game Center's own app, outside the game: this player invites the other games' players.</summary>
public static class GameCenterApp
{
	public static void Invite()
	{
		Debug.Log("[Game Center] invite sent");
		PhotonLink.Send("gcinvite");
	}
}
