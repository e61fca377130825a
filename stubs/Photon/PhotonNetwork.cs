// Stand-in for Photon's PhotonNetwork: the client of the Photon server stand-in (PhotonServer),
// reached through PhotonLink at the address Connect is given (host:port, this machine). Connected,
// it is in the server's lobby and gets its room list (the visible rooms, within the lobby filter);
// it creates, joins and leaves rooms that every game on the server shares, with their players,
// custom properties and master client, and sends RPCs and view states through the server
// (PhotonView). Offline mode stays in this process: a room of its own, RPCs to All run here.
// Photon's callbacks (OnJoinedRoom and the rest) are sent by name to every live MonoBehaviour's
// object as the server's answers come in, or at the end of the next frame when no answer is needed.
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

	static List<RoomInfo> rooms = new List<RoomInfo>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static ConnectionState state = ConnectionState.Disconnected;
	static bool offline;
	static bool inLobby;
	static bool listed;
	static int online;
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

	/// <summary>Games connected to the server.</summary>
	public static int countOfPlayers { get { return connected && !offline ? online : 0; } }

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; SendPlayer(); }
	}

	/// <summary>Seconds since this game started (each game keeps its own clock).</summary>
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
		Debug.Log("PhotonNetwork.Connect " + serverAddress + " port " + port + ", version " + gameVersion);
		state = ConnectionState.Connecting;
		StandInQueue.Later(delegate
		{
			if (state != ConnectionState.Connecting) return;
			if (string.IsNullOrEmpty(serverAddress) || !PhotonLink.Open(serverAddress, port))
			{
				state = ConnectionState.Disconnected;
				Deliver("OnFailedToConnectToPhoton");
				return;
			}
			state = ConnectionState.Connected;
			inLobby = true;
			listed = false;
			PhotonLink.Send("lobby", true);
			Deliver("OnConnectedToPhoton");
			Deliver("OnJoinedLobby");
		});
	}

	/// <summary>Disconnects at once (leaving any room); OnDisconnectedFromPhoton follows.</summary>
	public static void Disconnect()
	{
		bool wasConnected = connected;
		if (state == ConnectionState.Connected) PhotonLink.Send("lobby", false);
		LeaveCurrent();
		offline = false;
		inLobby = false;
		state = ConnectionState.Disconnected;
		rooms = new List<RoomInfo>();
		if (wasConnected) Later("OnDisconnectedFromPhoton");
	}

	public static void SetLobbyFilter(int maxRooms, Hashtable filter)
	{
		lobbyMaxRooms = maxRooms;
		lobbyFilter = filter;
	}

	/// <summary>The server's visible rooms, within the lobby filter; none in offline mode.</summary>
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (offline || state != ConnectionState.Connected) return list.ToArray();
		foreach (RoomInfo r in rooms)
		{
			if (!r.visible || !Matches(r)) continue;
			if (lobbyMaxRooms > 0 && list.Count >= lobbyMaxRooms) break;
			list.Add(r);
		}
		return list.ToArray();
	}

	static bool Matches(RoomInfo r)
	{
		if (lobbyFilter == null) return true;
		foreach (DictionaryEntry e in lobbyFilter)
			if (!r.customProperties.ContainsKey(e.Key) || !Equals(r.customProperties[e.Key], e.Value)) return false;
		return true;
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers,
		Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!connected || current != null)
		{
			Debug.LogWarning("PhotonNetwork.CreateRoom " + roomName + " failed");
			Later("OnPhotonCreateRoomFailed");
			return;
		}
		string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
		if (!offline)
		{
			PhotonLink.Send("create", name, maxPlayers, isOpen, isVisible,
				customRoomProperties ?? new Hashtable(), player.name, player.customProperties);
			return;
		}
		Room r = new Room(name, maxPlayers);
		r.isOpen = isOpen;
		r.isVisible = isVisible;
		if (customRoomProperties != null)
			foreach (DictionaryEntry e in customRoomProperties) r.customProperties[e.Key] = e.Value;
		player.ID = 1;
		r.players.Add(player);
		r.masterClient = player;
		current = r;
		Later("OnCreatedRoom");
		Later("OnJoinedRoom");
	}

	public static void JoinRoom(string roomName)
	{
		if (!connected || current != null || offline)
		{
			Debug.LogWarning("PhotonNetwork.JoinRoom " + roomName + " failed");
			Later("OnPhotonJoinRoomFailed");
			return;
		}
		PhotonLink.Send("join", roomName, player.name, player.customProperties);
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

	static void LeaveCurrent()
	{
		if (current == null) return;
		if (!offline) PhotonLink.Send("leave");
		current = null;
		player.ID = -1;
	}

	public static PhotonViewID AllocateViewID()
	{
		return new PhotonViewID(Math.Max(player.ID, 0) * 100000 + ++lastViewId, player);
	}

	/// <summary>Level prefixes only keep apart messages of different levels: nothing to do here.</summary>
	public static void SetLevelPrefix(int prefix)
	{
	}

	public static void SetSendingEnabled(int group, bool enabled)
	{
	}

	/// <summary>Drops the player's buffered RPCs on the server, so later joiners don't get them.</summary>
	public static void RemoveRPCs(PhotonPlayer targetPlayer)
	{
		if (current != null && !offline) PhotonLink.Send("removerpcs", targetPlayer.ID);
	}

	/// <summary>Destroys here the objects of the player's views.</summary>
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		foreach (PhotonView v in PhotonView.All())
			if (v.owner == targetPlayer) UnityEngine.Object.Destroy(v.transform.root.gameObject);
	}

	// ---- the link: what goes out and what comes in ----

	internal static void SendPlayer()
	{
		if (current != null && !offline) PhotonLink.Send("me", player.name, player.customProperties);
	}

	internal static void SendFlags(Room r)
	{
		if (r == current && !offline) PhotonLink.Send("flags", r.isOpen, r.isVisible);
	}

	/// <summary>An RPC for the room's others (target 0) or its master client (1).</summary>
	internal static void SendRpc(int target, bool buffered, int viewID, string method, object[] args)
	{
		if (current != null && !offline) PhotonLink.Send("rpc", target, buffered, Wire.Pack(new object[] { viewID, method, args, Application.loadedLevelName }));
	}

	/// <summary>The level the sender of an RPC was on.</summary>
	internal static string LevelOf(object[] m) { return (string)((object[])Wire.Unpack((byte[])m[2]))[3]; }

	/// <summary>The state of this game's views, written by their OnPhotonSerializeView, to the others.</summary>
	internal static void SendViews()
	{
		if (current == null || offline || current.players.Count < 2) return;
		List<object> states = new List<object>();
		PhotonMessageInfo info = new PhotonMessageInfo(player, time);
		foreach (PhotonView v in PhotonView.All())
		{
			if (v.owner == null || !v.owner.isLocal || !v.gameObject.activeInHierarchy) continue;
			PhotonStream s = new PhotonStream(true);
			v.Serialize(s, info);
			if (s.Count > 0) states.Add(new object[] { v.viewID.ID, s.ToArray() });
		}
		if (states.Count > 0) PhotonLink.Send("view", Wire.Pack(new object[] { Application.loadedLevelName, states.ToArray() }));
	}

	static PhotonPlayer PlayerOf(int actor)
	{
		if (actor == player.ID) return player;
		if (current != null)
			foreach (PhotonPlayer p in current.players)
				if (p.ID == actor) return p;
		return new PhotonPlayer(false, actor, string.Empty);
	}

	internal static void Receive(object[] m)
	{
		Wire.PlayerOf = PlayerOf;
		switch ((string)m[0])
		{
			case "rooms":
				List<RoomInfo> list = new List<RoomInfo>();
				foreach (object[] r in (object[])m[1])
				{
					RoomInfo info = new RoomInfo((string)r[0], (int)r[2]);
					info.listedCount = (int)r[1];
					info.isOpen = (bool)r[3];
					info.isVisible = (bool)r[4];
					foreach (DictionaryEntry e in (Hashtable)r[5]) info.customProperties[e.Key] = e.Value;
					list.Add(info);
				}
				rooms = list;
				online = (int)m[2];
				if (state == ConnectionState.Connected && current == null)
				{
					Deliver(listed ? "OnReceivedRoomListUpdate" : "OnReceivedRoomList");
					listed = true;
				}
				break;
			case "failed":
				Deliver((string)m[1] == "create" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed");
				break;
			case "joined":
				object[] st = (object[])m[1];
				current = new Room((string)st[0], (int)st[1]);
				player.ID = (int)m[3];
				inLobby = false;
				Apply(st, false);
				if ((bool)m[2]) Deliver("OnCreatedRoom");
				Deliver("OnJoinedRoom");
				break;
			case "room":
				if (current != null && current.name == (string)((object[])m[1])[0]) Apply((object[])m[1], true);
				break;
			case "rpc":
				object[] call = (object[])Wire.Unpack((byte[])m[2]);
				PhotonView view = PhotonView.Find((int)call[0]);
				if (view == null) Debug.LogWarning("PhotonView " + call[0] + " not found for RPC " + call[1]);
				else view.RunRpc((string)call[1], (object[])call[2], new PhotonMessageInfo(PlayerOf((int)m[1]), time));
				break;
			case "view":
				PhotonMessageInfo from = new PhotonMessageInfo(PlayerOf((int)m[1]), time);
				object[] sent = (object[])Wire.Unpack((byte[])m[2]);
				if ((string)sent[0] != Application.loadedLevelName) break;
				foreach (object[] s in (object[])sent[1])
				{
					PhotonView v = PhotonView.Find((int)s[0]);
					if (v != null && (v.owner == null || !v.owner.isLocal)) v.Serialize(new PhotonStream(false, (object[])s[1]), from);
				}
				break;
			case "closed":
				if (state == ConnectionState.Disconnected) break;
				current = null;
				player.ID = -1;
				state = ConnectionState.Disconnected;
				Deliver("OnDisconnectedFromPhoton");
				break;
		}
	}

	// The room's state from the server; players who came or went are announced.
	static void Apply(object[] st, bool announce)
	{
		current.isOpen = (bool)st[2];
		current.isVisible = (bool)st[3];
		current.customProperties.Clear();
		foreach (DictionaryEntry e in (Hashtable)st[4]) current.customProperties[e.Key] = e.Value;
		List<PhotonPlayer> before = new List<PhotonPlayer>(current.players);
		current.players.Clear();
		foreach (object[] p in (object[])st[6])
		{
			PhotonPlayer pp = (int)p[0] == player.ID ? player : before.Find(delegate (PhotonPlayer b) { return b.ID == (int)p[0]; });
			if (pp == null) pp = new PhotonPlayer(false, (int)p[0], (string)p[1]);
			if (!pp.isLocal)
			{
				pp.name = (string)p[1];
				pp.customProperties.Clear();
				foreach (DictionaryEntry e in (Hashtable)p[2]) pp.customProperties[e.Key] = e.Value;
			}
			current.players.Add(pp);
		}
		current.masterClient = PlayerOf((int)st[5]);
		if (!announce) return;
		foreach (PhotonPlayer p in current.players)
			if (!before.Contains(p)) Deliver("OnPhotonPlayerConnected", p);
		foreach (PhotonPlayer p in before)
			if (!current.players.Contains(p)) Deliver("OnPhotonPlayerDisconnected", p);
	}

	static void Later(string callback)
	{
		StandInQueue.Later(delegate { Deliver(callback); });
	}

	/// <summary>Sends a Photon callback by name to the object of every live MonoBehaviour.</summary>
	static void Deliver(string callback, object arg = null)
	{
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			MonoBehaviour mb = o as MonoBehaviour;
			if (mb != null && targets.Add(mb.gameObject))
				mb.gameObject.SendMessage(callback, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
