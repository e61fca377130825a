/*
 * Keeps a networked object's position and rotation in step between peers. The owning side writes
 * its controller's transform into the stream on each serialization pass, and remote copies read it
 * into _syncDataRecv and then ease toward it every LateUpdate. The same logic is written once for
 * Photon streams and once for Unity's BitStream, and subclasses override either callback to add
 * fields or to gate it.
 */
using UnityEngine;

//------------------------------------------------------
public class NetworkSyncController : MonoBehaviour
{
	//---------------------------------------------------
	// for lerping
	//---------------------------------------------------
	protected const int _smooth = 5;
	/// <summary>
	/// Stays false until the first packet is read, so the sending side never eases toward the
	/// zeroed receive buffer.
	/// </summary>
	protected bool _isSyncUpdateEnabled;
	
    /// <summary>
    /// Value type: the send and receive copies are separate, and Serialize fills their fields in
    /// place through ref.
    /// </summary>
    protected struct SyncData
    {
        public Vector3 pos;
        public Quaternion rotation;
    }
    

	protected SyncData _syncDataSend;
	protected SyncData _syncDataRecv;
	

	//mutable data...
	protected Transform _transform;
	public NetworkComponentController networkController;
		
	//--------------------------------------------------------------------------------------
	protected IObjectEW _obj
	{
		get { return networkController.Observer;}
	}
	//--------------------------------------------------------------------------------------
	protected ActionController _controller
	{
		get { return (ActionController)networkController.Observer;}
	}

	//--------------------------------------------------------------------------------------
	public virtual void Awake()
	{
		_transform 				= transform;
		
		this._syncDataSend		= new SyncData();
		this._syncDataRecv		= new SyncData();
	}
	
	//--------------------------------------------------------------------------------------
	public virtual void Start()
	{
		this._isSyncUpdateEnabled	= false;
		
		this._syncDataSend.pos		= Vector3.zero;
		// Rotations start at identity because a default Quaternion is all zeros, which is not a
		// valid rotation.
		this._syncDataSend.rotation	= Quaternion.identity;
		
		this._syncDataRecv.pos		= Vector3.zero;
		this._syncDataRecv.rotation	= Quaternion.identity;
	}
	
	//--------------------------------------------------------------------------------------
	/// <summary>
	/// Bind this instance.
	/// 
	/// NOTE: THIS CODE IS NOT USED
	/// </summary>
	public void bind()
	{
		
	}
	
	//--------------------------------------------------------------------------------------
	public virtual void LateUpdate()
	{
		if ( this._isSyncUpdateEnabled && NetworkManager.Instance.IsMultiplayerEnabled)
		{
			// The lerp factor is deltaTime times 5: at 60 fps about 0.083, so each frame closes
			// roughly 8% of the remaining gap; a frame of 0.2 s or longer reaches 1 and snaps,
			// since Lerp clamps.
			_controller.thisTransform.position = Vector3.Lerp(_controller.thisTransform.position, this._syncDataRecv.pos, Time.deltaTime * _smooth);
	        _controller.thisTransform.rotation = Quaternion.Lerp(_controller.thisTransform.rotation, this._syncDataRecv.rotation, Time.deltaTime * _smooth);
		}
	}
	
	//--------------------------------------------------------------------------------------
	protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The writer copies the live transform into the send buffer first, then writes position
		// before rotation; readers must read in that same order.
		if (stream.isWriting) // Sending
        {
			this._syncDataSend.pos 				= _controller.thisTransform.position;
            this._syncDataSend.rotation 		= _controller.thisTransform.rotation;
			        
            stream.Serialize(ref this._syncDataSend.pos);
            stream.Serialize(ref this._syncDataSend.rotation);
        }
        else // receiving
        {
            stream.Serialize(ref _syncDataRecv.pos);
            stream.Serialize(ref _syncDataRecv.rotation);
			
			this._isSyncUpdateEnabled = true;
        }
	}
	
	//--------------------------------------------------------------------------------------
	protected virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Unity networking twin of the Photon callback, with the same fields in the same order.
		if (stream.isWriting) // Sending
        {
			this._syncDataSend.pos 				= _controller.thisTransform.position;
            this._syncDataSend.rotation 		= _controller.thisTransform.rotation;
			        
            stream.Serialize(ref this._syncDataSend.pos);
            stream.Serialize(ref this._syncDataSend.rotation);
        }
        else // receiving
        {
            stream.Serialize(ref _syncDataRecv.pos);
            stream.Serialize(ref _syncDataRecv.rotation);
			
			this._isSyncUpdateEnabled = true;
        }
	}
}
