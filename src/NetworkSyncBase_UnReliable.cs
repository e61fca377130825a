/*
 * Mirror of the reliable gate: Photon serialization reaches NetworkSyncController only while
 * _isRealiableEnabled is false.
 */
using UnityEngine;
//-----------------------------------------------------------------------------------------
public class NetworkSyncBase_Unreliable : NetworkSyncController
{
	void Update()
	{
		if (NetworkManager.Instance._isRealiableEnabled)
			return;
	}


    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
		if (NetworkManager.Instance._isRealiableEnabled)
			return;

        base.OnPhotonSerializeView(stream, info);
    }
}
