// Stand-in for Photon's PhotonStream and PhotonMessageInfo. With no second machine no view state
// is ever sent, so the stand-in never calls OnPhotonSerializeView; the stream still reads back in
// order what was written to it.
using System.Collections.Generic;

public class PhotonStream
{
	readonly List<object> data = new List<object>();
	int readIndex;

	public bool isWriting { get; private set; }

	public PhotonStream(bool write)
	{
		isWriting = write;
	}

	/// <summary>Writes the value when writing; otherwise reads the next value into it.</summary>
	public void Serialize<T>(ref T value)
	{
		if (isWriting) data.Add(value);
		else if (readIndex < data.Count) value = (T)data[readIndex++];
	}
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	/// <summary>PhotonNetwork.time when the message was sent.</summary>
	public readonly double timestamp;

	internal PhotonMessageInfo(PhotonPlayer sender, double timestamp)
	{
		this.sender = sender;
		this.timestamp = timestamp;
	}
}
