/*
 * Applies remote procedure calls to one networked game object, reached through
 * networkController.Observer and cast to ActionController, PlayerWarrior or EnemyBossDragon as
 * each handler needs. Incoming calls change animation state and apply damage from a remote
 * attacker, found by its Photon or Unity view ID. Others edit the threat list on the server, load
 * another player's name, layer, skills, gear and hit parameters, drive boss stages and the god
 * flag, play effects, and measure message delay. Handlers keep no state of their own between
 * calls; they write onto the observer or onto shared managers such as GameManager,
 * CombatController and NetworkManager.
 */
using UnityEngine;

using System;
using System.Globalization;

[AddComponentMenu("Network Sync/RPC Controller  Component")]
public class NetworkRPCController : MonoBehaviour
{
	//mutable data...
	protected Transform _transform;
	/// <summary>
	/// Must be assigned before any call arrives: every property below reads its Observer without a
	/// null check.
	/// </summary>
	public NetworkComponentController networkController;
	
	//--------------------------------------------------------------------------------------
	protected IObjectEW _obj
	{
		get { return networkController.Observer;}
	}
	//--------------------------------------------------------------------------------------
	protected ActionController _controller
	{
		// Explicit cast, so it throws InvalidCastException if the observer is not an
		// ActionController; a null observer passes through as null.
		get { return (ActionController)networkController.Observer;}
	}
				
	//--------------------------------------------------------------------------------------	
	/// Get the player...
	protected PlayerWarrior _player
	{
		get 
		{
			// Chooses by ObjectType rather than by runtime type: it returns null for non-players
			// instead of throwing, but the cast still throws if an object reports OBJ_PLAYER
			// without being a PlayerWarrior.
			if ( _obj.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER )
				return (PlayerWarrior)networkController.Observer;
			else
				return null;
		}
	}
	
	/********************************************************
	* Methods...
	* 
	********************************************************/
	
	/// <summary>
	/// Awake this instance.
	///This is the first thing that gets called as soon as this script is live in the scene
	/// </summary>
	void Awake()
	{
		_transform 			= transform;
	}
	
	/// <summary>
	/// Start this instance.
	///This function is called before the first pass of Update and LateUpdate after the instantiation
	/// </summary>
	void Start()
	{
		
	}
	


	#region /*public methods...*/
	//------------------------------------------------------------------------		
	[RPC]
	public void OnRPCChangeState(int stateCode, bool force, 
									int eventType, int eventParam)
	{
		// Players log and proceed; enemies whose IsBornOver is still false drop the call entirely;
		// every other type proceeds without logging.
		if (_controller.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
		{
			Logger.log(LOG_TYPE.NetworkDebug, "OnRPCChangeState + viewID = " + _controller.Networkcontroller.strViewID + ", isMine = " + _controller.IsMine );
		}
		else if ( _controller.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && !_controller.IsBornOver )
		{
			return;
		}
		
		// Event type and parameter are stored on the viewer before OnChangeStateInteral runs, so
		// they are already in place when the new state starts.
		_controller.AniViewer._currentEventType = (EW_ANI_EVENT_TYPE)eventType;
		_controller.AniViewer._currentEventParam = eventParam;
		
		// The hit-back list is emptied for every accepted state change, before the switch itself.
		_controller.ClearHitBackList();
		_controller.AniViewer.OnChangeStateInteral(stateCode, force, 1.0f);
	}
	
	//------------------------------------------------------------------------		
	[RPC]
	public void OnRPCBind(string _id)
	{
		// Binding applies only to enemies; calls on any other object type are ignored without
		// logging.
		if ( _controller.ObjectType != EW_OBJECT_TYPE.OBJ_ENEMY )
			return;
		
		// The coroutine is started on this component, so Unity stops it if this object is
		// destroyed or deactivated; GameManager receives the observer's own GameObject and the id
		// as sent.
		StartCoroutine(GameManager.Instance.OnBind(_controller.Networkcontroller.Observer.gameObject, _id));
		
		Logger.log(LOG_TYPE.NetworkDebug, "OnRPCBind + viewID = " + _controller.Networkcontroller.strViewID + ",objtype =" + _controller.ObjectType );
	}
	
	//------------------------------------------------------------------------		
	[RPC]
	public void OnRPCHurtPhoton(PhotonViewID attackerPlayerViewID, Vector3 pos, 
								float damage,int eht, int currWeaponIdx, bool isCriticalHit,
								int damageType)
	{
		// The attacker is resolved from its numeric view ID and then the root of that view's
		// hierarchy is taken, so the IObjectEW must live on the root object; the next lines use it
		// without a check.
		PhotonView view = PhotonView.Find(attackerPlayerViewID.ID);
		GameObject character = (view != null) ? view.transform.root.gameObject : null;
		
		if ( character == null)
		{
			Logger.logError(LOG_TYPE.NetworkDebug, "Don't find attacker player");
			return;
		}	
		
		// Same-type hits are dropped only for non-player attackers: an enemy hitting an enemy
		// returns, while a player hitting a player goes on.
		IObjectEW attackerObj = character.GetComponent<IObjectEW>();
		
		//target type is same...it is not attackable
		if (attackerObj.ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER && attackerObj.ObjectType == _controller.ObjectType)
			return;
		
		ActionController attackerController = (ActionController)attackerObj;
		
		// IsValidIndex rejects a null weapon list as well as an out-of-range index, logging before
		// returning.
		if ( !IsValidIndex(attackerController._currentWeapon, currWeaponIdx) )
		{
			Logger.logError(LOG_TYPE.NetworkDebug, "Invalid weapon index");
			return;
		}
		
		// The as cast yields null for a weapon that is not an Attacker, and such a hit is dropped
		// without a log.
		Attacker attacker 	= attackerController._currentWeapon[currWeaponIdx] as Attacker;;
		if ( attacker == null )
			return;
		// Pre-increments the owner's counter and stamps the result on the weapon; with AttackID at
		// 7, both become 8, giving this hit a fresh id.
		attacker._attackID 	= ++attacker.Owner.AttackID;   // id to check if the the same if dupe
		attacker.HitType	= (EW_HIT_TYPE)eht;	
		
		
		// Checked after the id bump, so a hit blocked by invincibility or god mode still advances
		// the attacker's AttackID.
		if(	_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_INVINCIBLE) ||
			_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_GOD)  )
		{
			return;
		}
		
