// Stand-in for Photon's PhotonNetwork: the Photon server is played in this process, no socket is
// opened. The server address, port and app id are plain settings. Connect reaches the in-process
// server (unless no address is set) and joins its lobby; the rooms live in a static list: a created
// room is listed in the lobby, keeps its properties and can be joined while it has a free seat; a
// room with nobody left in it is closed, as the server does. Only this process's player exists, so
// nobody else ever joins. Photon's callbacks (OnJoinedRoom and the rest) are sent by name to every
// live MonoBehaviour's object at the end of the next frame, as answers come from the server later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting
}

public enum PeerState
{
	Connecting,
	ConnectedToMaster,
	JoinedLobby,
	Joined,
	Disconnected
}

/// <summary>Photon's server settings: where Connect goes.</summary>
public class ServerSettings
{
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 5055;
	public string AppID = string.Empty;
}

public static class PhotonNetwork
{
	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
	public static readonly PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
	public static bool autoCleanUpPlayerObjects = true;
	public static bool isMessageQueueRunning = true;

	static readonly List<Room> rooms = new List<Room>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static ConnectionState state = ConnectionState.Disconnected;
	static bool offline;
	static bool inLobby;
	static Room current;
	static int lastViewId = 1000;
	static int lobbyMaxRooms;
	static Hashtable lobbyFilter;

	public static bool connected { get { return offline || state == ConnectionState.Connected; } }

	public static ConnectionState connectionState { get { return offline ? ConnectionState.Connected : state; } }

	public static PeerState connectionStateDetailed
	{
		get
		{
			if (current != null) return PeerState.Joined;
			if (offline) return PeerState.ConnectedToMaster;
			switch (state)
			{
				case ConnectionState.Connected: return inLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
				case ConnectionState.Connecting: return PeerState.Connecting;
				default: return PeerState.Disconnected;
			}
		}
	}

