/*
 * The network body of one combat object, taken from NetworkManager's sync component prefab: a
 * Photon group with reliable, unreliable and RPC views, and a Unity-network group with the same
 * three. Binding attaches it under the observed unit, gives the views the ids agreed with the other
 * peers, points the sync and RPC scripts at the unit, and tells the unit it is now networked.
 */
using UnityEngine;

public class NetworkComponentController : MonoBehaviour
{
    public GameObject _photonSyncCom;
    public GameObject _networkSyncCom;

    public PhotonView _thisPhotonViewReliable;
    public PhotonView _thisPhotonViewUnreliable;
    public PhotonView _thisPhotonViewRPC;

    public NetworkView _thisNetworkViewReliable;
    public NetworkView _thisNetworkViewUnreliable;
    public NetworkView _thisNetworkViewRPC;

    /// <summary>
    /// The RPC view id as text, for logs.
    /// </summary>
    public string strViewID = string.Empty;

    private IObjectEW _observer;

    public IObjectEW Observer
    {
        get { return _observer; }
    }

    public void BindNetworkViewByPhoton(IObjectEW observer, PhotonViewID reliableID, PhotonViewID unreliableID, PhotonViewID rpcID)
    {
        _thisPhotonViewReliable.viewID = reliableID;
        _thisPhotonViewUnreliable.viewID = unreliableID;
        _thisPhotonViewRPC.viewID = rpcID;
        strViewID = rpcID != null ? rpcID.ID.ToString() : string.Empty;
        Bind(observer);
    }

    public void BindNetworkViewByUnity(IObjectEW observer, NetworkViewID reliableID, NetworkViewID unreliableID, NetworkViewID rpcID)
    {
        _thisNetworkViewReliable.viewID = reliableID;
        _thisNetworkViewUnreliable.viewID = unreliableID;
        _thisNetworkViewRPC.viewID = rpcID;
        strViewID = rpcID.ToString();
        Bind(observer);
    }

    /// <summary>
    /// The component object becomes a child of the unit, so a view's root is the unit itself.
    /// </summary>
    private void Bind(IObjectEW observer)
    {
        _observer = observer;
        observer.Networkcontroller = this;

        transform.parent = observer.thisTransform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        foreach (NetworkRPCController rpc in GetComponentsInChildren<NetworkRPCController>(true))
        {
            rpc.networkController = this;
        }
        foreach (NetworkSyncController sync in GetComponentsInChildren<NetworkSyncController>(true))
        {
            sync.networkController = this;
        }

        observer.OnNetworkInstance();
    }
}
