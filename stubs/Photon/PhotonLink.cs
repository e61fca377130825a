// Part of the Photon stand-in (no Photon class of its own): this game's link to the Photon server
// stand-in (PhotonServer) over a TCP socket on this machine, which the Game Center stand-in uses
// too. The first game to open the link at an address where no server answers starts the server
// in its own process. A message is an array of plain values (Wire writes each with a type tag, the
// array behind its length); a reader thread queues what comes in and a hidden object hands it to
// the Photon or Game Center stand-in in the frame loop, at the end of the frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

internal sealed class PhotonLink : MonoBehaviour
{
	static TcpClient client;
	static string endpoint;
	static readonly ConcurrentQueue<object[]> inbox = new ConcurrentQueue<object[]>();
	static PhotonLink pump;
	static volatile int id;
	static float lastSerialize;
	static readonly List<object[]> held = new List<object[]>();

	/// <summary>This game's number on the server (0 without a link).</summary>
	internal static int Id { get { return client != null ? id : 0; } }

	/// <summary>Opens the link to host:port (a port in the address wins), starting the server here
	/// when none answers; true when linked.</summary>
	internal static bool Open(string address, int port)
	{
		int colon = address.LastIndexOf(':');
		if (colon > 0) { int.TryParse(address.Substring(colon + 1), out port); address = address.Substring(0, colon); }
		Ensure();
		if (client != null && endpoint == address + ":" + port) return true;
		Close();
		IPAddress ip = address == "localhost" ? IPAddress.Loopback : IPAddress.Parse(address);
		TcpClient c = Connect(ip, port);
		if (c == null && PhotonServer.Start(ip, port)) c = Connect(ip, port);
		if (c == null) c = Connect(ip, port);
		if (c == null) return false;
		client = c;
		endpoint = address + ":" + port;
		id = 0;
		Thread reader = new Thread(Read);
		reader.IsBackground = true;
		reader.Start(c);
		Send("hello");
		for (int i = 0; i < 200 && id == 0; i++) Thread.Sleep(10);
		return true;
	}

	static TcpClient Connect(IPAddress ip, int port)
	{
		try { TcpClient c = new TcpClient(); c.NoDelay = true; c.Connect(ip, port); return c; }
		catch (SocketException) { return null; }
	}

	static void Close()
	{
		if (client != null) client.Close();
		client = null;
	}

	static void Read(object state)
	{
		TcpClient c = (TcpClient)state;
		try
		{
			BinaryReader r = new BinaryReader(c.GetStream());
			while (true)
			{
				object[] m = (object[])Wire.Read(r);
				if ((string)m[0] == "welcome") id = (int)m[1];
				else inbox.Enqueue(m);
			}
		}
		catch (Exception) { }
		if (client == c) { client = null; inbox.Enqueue(new object[] { "closed" }); }
	}

	/// <summary>Sends a message to the server (nothing without a link).</summary>
	internal static void Send(params object[] message)
	{
		TcpClient c = client;
		if (c == null) return;
		MemoryStream ms = new MemoryStream();
		Wire.Write(new BinaryWriter(ms), message);
		try { lock (c) c.GetStream().Write(ms.GetBuffer(), 0, (int)ms.Length); }
		catch (Exception) { }
	}

	/// <summary>Makes sure the hidden object that delivers messages is alive.</summary>
	internal static void Ensure()
	{
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(PhotonLink)))
			if (ReferenceEquals(o, pump)) return;
		GameObject go = new GameObject("~PhotonLink");
		DontDestroyOnLoad(go);
		pump = go.AddComponent<PhotonLink>();
	}

	// At the end of the frame, what came in, in order. An RPC is for the level its sender was on:
	// it waits until this game is on that level too (the scene a match starts loads in between),
	// and is dropped once one from a later level has come. Then, ten times a second of real time
	// (Photon's clock, which Time.timeScale, 0 under the pause, does not slow), the state of this
	// game's views goes out.
	void LateUpdate()
	{
		object[] m;
		while (PhotonNetwork.isMessageQueueRunning && inbox.TryDequeue(out m))
		{
			if ((string)m[0] == "rpc") held.Add(m);
			else Handle(m);
		}
		string level = Application.loadedLevelName;
		int last = held.FindLastIndex(delegate (object[] h) { return PhotonNetwork.LevelOf(h) == level; });
		List<object[]> now = held.GetRange(0, last + 1);
		held.RemoveRange(0, last + 1);
		foreach (object[] h in now)
			if (PhotonNetwork.LevelOf(h) == level) Handle(h);
		if (Time.realtimeSinceStartup - lastSerialize >= 0.1f || Time.realtimeSinceStartup < lastSerialize)
		{
			lastSerialize = Time.realtimeSinceStartup;
			PhotonNetwork.SendViews();
		}
	}

	static void Handle(object[] m)
	{
		try
		{
			if (((string)m[0]).StartsWith("gc") || (string)m[0] == "closed") GameCenterMultiplayerManager.Receive(m);
			if (!((string)m[0]).StartsWith("gc")) PhotonNetwork.Receive(m);
		}
		catch (Exception e) { Debug.LogError(e.ToString()); }
	}
}