	/// <summary>Offline mode: Photon calls run locally, RPCs to All run here, rooms are not listed.
	/// Switching it leaves any room and disconnects.</summary>
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (state != ConnectionState.Disconnected) Disconnect();
			LeaveCurrent();
			offline = value;
		}
	}

	public static Room room { get { return current; } }

	public static bool isMasterClient { get { return offline || (current != null && current.masterClient == player); } }

	public static PhotonPlayer[] playerList
	{
		get { return current != null ? current.players.ToArray() : new PhotonPlayer[] { player }; }
	}

	/// <summary>Players on the server: only this one, when connected.</summary>
	public static int countOfPlayers { get { return connected && !offline ? 1 : 0; } }

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; }
	}

	/// <summary>Server time in seconds.</summary>
	public static double time { get { return clock.Elapsed.TotalSeconds; } }

	public static int GetPing()
	{
		return 0;
	}

	public static void Connect(string serverAddress, int port, string appID, string gameVersion)
	{
		if (offline || state != ConnectionState.Disconnected)
		{
			Debug.LogWarning("PhotonNetwork.Connect: " + (offline ? "offline mode" : "already " + state));
			return;
		}
		Debug.Log("PhotonNetwork.Connect " + serverAddress + ":" + port + " (in-process server), version " + gameVersion);
		state = ConnectionState.Connecting;
		StandInQueue.Later(delegate
		{
			if (state != ConnectionState.Connecting) return;
			if (string.IsNullOrEmpty(serverAddress))
			{
				state = ConnectionState.Disconnected;
				Deliver("OnFailedToConnectToPhoton");
				return;
			}
			state = ConnectionState.Connected;
			inLobby = true;
			Deliver("OnConnectedToPhoton");
			Deliver("OnJoinedLobby");
			Deliver("OnReceivedRoomList");
		});
	}

	/// <summary>Disconnects at once (leaving any room); OnDisconnectedFromPhoton follows.</summary>
	public static void Disconnect()
	{
		bool wasConnected = connected;
		LeaveCurrent();
		offline = false;
		inLobby = false;
		state = ConnectionState.Disconnected;
		if (wasConnected) Later("OnDisconnectedFromPhoton");
	}

	public static void SetLobbyFilter(int maxRooms, Hashtable filter)
	{
		lobbyMaxRooms = maxRooms;
		lobbyFilter = filter;
	}

	/// <summary>The visible rooms of the server, within the lobby filter; none in offline mode.</summary>
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (offline || state != ConnectionState.Connected) return list.ToArray();
		foreach (Room r in rooms)
		{
			if (!r.visible || !Matches(r)) continue;
			if (lobbyMaxRooms > 0 && list.Count >= lobbyMaxRooms) break;
			list.Add(r);
		}
		return list.ToArray();
	}

	static bool Matches(Room r)
	{
		if (lobbyFilter == null) return true;
		foreach (DictionaryEntry e in lobbyFilter)
			if (!r.customProperties.ContainsKey(e.Key) || !Equals(r.customProperties[e.Key], e.Value)) return false;
		return true;
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers,
		Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!connected || current != null || (!offline && RoomNamed(roomName) != null))
		{
			Debug.LogWarning("PhotonNetwork.CreateRoom " + roomName + " failed");
			Later("OnPhotonCreateRoomFailed");
			return;
		}
		Room r = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, maxPlayers);
		r.open = isOpen;
		r.visible = isVisible;
		if (customRoomProperties != null)
			foreach (DictionaryEntry e in customRoomProperties) r.customProperties[e.Key] = e.Value;
		if (!offline) rooms.Add(r);
		Enter(r);
		Later("OnCreatedRoom");
		Later("OnJoinedRoom");
	}

	public static void JoinRoom(string roomName)
	{
		Room r = offline ? null : RoomNamed(roomName);
		if (!connected || current != null || r == null || !r.open || r.playerCount >= r.maxPlayers)
		{
			Debug.LogWarning("PhotonNetwork.JoinRoom " + roomName + " failed");
			Later("OnPhotonJoinRoomFailed");
			return;
		}
		Enter(r);
		Later("OnJoinedRoom");
	}

	public static void LeaveRoom()
	{
		if (current == null) return;
		LeaveCurrent();
		Later("OnLeftRoom");
		if (!offline && state == ConnectionState.Connected)
		{
			inLobby = true;
			Later("OnJoinedLobby");
			Later("OnReceivedRoomList");
		}
	}

	static Room RoomNamed(string roomName)
	{
		foreach (Room r in rooms)
			if (r.name == roomName) return r;
		return null;
	}

	static void Enter(Room r)
	{
		inLobby = false;
		player.ID = ++r.lastActorNumber;
		r.players.Add(player);
		if (r.masterClient == null) r.masterClient = player;
		current = r;
	}

	static void LeaveCurrent()
	{
		if (current == null) return;
		current.players.Remove(player);
		if (current.masterClient == player)
			current.masterClient = current.players.Count > 0 ? current.players[0] : null;
		if (current.players.Count == 0) rooms.Remove(current);
		current = null;
		player.ID = -1;
	}

	public static PhotonViewID AllocateViewID()
	{
		return new PhotonViewID(++lastViewId, player);
	}

	/// <summary>Level prefixes only keep apart messages between machines: nothing to do here.</summary>
	public static void SetLevelPrefix(int prefix)
	{
	}

	public static void SetSendingEnabled(int group, bool enabled)
	{
	}

	/// <summary>Buffered RPCs only ever went to this process, so nothing is left to remove.</summary>
	public static void RemoveRPCs(PhotonPlayer targetPlayer)
	{
	}

	/// <summary>Objects of other players never exist here.</summary>
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
	}

	static void Later(string callback)
	{
		StandInQueue.Later(delegate { Deliver(callback); });
	}

	/// <summary>Sends a Photon callback by name to the object of every live MonoBehaviour.</summary>
	static void Deliver(string callback)
	{
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			MonoBehaviour mb = o as MonoBehaviour;
			if (mb != null && targets.Add(mb.gameObject))
				mb.gameObject.SendMessage(callback, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
