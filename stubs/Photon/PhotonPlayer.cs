// Stand-in for Photon's PhotonPlayer: this game's player or another game's in the same room, with
// its room actor number, name and custom properties (this game's go to the server as they change).
using System.Collections;

public class PhotonPlayer
{
	/// <summary>Actor number in the room, -1 outside a room.</summary>
	public int ID { get; internal set; }
	public string name;
	public readonly bool isLocal;
	public readonly Hashtable customProperties = new Hashtable();

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		ID = id;
		this.name = name;
	}

	/// <summary>Merges the given properties in; a null value removes its key.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		foreach (DictionaryEntry e in propertiesToSet)
		{
			if (e.Value == null) customProperties.Remove(e.Key);
			else customProperties[e.Key] = e.Value;
		}
		if (isLocal) PhotonNetwork.SendPlayer();
	}

	public override string ToString()
	{
		return "#" + ID + " '" + name + "'";
	}
}
