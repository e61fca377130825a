// Stand-in for the Game Center plugin (bindings, managers and their events): Game Center is not
// here, so the local player is never signed in (empty id and alias), no match is ever found and
// messages sent to peers go nowhere. The events exist for the game to subscribe to; none is raised.
using System;
using System.Collections.Generic;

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

	/// <summary>Sign-in is asked for; Game Center is not here, so it never completes.</summary>
	public static void authenticateLocalPlayer() { StandInQueue.Record(Calls, "GameCenterBinding.authenticateLocalPlayer"); }
	public static string playerIdentifier() { return string.Empty; }
	public static string playerAlias() { return string.Empty; }
}

public static class GameCenterManager
{
	public static event Action<string> profilePhotoLoaded;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
}

public static class GameCenterMultiplayerBinding
{
	public static readonly List<string> Calls = new List<string>();

	/// <summary>No match, so no first player.</summary>
	public static string GetFirstMatchPlayId() { return string.Empty; }
	public static void disconnectFromMatch() { StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.disconnectFromMatch"); }
	public static void enableVoiceChat(bool enable) { StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.enableVoiceChat " + enable); }

	/// <summary>There are no peers: the message goes nowhere.</summary>
	public static void sendRawMessageToAllPeers(string gameObjectName, string method, byte[] bytes, bool reliable)
	{
		StandInQueue.Record(Calls, "GameCenterMultiplayerBinding.sendRawMessageToAllPeers " + gameObjectName + "." + method + " (" + bytes.Length + " bytes)");
	}
}

public static class GameCenterMultiplayerManager
{
	/// <summary>Never connected to a match.</summary>
	public static bool IsConnneted { get { return false; } }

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
