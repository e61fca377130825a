// Stand-in for Photon's RoomInfo and Room: a room of the Photon server stand-in as the lobby lists
// it (name, players, seats, open and visible flags, custom properties), and the room this game is
// in, whose open and visible flags go to the server as they change.
using System.Collections;
using System.Collections.Generic;

public class RoomInfo
{
	protected internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	protected internal bool isOpen = true;
	protected internal bool isVisible = true;
	internal int listedCount;
	internal PhotonPlayer masterClient;

	public string name { get; private set; }
	public int maxPlayers { get; private set; }
	public int playerCount { get { return players.Count > 0 ? players.Count : listedCount; } }
	public bool open { get { return isOpen; } }
	public bool visible { get { return isVisible; } }
	public readonly Hashtable customProperties = new Hashtable();

	internal RoomInfo(string name, int maxPlayers)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
	}

	public override string ToString()
	{
		return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed")
			+ " " + playerCount + "/" + maxPlayers + " players.";
	}
}

/// <summary>The room the local player is in (PhotonNetwork.room); open and visible can be set.</summary>
public class Room : RoomInfo
{
	internal Room(string name, int maxPlayers) : base(name, maxPlayers) { }

	public new bool open { get { return isOpen; } set { if (isOpen == value) return; isOpen = value; PhotonNetwork.SendFlags(this); } }
	public new bool visible { get { return isVisible; } set { if (isVisible == value) return; isVisible = value; PhotonNetwork.SendFlags(this); } }
}
