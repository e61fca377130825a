// Stand-in for Photon's PhotonStream and PhotonMessageInfo: the values a view's
// OnPhotonSerializeView writes, in order, sent to the other games (PhotonNetwork.SendViews), where
// the same method reads them back; and who sent a message, when.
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

	internal PhotonStream(bool write, object[] values) : this(write)
	{
		data.AddRange(values);
	}

	internal int Count { get { return data.Count; } }

	internal object[] ToArray() { return data.ToArray(); }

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
