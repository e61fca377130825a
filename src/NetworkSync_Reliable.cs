/*
 * Carries gameplay state that must not be lost: hit points, state, attack index, action flags,
 * level and charge progress. Writers fill _syncDataSend_R from the controller and then serialize;
 * readers deserialize into _syncDataRecv_R and copy the values onto the controller. Base fields go
 * for every object, and a block of player fields follows only when the object is a player, so both
 * ends must see the same object type or the stream falls out of step. Both callbacks are
 * overridden without calling the base, so this component sends no position, and the Photon and
 * Unity paths send different fields in different orders.
 */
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
[AddComponentMenu("Network Sync/Sync UnReliable Component")]
public class NetworkSync_Reliable : NetworkSyncController
{
	
    protected struct SyncData_R
    {
		public float		hitPoint;
		/// <summary>
		/// Sender's FullHpValue; sent only on the Photon path.
		/// </summary>
		public float		maxhitPoint;
		/// <summary>
		/// Copied to the receiver's BulletRandSeed on both paths.
		/// </summary>
		public int			bulletRandSeed;
		public short		currentAttackIdx;
		/// <summary>
		/// Sender's profile HP for its current level; the receiver writes it into Hit_Params[0].
		/// </summary>
		public float 		hitPointMax;
		
		/// <summary>
		/// The whole ActionSwitchFlag value, replaced on the receiver in one assignment.
		/// </summary>
		public int			actionSwitchFlag;
		public short		currentState;
		public short		defenseStep;
		public int			level;

		public short		currentChargingLv;
		/// <summary>
		/// The receiver compares it with 2 to decide whether to stop charging effects.
		/// </summary>
		public short		chargeStep;
    }
    
	protected SyncData_R _syncDataSend_R;
	protected SyncData_R _syncDataRecv_R;

	public override void Awake()
	{
		// Base Awake runs first so the position buffers and cached transform exist too.
		base.Awake();
		
		this._syncDataSend_R	= new SyncData_R();
		this._syncDataRecv_R	= new SyncData_R();
	}
	
	//--------------------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
		
		this._syncDataSend_R.hitPoint 				= 0.0f;
		this._syncDataSend_R.maxhitPoint			= 0.0f;
		this._syncDataSend_R.bulletRandSeed 		= 0;
		this._syncDataSend_R.actionSwitchFlag		= 0;
		this._syncDataSend_R.currentState			= 0;
		this._syncDataSend_R.defenseStep			= 0;
		this._syncDataSend_R.level					= 0;
		this._syncDataSend_R.currentChargingLv		= 0;
		this._syncDataSend_R.chargeStep				= 0;
		this._syncDataSend_R.currentAttackIdx		= 0;
		
