/*
 * Base of every combat object (units, weapons, armour, attack and skill modules). It caches the
 * object's transform and GameObject, says what kind of object it is, holds the unit's animation
 * viewer and its network binding: IsMine is true offline and for objects whose RPC view this peer
 * owns, and SendRPC sends through the bound Photon or Unity view. Awake, Start, Spawn and
 * OnNetworkInstance are the hooks subclasses extend.
 */
using UnityEngine;

public class IObjectEW : MonoBehaviour
{
    [HideInInspector]
    public EW_OBJECT_TYPE _objectType = EW_OBJECT_TYPE.OBJ_CHARACTER;

    // Weight used by the hurt module when a hit pushes the object.
    public float _mass = 1.0f;

    protected AnimationViewer _aniViewer;

    [HideInInspector]
    public NetworkComponentController _networkcontroller;

    private Transform _thisTransform;
    private GameObject _thisObject;

    public Transform thisTransform
    {
        get
        {
            if (_thisTransform == null)
            {
                _thisTransform = transform;
            }
            return _thisTransform;
        }
    }

    public GameObject thisObject
    {
        get
        {
            if (_thisObject == null)
            {
                _thisObject = gameObject;
            }
            return _thisObject;
        }
    }

    public EW_OBJECT_TYPE ObjectType
    {
        get { return _objectType; }
        set { _objectType = value; }
    }

    public float Mass
    {
        get { return _mass; }
    }

    public AnimationViewer AniViewer
    {
        get { return _aniViewer; }
        set { _aniViewer = value; }
    }

    public NetworkComponentController Networkcontroller
    {
        get { return _networkcontroller; }
        set { _networkcontroller = value; }
    }

    /// <summary>
    /// Synced only while multiplayer runs and the object is bound to a network component.
    /// </summary>
    public bool IsNetworkSyncEnabled
    {
        get
        {
            return _networkcontroller != null && NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled;
        }
    }

    /// <summary>
    /// Offline every object is this peer's own; bound objects belong to whoever owns their RPC
    /// view.
    /// </summary>
    public bool IsMine
    {
        get
        {
            if (!IsNetworkSyncEnabled)
            {
                return true;
            }
            if (NetworkManager.Instance.IsPhotonEnabled)
            {
                PhotonView view = _networkcontroller._thisPhotonViewRPC;
                if (view == null)
                {
                    return false;
                }
                // A view nobody owns belongs to the master client.
                return view.owner != null ? view.owner.isLocal : PhotonNetwork.isMasterClient;
            }
            return _networkcontroller._thisNetworkViewRPC != null && _networkcontroller._thisNetworkViewRPC.isMine;
        }
    }

    protected virtual void Awake()
    {
        _thisTransform = transform;
        _thisObject = gameObject;
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Brings the object into play with its attributes and spawn id; units override it.
    /// </summary>
    public virtual void Spawn(AttributeList abl, string id)
    {
    }

    /// <summary>
    /// Called when the network layer has created and bound this object.
    /// </summary>
    public virtual void OnNetworkInstance()
    {
    }

    // Renderers of the visible model, kept for material effects.
    protected Renderer[] _renderers;

    public virtual void UpdateRender(Renderer[] renderers)
    {
        _renderers = renderers;
    }

    /// <summary>
    /// Sends an RPC to the peers chosen by mode through the bound view; unbound objects send
    /// nothing.
    /// </summary>
    public void SendRPC(string methodName, RPCMode mode, params object[] args)
    {
        if (!IsNetworkSyncEnabled)
        {
            return;
        }

        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            if (_networkcontroller._thisPhotonViewRPC == null)
            {
                return;
            }
            PhotonTargets targets = PhotonTargets.All;
            switch (mode)
            {
                case RPCMode.Others:
                    targets = PhotonTargets.Others;
                    break;
                case RPCMode.Server:
                    targets = PhotonTargets.MasterClient;
                    break;
                case RPCMode.AllBuffered:
                    targets = PhotonTargets.AllBuffered;
                    break;
                case RPCMode.OthersBuffered:
                    targets = PhotonTargets.OthersBuffered;
                    break;
            }
            _networkcontroller._thisPhotonViewRPC.RPC(methodName, targets, args);
        }
        else if (_networkcontroller._thisNetworkViewRPC != null)
        {
            _networkcontroller._thisNetworkViewRPC.RPC(methodName, mode, args);
        }
    }
}