/// <summary>The link's message format: plain values, each behind a type tag.</summary>
internal static class Wire
{
	/// <summary>Maps an actor number to the player it stands for, as views' owners come in.</summary>
	internal static Func<int, PhotonPlayer> PlayerOf = delegate { return null; };

	internal static void Write(BinaryWriter w, object v)
	{
		if (v == null) w.Write((byte)0);
		else if (v is bool) { w.Write((byte)1); w.Write((bool)v); }
		else if (v is byte) { w.Write((byte)2); w.Write((byte)v); }
		else if (v is short) { w.Write((byte)3); w.Write((short)v); }
		else if (v is int) { w.Write((byte)4); w.Write((int)v); }
		else if (v is long) { w.Write((byte)5); w.Write((long)v); }
		else if (v is float) { w.Write((byte)6); w.Write((float)v); }
		else if (v is double) { w.Write((byte)7); w.Write((double)v); }
		else if (v is string) { w.Write((byte)8); w.Write((string)v); }
		else if (v is byte[]) { w.Write((byte)9); w.Write(((byte[])v).Length); w.Write((byte[])v); }
		else if (v is Vector3) { Vector3 p = (Vector3)v; w.Write((byte)12); w.Write(p.x); w.Write(p.y); w.Write(p.z); }
		else if (v is Quaternion) { Quaternion q = (Quaternion)v; w.Write((byte)13); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
		else if (v is PhotonViewID)
		{
			PhotonViewID vid = (PhotonViewID)v;
			w.Write((byte)14); w.Write(vid.ID); w.Write(vid.owner != null ? vid.owner.ID : 0);
		}
		else if (v is Hashtable)
		{
			Hashtable h = (Hashtable)v;
			w.Write((byte)11); w.Write(h.Count);
			foreach (DictionaryEntry e in h) { Write(w, e.Key); Write(w, e.Value); }
		}
		else if (v is Array)
		{
			Array a = (Array)v;
			w.Write(v is string[] ? (byte)15 : (byte)10); w.Write(a.Length);
			foreach (object o in a) Write(w, o);
		}
		else throw new ArgumentException("PhotonLink can't send a " + v.GetType());
	}

	internal static object Read(BinaryReader r)
	{
		byte tag = r.ReadByte();
		switch (tag)
		{
			case 0: return null;
			case 1: return r.ReadBoolean();
			case 2: return r.ReadByte();
			case 3: return r.ReadInt16();
			case 4: return r.ReadInt32();
			case 5: return r.ReadInt64();
			case 6: return r.ReadSingle();
			case 7: return r.ReadDouble();
			case 8: return r.ReadString();
			case 9: return r.ReadBytes(r.ReadInt32());
			case 12: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 13: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 14: { int vid = r.ReadInt32(); int actor = r.ReadInt32(); return new PhotonViewID(vid, actor == 0 ? null : PlayerOf(actor)); }
			case 11:
			{
				Hashtable h = new Hashtable();
				for (int n = r.ReadInt32(); n > 0; n--) { object k = Read(r); h[k] = Read(r); }
				return h;
			}
			case 10:
			case 15:
			{
				int n = r.ReadInt32();
				Array a = tag == 15 ? (Array)new string[n] : new object[n];
				for (int i = 0; i < n; i++) a.SetValue(Read(r), i);
				return a;
			}
			default: throw new IOException("bad tag " + tag);
		}
	}

	/// <summary>A value as bytes (RPCs and view states travel so through the server).</summary>
	internal static byte[] Pack(object v)
	{
		MemoryStream ms = new MemoryStream();
		Write(new BinaryWriter(ms), v);
		return ms.ToArray();
	}

	internal static object Unpack(byte[] b) { return Read(new BinaryReader(new MemoryStream(b))); }
}