		this._syncDataRecv_R.hitPoint 				= 0.0f;
		this._syncDataRecv_R.maxhitPoint			= 0.0f;
		this._syncDataRecv_R.bulletRandSeed 		= 0;
		this._syncDataRecv_R.actionSwitchFlag		= 0;
		this._syncDataRecv_R.currentState			= 0;
		this._syncDataRecv_R.defenseStep			= 0;
		this._syncDataRecv_R.level					= 0;
		this._syncDataRecv_R.currentChargingLv		= 0;
		this._syncDataRecv_R.chargeStep				= 0;
		this._syncDataRecv_R.currentAttackIdx		= 0;
	}   

	//--------------------------------------------------------------------------------------
	
	private void OnEnable()
	{
		//this is for interrupt
		this.enabled = true;
	}
	
	//--------------------------------------------------------------------------------------
	
    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
        if (stream.isWriting) // Sending
        {
			// With no controller the fields keep their previous values yet are still written, so
			// the four base fields always go out.
			if ( _controller )
			{
				_syncDataSend_R.hitPoint		= _controller.HitPoint;
				_syncDataSend_R.bulletRandSeed	= _controller.BulletRandSeed;
				_syncDataSend_R.currentState	= _controller.CurrentState;
				_syncDataSend_R.currentAttackIdx= (short)_controller.CurrentAttackIdx;
	
				// Player-only fields are filled here and written only under the same test below;
				// for other objects they are neither refreshed nor sent.
				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					PlayerWarrior pc			= (PlayerWarrior)_controller;
					_syncDataSend_R.maxhitPoint	= pc.FullHpValue;
					_syncDataSend_R.actionSwitchFlag = _controller.ActionSwitchFlag;
					_syncDataSend_R.defenseStep		= _controller.DefenseStep;
					// Taken from the local player profile, not from the controller.
					_syncDataSend_R.hitPointMax		=  GameManager.Instance.PlayerProfile.GetCurrentLevelHp();
					_syncDataSend_R.level			= pc.Level;
			
					_syncDataSend_R.currentChargingLv = pc.CurrentChargeSkill.CurrentChargingLv;
					_syncDataSend_R.chargeStep		= (short)pc.CurrentChargeSkill.CurrentChargeStep;
					
				}
			} 
			
			stream.Serialize(ref _syncDataSend_R.hitPoint);
			stream.Serialize(ref _syncDataSend_R.bulletRandSeed);
			stream.Serialize(ref _syncDataSend_R.currentState);
			stream.Serialize(ref _syncDataSend_R.currentAttackIdx);
			 
			if ( _controller  &&  _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
			{
				stream.Serialize(ref _syncDataSend_R.maxhitPoint);
				stream.Serialize(ref _syncDataSend_R.actionSwitchFlag);
				stream.Serialize(ref _syncDataSend_R.defenseStep);
				stream.Serialize(ref _syncDataSend_R.hitPointMax);
				stream.Serialize(ref _syncDataSend_R.level);
				
				stream.Serialize(ref _syncDataSend_R.currentChargingLv);
				stream.Serialize(ref _syncDataSend_R.chargeStep);
				
			}					
        } 
        else // receiving
        {
			// Base fields are always read first, in the writer's order, even without a controller.
			stream.Serialize(ref _syncDataRecv_R.hitPoint);
			stream.Serialize(ref _syncDataRecv_R.bulletRandSeed);
			stream.Serialize(ref _syncDataRecv_R.currentState);
			stream.Serialize(ref _syncDataRecv_R.currentAttackIdx);
			 
			if ( _controller )
			{
				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					stream.Serialize(ref _syncDataRecv_R.maxhitPoint);
					stream.Serialize(ref _syncDataRecv_R.actionSwitchFlag);
					stream.Serialize(ref _syncDataRecv_R.defenseStep);
					stream.Serialize(ref _syncDataRecv_R.hitPointMax);
					stream.Serialize(ref _syncDataRecv_R.level);
					
					stream.Serialize(ref _syncDataRecv_R.currentChargingLv);
					stream.Serialize(ref _syncDataRecv_R.chargeStep);
				}
				else if(_controller.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && !_controller.IsBornOver)
				{
					// Enemies that have not finished spawning keep their local state; the base
					// fields already read are discarded.
					return;
				}
				
				// These three fields apply to every object that gets this far, players and NPCs
				// alike.
				_controller.BulletRandSeed			= _syncDataRecv_R.bulletRandSeed;
				_controller.CurrentState			= _syncDataRecv_R.currentState;
				_controller.CurrentAttackIdx		= _syncDataRecv_R.currentAttackIdx;

				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					PlayerWarrior pc				= (PlayerWarrior)_controller;
					// FullHpValue is set before HitPoint, so the new maximum is in place when
					// health is assigned.
					pc.FullHpValue					= _syncDataRecv_R.maxhitPoint;
					pc.HitPoint						= _syncDataRecv_R.hitPoint;
					_controller.ActionSwitchFlag	= _syncDataRecv_R.actionSwitchFlag;
					
					// Buffs start only when the flag is set remotely and the buff is not yet
					// running locally, so repeated packets do not add it again.
					if ( pc.HasActionSwitchFlag(EW_ACTION.SWITCH_DEFENCE_MAX) && 
						 !pc.IsDedendBuffActive ) 
					{
						pc.AddDefBuff();
					}
					
					if (  pc.HasActionSwitchFlag(EW_ACTION.SWITCH_ATTACK_GROGGY) && 
						  !pc.IsAttackGBuffActive )
					{
						pc.AddAttBuff();
					}
					
					
					_controller.DefenseStep			= _syncDataRecv_R.defenseStep;
					// Slot 0 of Hit_Params receives the sender's level HP.
					_controller.Hit_Params[0]			= _syncDataRecv_R.hitPointMax;
					pc.Level						= _syncDataRecv_R.level;
					
					// The HUD level text is refreshed on every player packet.
					CombatController.Instance._hud.SetLevelText(pc._NID, pc.Level);
					
					pc.CurrentChargeSkill.CurrentChargingLv		= _syncDataRecv_R.currentChargingLv; // current Charging Level
					
					// Charging particles and the looping sound stop when the step is 2 or the
					// charging flag has been cleared.
					if(_syncDataRecv_R.chargeStep == 2 ||
						!_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_CHARGING))
					{
						pc.CurrentChargeSkill.StopAllChargingParticleEffect();
						SoundManager.Instance.StopSoundEffect("charging_loop");
					}
				}
				else  // for NPC
				{
					// NPC health follows the sender only while local health is above zero; once it
					// reaches zero locally, later packets no longer change it.
					if ( _controller.HitPoint > 0.0f )
					{
						_controller.HitPoint	= _syncDataRecv_R.hitPoint;
					}
					// An NPC reported inactive is forced into the destroy state, and one in
					// knockback or down has its no-damage flag cleared.
					if ( (EW_STATE_LIST)_controller.CurrentState == EW_STATE_LIST.STATE_INACTIVE )
					{
						_controller.SetNextState(EW_STATE_LIST.STATE_DESTORY, true);
					}	
					else if ( (EW_STATE_LIST)_controller.CurrentState == EW_STATE_LIST.STATE_KNOCKBACK ||
							  (EW_STATE_LIST)_controller.CurrentState == EW_STATE_LIST.STATE_DOWN 			)
					{
						_controller.ClearActionSwitchFlag(EW_ACTION.SWITCH_NODAMAGE);
					}	
				}	
			}

			
			
        }
	}

	//--------------------------------------------------------------------------------------
	
	protected override void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// The Unity path sends fewer fields: no attack index or maximum HP, and the state only for
		// players.
		if (stream.isWriting) // Sending
        {
			if ( _controller )
			{
				_syncDataSend_R.hitPoint		= _controller.HitPoint;
				_syncDataSend_R.bulletRandSeed	= _controller.BulletRandSeed;
				
				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					PlayerWarrior pc			= (PlayerWarrior)_controller;
					_syncDataSend_R.actionSwitchFlag= _controller.ActionSwitchFlag;
					_syncDataSend_R.currentState= _controller.CurrentState;
					_syncDataSend_R.defenseStep		= _controller.DefenseStep;
					_syncDataSend_R.hitPointMax		=  GameManager.Instance.PlayerProfile.GetCurrentLevelHp();
					_syncDataSend_R.level			= pc.Level;	
					_syncDataSend_R.currentChargingLv = pc.CurrentChargeSkill.CurrentChargingLv;
					_syncDataSend_R.chargeStep		= (short)pc.CurrentChargeSkill.CurrentChargeStep;
					
				}
			} 
			// Only two fields go out for every object; the player block follows in a different
			// order from the Photon path.
			stream.Serialize(ref _syncDataSend_R.hitPoint);
			stream.Serialize(ref _syncDataSend_R.bulletRandSeed);
			 
			if ( _controller  &&  _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
			{
				stream.Serialize(ref _syncDataSend_R.actionSwitchFlag);
				stream.Serialize(ref _syncDataSend_R.currentState);
				stream.Serialize(ref _syncDataSend_R.defenseStep);
				stream.Serialize(ref _syncDataSend_R.hitPointMax);
				stream.Serialize(ref _syncDataSend_R.level);
				
				stream.Serialize(ref _syncDataSend_R.currentChargingLv);
				stream.Serialize(ref _syncDataSend_R.chargeStep);
				
			}					
        } 
        else // receiving
        {
			stream.Serialize(ref _syncDataRecv_R.hitPoint);
			stream.Serialize(ref _syncDataRecv_R.bulletRandSeed);
			 
			if ( _controller )
			{
				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					stream.Serialize(ref _syncDataRecv_R.actionSwitchFlag);
					stream.Serialize(ref _syncDataRecv_R.currentState);
					stream.Serialize(ref _syncDataRecv_R.defenseStep);
					stream.Serialize(ref _syncDataRecv_R.hitPointMax);
					stream.Serialize(ref _syncDataRecv_R.level);
					
					stream.Serialize(ref _syncDataRecv_R.currentChargingLv);
					stream.Serialize(ref _syncDataRecv_R.chargeStep);
				}
				
				_controller.BulletRandSeed			= _syncDataRecv_R.bulletRandSeed;

				if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				{
					PlayerWarrior pc				= (PlayerWarrior)_controller;
					// Players take HitPoint directly here, with no maximum set first.
					pc.HitPoint						= _syncDataRecv_R.hitPoint;
					_controller.ActionSwitchFlag	= _syncDataRecv_R.actionSwitchFlag;
					_controller.CurrentState		= _syncDataRecv_R.currentState;
					_controller.DefenseStep			= _syncDataRecv_R.defenseStep;
					_controller.Hit_Params[0]		= _syncDataRecv_R.hitPointMax;
					pc.Level						= _syncDataRecv_R.level;
					
					CombatController.Instance._hud.SetLevelText(pc._NID, pc.Level);
					
					pc.CurrentChargeSkill.CurrentChargingLv		= _syncDataRecv_R.currentChargingLv;
					
					if(_syncDataRecv_R.chargeStep == 2 ||
						!_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_CHARGING))
					{
						pc.CurrentChargeSkill.StopAllChargingParticleEffect();
					}
				}
				else if ( _controller.HitPoint > 0.0f )  // for NPC
				{
					// NPC health uses the same above-zero rule as the Photon path; no state is
					// applied to NPCs on this path.
					_controller.HitPoint	= _syncDataRecv_R.hitPoint;
				}
			}
        }
	}
}