		this._controller.OnHurt(attacker, pos, attacker.HitType, false, false, isCriticalHit, damage, (EW_HIT_DAMAGE_TYPE)damageType);
	}
		
	
	//------------------------------------------------------------------------		
	[RPC]
	public void OnRPCHurtUnity(NetworkViewID attackerPlayerViewID, Vector3 pos, 
								float damage,int eht, int currWeaponIdx, bool isCriticalHit,
								int damageType)
	{
		// Unity networking path of the same hurt handling; the view is looked up with the whole
		// NetworkViewID rather than a numeric ID.
		NetworkView view = NetworkView.Find(attackerPlayerViewID);
		GameObject character = (view != null) ? view.transform.root.gameObject : null;
		
		if ( character == null)
		{
			Logger.logError(LOG_TYPE.NetworkDebug, "Don't find attacker player");
			return;
		}	
		
		IObjectEW attackerObj = character.GetComponent<IObjectEW>();
		// Unlike the Photon path, any same-type pair is rejected here, players included.
		if(attackerObj.ObjectType == _controller.ObjectType)
		{
			return;
		}
		
		// Here invincibility is tested before the weapon lookup, so a blocked hit leaves AttackID
		// untouched.
		if(	_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_INVINCIBLE) ||
			_controller.HasActionSwitchFlag(EW_ACTION.SWITCH_GOD)  )
		{
			return;
		}
		
		ActionController attackerController = (ActionController)attackerObj;
		
		if ( !IsValidIndex(attackerController._currentWeapon, currWeaponIdx) )
		{
			Logger.logError(LOG_TYPE.NetworkDebug, "Invalid weapon index");
			return;
		}
		
		Attacker attacker 	= attackerController._currentWeapon[currWeaponIdx] as Attacker;;
		if ( attacker == null )
			return;
		attacker._attackID 	= ++attacker.Owner.AttackID;   // id to check if the the same if dupe
		attacker.HitType	= (EW_HIT_TYPE)eht;	
		
		this._controller.OnHurt(attacker, pos, attacker.HitType, false, false, isCriticalHit, damage, (EW_HIT_DAMAGE_TYPE)damageType);
	}
	
	//------------------------------------------------------------------------		
	#endregion
	#region /*Common */
	//------------------------------------------------------------------------		
	
	[RPC]
	protected void OnRPCDestroyObject()
	{
		this._controller.OnDestroyObject();
	}
	
	//--------------------------------------------------------------------------------------
	#endregion
	
	#region /* Player RPC*/
	//------------------------------------------------------------------------		
	[RPC]
	private void OnRPCRemoveFromThreat()
	{
		// Threat list changes are applied only on the server; clients receiving this call do
		// nothing.
		if(NetworkManager.Instance._isServer == false)
			return;
		
		this._player.OnRemoveFromThreat();
	}

	//------------------------------------------------------------------------		
	[RPC]
	private void OnRPCAddToThreat()
	{
		if(NetworkManager.Instance._isServer == false)
			return;
		
		this._player.OnAddToThreat();
	}
	
	
	//------------------------------------------------------------------------		
	[RPC]
	private void OnRPCGetPlayerInfo(int NID, 
									string nickName,
									int dashDamageLvl,
									int dashRageLvl,
									int dashSpecialLvl,
									
									int defenseDamageLvl,
									int defenseRageLvl,
									int defenseSpecialLvl,
									
									int chargeDamageLvl,
									int chargeRageLvl,
									int chargeSpecialLvl,
									
									int dragonPoint,
									bool canGetReward
									)
	{
		// Stores the other player's dragon point globally before any field of the player is
		// touched.
		GameManager.Instance.OtherDragpnPoint	= dragonPoint;
		
		CombatController.Instance._hud.ShowOtherTitle();
		
		// NID and nickname are set first because the layer choice and the HUD calls below read
		// them back from the player.
		this._player._NID 		= NID;
		this._player._NickName 	= nickName;
		// Without PvP every remote player goes on LAYER_PLAYER; with PvP, NID 0 stays on
		// LAYER_PLAYER and any other NID, such as 3, moves to LAYER_PLAYER_2.
		if ( NetworkManager.Instance.IsPVPEnabled == false)
			this._player.thisObject.layer = EW_CONST.LAYER_PLAYER;
		else
		{
			if ( _player._NID == 0 )
				this._player.thisObject.layer = EW_CONST.LAYER_PLAYER;
			else
				this._player.thisObject.layer = EW_CONST.LAYER_PLAYER_2;
		}
		
		GameManager.Instance.CanOtherGetArenaReward = canGetReward;
		CombatController.Instance.OnSetNickNameText(this._player._NID, this._player._NickName);
		CombatController.Instance.OnSetDetailInfo(this._player._NID);
		// The indicator coroutine runs on the player, not on this component, so its lifetime
		// follows the player object.
		this._player.StartCoroutine(this._player.BindPlayerIndicator(NID));
		
		// Each skill takes its damage, rage and special levels in that order; the defense skill is
		// cast to WarriorDefense, which throws if it is some other type.
		this._player.CurrentAttackSkill.SetSkillData(dashDamageLvl,
													dashRageLvl,
													dashSpecialLvl);
		((WarriorDefense)this._player.CurrentDefenseSkill).SetSkillData(
													defenseDamageLvl,
													defenseRageLvl,
													defenseSpecialLvl);
		
		this._player.CurrentChargeSkill.SetSkillData(chargeDamageLvl,
													chargeRageLvl,
													chargeSpecialLvl);
	}

	//------------------------------------------------------------------------		
	[RPC]
	private void OnRPCRebindEquip(string strEquipmentIds,
									string strHitParams,
									int weaponLv, float maxHp)
	{
		// Equipment ids arrive as one comma-separated string and are handed over as split strings,
		// together with the weapon level.
		string[] params1 = strEquipmentIds.Split(',');
		
		this._player.EquipAllIds(params1, weaponLv);
		
		string[] params2 = strHitParams.Split(',');
		
		// Stops at the shorter of the two lengths: with "1.5,2" and three hit params, slots 0 and
		// 1 become 1.5 and 2, and slot 2 keeps its old value; surplus values are ignored.
		for(int i=0; i<params2.Length && IsValidIndex(this._player.Hit_Params, i); ++i)
		{
			// Invariant culture makes '.' the decimal mark whatever the device locale; a
			// non-numeric entry throws FormatException and leaves later slots unchanged.
			this._player.Hit_Params[i] = float.Parse(params2[i], CultureInfo.InvariantCulture);
		}
		
		// Both maximum and current HP are set to maxHp, so a rebind also restores full health.
		this._player.FullHpValue		= maxHp;
		this._player.HitPoint 			= maxHp;
	}
	
	//------------------------------------------------------------------------	
	[RPC]
	protected void OnRPCPlayEffect(string effectName)
	{
		_player.AniViewer._particleListArray.PlayParticle(effectName);
	}
	//------------------------------------------------------------------------		
	[RPC]
	protected void OnRPCGetFinalScore(int totalScore, string rank)
	{
		// The score is echoed to the console only while the console is active; it is applied to
		// the player either way.
		if(ConsoleManager.Instance.IsActive)
		{
			ConsoleManager.Instance.OutputToConsole("OnRPCGetFinalScore " + totalScore, 
												EW_OUTPUT_TYPE.NETWORK);
		}
		this._player.SetScoresAndRank(totalScore, rank);
	}
	
	//--------------------------------------------------------------------------------------
	[RPC]
	private void OnRPCGangnumEnabled(bool isEnabled)
	{
		this._player.OnGangnumEnabled(isEnabled);
	}
	
	//------------------------------------------------------------------------	
	[RPC]
	private void OnRPCAddDot(int dotType, float p1, float p2)
	{
		// Unity's bool test on the player is false for null and for destroyed objects, so dot
		// effects on a non-player or removed object are skipped.
		if ( this._player )
			this._player.AddDot( (EW_HIT_DOT_TYPE_SET)dotType, p1 ,p2);
	}
	
	//------------------------------------------------------------------------		
	#endregion
	
	#region/*Enemy Boss RPC*/
	[RPC]
	private void OnRPCAutoRevive()
	{
		this._player.OnHandleAutoRevive();
	}
	
	[RPC]
	private void OnRPCShowShield(bool isShow)
	{
		// Showing the shield turns the third-person camera off; hiding it does not turn the camera
		// back on.
		if ( isShow )
		{
			CameraController.Inst().Is3rdRoleCameraEnabled = false;
		}
		// Explicit cast: the observer must be an EnemyBossDragon or the call throws.
		EnemyBossDragon boss = (EnemyBossDragon)this._controller;
		boss.OnShowShield(isShow);
	}
	
	[RPC]
	private void OnRPCSetNextBossState(int state)
	{
		// An explicit cast passes null through, so the check below catches a missing or destroyed
		// observer; a wrong type throws at the cast instead.
		EnemyBossDragon boss = (EnemyBossDragon)this._controller;
		
		if ( boss )
		{
			boss.BossState = (EW_ENEMY_STATE_STAGE)state;
			
			// STAGE_2 and STAGE_5 make the boss immune and raise the crystal wall; FLY_1 and FLY_2
			// keep it immune but lower the wall; every other stage removes immunity and leaves the
			// wall as it was.
			if ( boss.BossState == EW_ENEMY_STATE_STAGE.STAGE_2 ||
				 boss.BossState == EW_ENEMY_STATE_STAGE.STAGE_5 )
			{
				boss.SetActionSwitchFlag(EW_ACTION.SWITCH_GOD);
				
				if ( CombatController.Instance._crystalWallGroupCollide != null )
				{
					CombatController.Instance._crystalWallGroupCollide.SetActiveRecursively(true);
				}	
				
			}
			else if ( 
					  boss.BossState == EW_ENEMY_STATE_STAGE.FLY_1 || 
					  boss.BossState ==  EW_ENEMY_STATE_STAGE.FLY_2
					 )
			{
				boss.SetActionSwitchFlag(EW_ACTION.SWITCH_GOD);
				
				if ( CombatController.Instance._crystalWallGroupCollide != null )
				{
					CombatController.Instance._crystalWallGroupCollide.SetActiveRecursively(false);
				}
				
			}
			else
			{
				boss.ClearActionSwitchFlag(EW_ACTION.SWITCH_GOD);
			}
		}
		
	}
	
	//------------------------------------------------------------------------		
	[RPC]
	private void OnRPCSetBossIsGod(bool isGod)
	{
		if ( isGod )
		{
			this._controller.SetActionSwitchFlag(EW_ACTION.SWITCH_GOD);
		}
		else
		{
			this._controller.ClearActionSwitchFlag(EW_ACTION.SWITCH_GOD);
		}
	}
	
	
	
	#endregion
	
	#region/* Unity RPC*/
	//-------------------------------------------------------------
	// for new network code...try to use this
	// (for timing)
	//------------------------------------------------------------
	
	[RPC]
	public void OnRPCTestDelay(PhotonMessageInfo info)
	{
		// Delay in seconds from the sender's timestamp to local Photon time; a call stamped 100.25
		// that arrives at 100.40 stores 0.15.
		NetworkManager.Instance.DelayTimeRPC = PhotonNetwork.time - info.timestamp;
	}
	
	[RPC]
	public void OnRPCTestDelayUnity(NetworkMessageInfo info)
	{
		NetworkManager.Instance.DelayTimeRPC = Network.time - info.timestamp;
	}
	
	/// <summary>
	/// Accepts any ICollection, arrays included; with Count 3, indices 0 to 2 pass, while -1, 3 or
	/// a null list fail.
	/// </summary>
	private static bool IsValidIndex(System.Collections.ICollection list, int idx)
	{
		return list != null && idx >= 0 && idx < list.Count;
	}
	
	
	#endregion
	
	//------------------------------------------------------------------------
	
	
}
