/*
 * Receiver of the raw Game Center peer messages. The Game Center plugin delivers each message by
 * name ("receivedRemoteMode" ...) to the object named "GCReceiver"; each handler hands the bytes
 * on through the matching static event, to which the multiplayer listener subscribes.
 */
using System;
using UnityEngine;

public class GCReceiver : MonoBehaviour
{
	public static event Action<byte[]> wasReceivedRawBytes;
	public static event Action<byte[]> wasReceivedRoomName;
	public static event Action<byte[]> wasReceivedSwitchToHost;
	public static event Action<byte[]> wasReceivedHostStatusIDS;
	public static event Action<byte[]> wasReceivedHostServerRegion;
	public static event Action<byte[]> wasReceivedHostLeaveRoom;
	public static event Action<byte[]> wasReceivedRemoteMode;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void receivedRawBytes(byte[] bytes)
	{
		if (wasReceivedRawBytes != null) wasReceivedRawBytes(bytes);
	}

	public void receivedRoomName(byte[] bytes)
	{
		if (wasReceivedRoomName != null) wasReceivedRoomName(bytes);
	}

	public void receivedSwitchToHost(byte[] bytes)
	{
		if (wasReceivedSwitchToHost != null) wasReceivedSwitchToHost(bytes);
	}

	public void receivedHostStatusIDS(byte[] bytes)
	{
		if (wasReceivedHostStatusIDS != null) wasReceivedHostStatusIDS(bytes);
	}

	public void receivedHostServerRegion(byte[] bytes)
	{
		if (wasReceivedHostServerRegion != null) wasReceivedHostServerRegion(bytes);
	}

	public void receivedHostLeaveRoom(byte[] bytes)
	{
		if (wasReceivedHostLeaveRoom != null) wasReceivedHostLeaveRoom(bytes);
	}

	public void receivedRemoteMode(byte[] bytes)
	{
		if (wasReceivedRemoteMode != null) wasReceivedRemoteMode(bytes);
	}
}
