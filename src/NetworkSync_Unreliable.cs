using UnityEngine;

/// <summary>
/// 
/// From the photon documentation: 
/// Which part can be reliable and can unreliable?
///	In short: Reliable must be the semantic relevant part of the game.
///	If it cannot be dropped, it is reliable. You cannot let EQ get lost.
///
///After a reliable event is generated the peer ensures it’s receipt by the other peer. 
///	This means the message is resent (at most 5 times) until an acknowledgment 
///	(with the original message’s sequence number) is received from the peer.
/// </summary>

[AddComponentMenu("Network Sync/Sync Reliable Component")]

public class NetworkSync_Unreliable : NetworkSyncController
{

	private void OnEnable()
	{
		//this is for interrupt
		this.enabled = true;
	}
	
	//--------------------------------------------------------------------------------------
    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		base.OnPhotonSerializeView(stream, info);
		
		if (stream.isWriting) // Sending
        {
        } 
        else // receiving
        {
			if ( _controller  )
			{
				this._isSyncUpdateEnabled = true;
			}
        }

	}
	
	//--------------------------------------------------------------------------------------
	protected override void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		base.OnSerializeNetworkView(stream, info);

		if (stream.isWriting) // Sending
        {
        } 
        else // receiving
        {
			this._isSyncUpdateEnabled = true;
        }
	}
}
