// Stand-in for the Photon server (and, on the same link, Game Center's match service): a small TCP
// server on this machine that the games' PhotonLinks reach. It keeps what the games share: who is
// in the lobby, the rooms with their flags, custom properties and players (actor numbers, names,
// properties, the master client), and it passes on RPCs to their targets (keeping buffered ones for
// later joiners until RemoveRPCs), view states to the room's others, and Game Center's invites,
// match peers and peer messages. The first game that finds no server at its address starts this one
// in its own process (on a thread), which serves until that game ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal static class PhotonServer
{
	sealed class Client
	{
		public int id, actor;
		public Stream stream;
		public bool inLobby;
		public Room room;
		public string name = string.Empty;
		public Hashtable props = new Hashtable();
		public Client peer, invitedBy;
	}

	sealed class Room
	{
		public string name;
		public int max, lastActor;
		public bool open = true, visible = true;
		public Hashtable props;
		public Client master;
		public readonly List<Client> players = new List<Client>();
		public readonly List<KeyValuePair<int, byte[]>> buffered = new List<KeyValuePair<int, byte[]>>();
	}

	static readonly object gate = new object();
	static readonly List<Client> clients = new List<Client>();
	static readonly List<Room> rooms = new List<Room>();
	static int lastId;

	/// <summary>Starts serving at ip:port; false when that port is taken.</summary>
	internal static bool Start(IPAddress ip, int port)
	{
		TcpListener listener = new TcpListener(ip, port);
		try { listener.Start(); }
		catch (SocketException) { return false; }
		Console.WriteLine("[Photon server stand-in] serving at " + ip + ":" + port);
		Thread t = new Thread(delegate ()
		{
			while (true)
			{
				TcpClient c = listener.AcceptTcpClient();
				c.NoDelay = true;
				Thread serve = new Thread(Serve);
				serve.IsBackground = true;
				serve.Start(c);
			}
		});
		t.IsBackground = true;
		t.Start();
		return true;
	}

	static void Serve(object state)
	{
		Client me = new Client();
		me.stream = ((TcpClient)state).GetStream();
		lock (gate) { me.id = ++lastId; clients.Add(me); }
		try
		{
			BinaryReader r = new BinaryReader(me.stream);
			while (true)
			{
				object[] m = (object[])Wire.Read(r);
				lock (gate) Handle(me, m);
			}
		}
		catch (Exception) { }
		lock (gate)
		{
			me.inLobby = false;
			Leave(me);
			GcLeave(me);
			clients.Remove(me);
		}
	}

	static void Handle(Client me, object[] m)
	{
		Room room = me.room;
		switch ((string)m[0])
		{
			case "hello": Send(me, "welcome", me.id); break;
			case "lobby":
				me.inLobby = (bool)m[1];
				if (!me.inLobby) Leave(me);
				Lobby();
				break;
			case "create":
				if (me.room != null || Find((string)m[1]) != null) { Send(me, "failed", "create"); break; }
				room = new Room();
				room.name = (string)m[1];
				room.max = (int)m[2];
				room.open = (bool)m[3];
				room.visible = (bool)m[4];
				room.props = (Hashtable)m[5];
				rooms.Add(room);
				Enter(me, room, m[6], m[7], true);
				break;
			case "join":
				room = Find((string)m[1]);
				if (me.room != null || room == null || !room.open || room.players.Count >= room.max) { Send(me, "failed", "join"); break; }
				Enter(me, room, m[2], m[3], false);
				break;
			case "leave": Leave(me); break;
			case "flags":
				if (room == null) break;
				room.open = (bool)m[1];
				room.visible = (bool)m[2];
				RoomChanged(room);
				break;
			case "me":
				me.name = (string)m[1];
				me.props = (Hashtable)m[2];
				if (room != null) RoomChanged(room);
				break;
			case "rpc":
				// [rpc, target: 0 others / 1 master client, buffered, packed call]
				if (room == null) break;
				if ((bool)m[2]) room.buffered.Add(new KeyValuePair<int, byte[]>(me.actor, (byte[])m[3]));
				foreach (Client c in room.players)
					if (c != me && ((int)m[1] == 0 || c == room.master)) Send(c, "rpc", me.actor, m[3]);
				break;
			case "removerpcs":
				if (room != null) room.buffered.RemoveAll(delegate (KeyValuePair<int, byte[]> b) { return b.Key == (int)m[1]; });
				break;
			case "view":
				if (room == null) break;
				foreach (Client c in room.players)
					if (c != me) Send(c, "view", me.actor, m[1]);
				break;
			case "gcinvite":
				foreach (Client c in clients)
					if (c != me && c.peer == null) { c.invitedBy = me; Send(c, "gcinvite", me.id); }
				break;
			case "gcaccept":
				Client host = me.invitedBy;
				me.invitedBy = null;
				if (host == null || !clients.Contains(host)) break;
				GcLeave(me);
				GcLeave(host);
				me.peer = host;
				host.peer = me;
				Send(host, "gcconnected", me.id);
				Send(me, "gcmatch", host.id);
				break;
			case "gcsend":
				if (me.peer != null) Send(me.peer, "gcmsg", m[1], m[2], m[3]);
				break;
			case "gcleave": GcLeave(me); break;
		}
	}

	static Room Find(string name)
	{
		foreach (Room r in rooms)
			if (r.name == name) return r;
		return null;
	}

	static void Enter(Client me, Room room, object name, object props, bool created)
	{
		me.name = (string)name;
		me.props = (Hashtable)props;
		me.room = room;
		me.actor = ++room.lastActor;
		room.players.Add(me);
		if (room.master == null) room.master = me;
		Send(me, "joined", State(room), created, me.actor);
		foreach (KeyValuePair<int, byte[]> b in room.buffered) Send(me, "rpc", b.Key, b.Value);
		RoomChanged(room);
	}

	static void Leave(Client me)
	{
		Room room = me.room;
		if (room == null) return;
		room.players.Remove(me);
		me.room = null;
		me.actor = 0;
		if (room.master == me) room.master = room.players.Count > 0 ? room.players[0] : null;
		if (room.players.Count == 0) rooms.Remove(room);
		RoomChanged(room);
	}

	static void GcLeave(Client me)
	{
		Client peer = me.peer;
		if (peer == null) return;
		me.peer = peer.peer = null;
		Send(peer, "gcdisconnected", me.id);
	}

	// A room's players hear its new state; every game in the lobby, the new room list.
	static void RoomChanged(Room room)
	{
		foreach (Client c in room.players) Send(c, "room", State(room));
		Lobby();
	}

	static void Lobby()
	{
		object[] list = RoomList();
		int online = 0;
		foreach (Client c in clients)
			if (c.inLobby) online++;
		foreach (Client c in clients)
			if (c.inLobby) Send(c, "rooms", list, online);
	}

	static object[] State(Room room)
	{
		List<object> players = new List<object>();
		foreach (Client c in room.players) players.Add(new object[] { c.actor, c.name, c.props });
		return new object[] { room.name, room.max, room.open, room.visible, room.props,
			room.master != null ? room.master.actor : 0, players.ToArray() };
	}

	static object[] RoomList()
	{
		List<object> list = new List<object>();
		foreach (Room r in rooms)
			if (r.visible) list.Add(new object[] { r.name, r.players.Count, r.max, r.open, r.visible, r.props });
		return list.ToArray();
	}

	static void Send(Client c, params object[] m)
	{
		MemoryStream ms = new MemoryStream();
		Wire.Write(new BinaryWriter(ms), m);
		try { c.stream.Write(ms.GetBuffer(), 0, (int)ms.Length); }
		catch (Exception) { }
	}
}
