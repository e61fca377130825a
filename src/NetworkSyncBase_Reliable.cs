/*
 * Passes Photon serialization to NetworkSyncController only while NetworkManager's
 * _isRealiableEnabled flag is true, so this and the unreliable variant take turns on one global
 * switch.
 */
using UnityEngine;

//-----------------------------------------------------------------------------------------
public class NetworkSyncBase_Reliable : NetworkSyncController
{
    void Update()
    {
        if (NetworkManager.Instance._isRealiableEnabled == false)
            return;
    }


    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (NetworkManager.Instance._isRealiableEnabled == false)
            return;

        base.OnPhotonSerializeView(stream, info);
    }
}
