/*
 * Runs a dragon boss as a coroutine state machine layered over numbered boss stages. ChangeState
 * starts one state coroutine; each loops while _inState and, on exit, calls
 * ChangeState(_nextState), so states chain through SetNextState. Incoming damage passes through
 * ReduceHp, which scales it by the current stage and then calls DragonAI.UpdateBossStageState.
 * UpdateBossStage advances _bossState by one and chooses what follows: fly stages lead to
 * STATE_FLY, crystal stages to STATE_CUTSCENE, tired stages to STATE_TIRED and the golden rage
 * (STAGE_4) to STATE_PROVOCATE. The
 * _isBossStageChanging guard allows one advance per state entry, and the fly, tired, cutscene and
 * provocate states clear it when they start.
 */
using UnityEngine;
using System.Collections;

public class EnemyBossDragon : ActionController
{
	/// <summary>
	/// Sub-phase inside STATE_FLY; its integer value also serves as the animation index for
	/// FLY_IDLE.
	/// </summary>
	protected EW_FLY_STATE _currentFlyState;
	protected EW_ENEMY_STATE_STAGE _bossState;
	/// <summary>
	/// Set by SetNextBossStage and cleared when fly, tired, cutscene or provocate begins; while it
	/// is true UpdateBossStage returns at once, so a burst of hits advances only one stage.
	/// </summary>
	private bool _isBossStageChanging = false;
	protected Shield _shield;
	private Collider _collider;
	
	/// <summary>
	/// Re-armed by every fly stage and consumed by the next STAGE_2 or STAGE_5, so each crystal
	/// cutscene starts once per flight.
	/// </summary>
	private bool _isCanSpawnCrystal = true;

	public EW_ENEMY_STATE_STAGE BossState
	{
		get { return _bossState; }
		set { _bossState = value; }
	}
	
	public Shield MagicShield
	{
		get { return _shield; }
	}

	protected override void Start()
	{		
		// Disabled before base setup; STATE_FLY turns it back on.
		_charController.enabled = false;
		base.Start();
		_collider = GetComponent<BoxCollider>();
		_shield = GetComponentInChildren<Shield>();
		// Loot anchor i takes the transform of the i-th object tagged "LootPorts", in the order
		// FindGameObjectsWithTag returns them.
		GameObject[] eos = GameObject.FindGameObjectsWithTag("LootPorts");
		if (eos.Length>0){
			for (int i = 0; i< _lootTrigger._lootFireAnchors.Length; i++){
				_lootTrigger._lootFireAnchors[i]._anchorPos = eos[i].transform;
			}
		}
	}
	
	/// <summary>
	/// Each state coroutine calls this only after its own loop has ended, which keeps one state
	/// coroutine running at a time.
	/// </summary>
	protected override void ChangeState(EW_STATE_LIST Function)
	{
		switch (Function)
		{
		case EW_STATE_LIST.STATE_IDLE:
				StartCoroutine(STATE_IDLE());
			break;
		case EW_STATE_LIST.STATE_ATTACK:
				StartCoroutine(STATE_ATTACK());
			break;
		case EW_STATE_LIST.STATE_RUN:
				StartCoroutine(STATE_RUN());
			break;
		case EW_STATE_LIST.STATE_SKILL:
				StartCoroutine(STATE_SKILL());
			break;
		case EW_STATE_LIST.STATE_HURT:
				StartCoroutine(STATE_HURT());
			break;
		case EW_STATE_LIST.STATE_DIE:
				StartCoroutine(STATE_DIE());
			break;
		case EW_STATE_LIST.STATE_BORN:
				StartCoroutine(STATE_BORN());
			break;
		case EW_STATE_LIST.STATE_THREADHOLD:
				StartCoroutine(STATE_THREADHOLD());
			break;
		case EW_STATE_LIST.STATE_DESTORY:
				StartCoroutine(STATE_DESTORY());			
			break;
		case EW_STATE_LIST.STATE_STAND:
				StartCoroutine(STATE_STAND());
            break;

        case EW_STATE_LIST.STATE_DEFENCE:
                StartCoroutine(STATE_DEFENCE());
            break;

		case EW_STATE_LIST.STATE_PROVOCATE:
				StartCoroutine(STATE_PROVOCATE());
			break;

		case EW_STATE_LIST.STATE_FLY:
				StartCoroutine(STATE_FLY());
			break;

		case EW_STATE_LIST.STATE_TIRED:
				StartCoroutine(STATE_TIRED());
			break;

		case EW_STATE_LIST.STATE_CUTSCENE:
			StartCoroutine(STATE_CUTSCENE());
			break;


		// Unknown states log an error and fall back to idle.
		default:
			Debug.LogError("miss state function");
			StartCoroutine(STATE_IDLE());
			break;
		}				
	}

	public override void HandleBorn()
	{
        base.HandleBorn();
		// The camera stays on "cameraFocus" until BornAniOver restores the normal camera.
		CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.INIT_FOCUS_OBJ, 2, "cameraFocus");		
		// The fight always begins at STAGE_1, and UpdateData passes that stage to DragonAI.
		BossState = EW_ENEMY_STATE_STAGE.STAGE_1;
		UpdateData();				
    }

	public override void BornAniOver(int param)
	{
		_isBornOver = true;
		SetNextState(EW_STATE_LIST.STATE_PROVOCATE);
		CombatController.Instance.OnRPCChangeCameraState((int)EW_CAMERA_TYPE.NORMAL, 2, null);		
    }

	protected override IEnumerator STATE_RUN()
	{
		// Run is a vulnerable state; SWITCH_CANNOT_MOVE stays set until the loop ends and is
		// cleared below.
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KILLED);
		
		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_MOVE); 

		_beHitType = EW_HIT_TYPE.NORMAL;
		_currentState = EW_STATE_LIST.STATE_RUN;
		
		_runSpeedScale = 1;
		AniViewer.SetAniSpeed(_runSpeedScale);
		_currentRunState = EW_RUN_STATE.NORMAL;
		
		int rr = (int)_currentState;
		
		CurrentAniCodeIdx = 0;
		if(AniViewer)
		{
			AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
		}
		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_inState = true;

		// Counts down _buttonInterval once; when it first drops below zero the combos reset, and
		// because it stays negative afterwards they never reset again. Example: interval 0.3
		// resets combos about 0.3 s after entry.
		float eventTimeCounter = _buttonInterval;
		if (eventTimeCounter < 0) eventTimeCounter = 0;
		float timeCount = 0;
		if (_AI)
		{
			_AI.EnterRun(ref timeCount);
		}
		
		while (_inState)
		{
			if (eventTimeCounter >= 0)
			{
				eventTimeCounter -= Time.deltaTime;
				if (eventTimeCounter < 0)
				{
					ResetAttackAndSkillCombo();
				}
			}
			
			if (_AI)
			{
				timeCount += Time.deltaTime;
				EW_RUN_STATE state = _AI.UpdateRun(ref timeCount);			
				// Switches animation only for a new run state other than WORK_DONE whose index
				// exists; with two run clips, a reported state 2 is ignored.
				if (state != EW_RUN_STATE.WORK_DONE && state != _currentRunState && (int)state < _stateCode[rr].code.Length)
				{
					CurrentAniCodeIdx = (int)state;
					_currentRunState = state;
					AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
				}
			}
				
			UpdateRunSpeed();
			yield return null;
		}
		_runSpeedScale = 1;
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_MOVE);
		AniViewer.SetAniSpeed(_runSpeedScale);
		ChangeState(_nextState);
	}


	protected IEnumerator STATE_FLY()
	{
		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
		
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_SUPER_BODY); 

		_runSpeedScale = 1;
		UpdateRunSpeed();

		// Re-enables the collider and the character controller that Start disabled.
		_collider.enabled = true;
		_charController.enabled = true;

		_beHitType = EW_HIT_TYPE.NORMAL;
		_currentState = EW_STATE_LIST.STATE_FLY;
		_currentFlyState = EW_FLY_STATE.TAKE_OFF;
		
		bool isCanSpawnEnemies = true;
		
		int rr = (int)_currentState;
		ResetAttackAndSkillCombo();
		_moveSpeed = Vector3.zero;
		
		CurrentAniCodeIdx = 0;
		if(AniViewer)
		{
			AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
		}
		_moveSpeed = Vector3.zero;
		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_inState = true;
		_isBossStageChanging = false;
		// FireRangeDamage is hooked only while flying and is unhooked after the loop.
		AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, this.FireRangeDamage);

		float deltaTime = 0.0f;
		while (_inState)
		{
			if (_AI)
			{
				deltaTime += Time.deltaTime;
				_AI.RotateToTarget(deltaTime);
			
				// Phases advance only when the current clip finishes: TAKE_OFF becomes FLY_IDLE,
				// FLY_IDLE repeats, LANDING (set by Land) plays clip 2 and becomes LANDED, and
				// LANDED advances the stage and leaves.
				if (AniViewer.AllOver())
				{
					if (_currentFlyState == EW_FLY_STATE.TAKE_OFF)
					{
						_currentFlyState = EW_FLY_STATE.FLY_IDLE;	
						CurrentAniCodeIdx = (int)_currentFlyState;	
					}
					else if (_currentFlyState == EW_FLY_STATE.FLY_IDLE)
					{
						// Local flag, so entering the fly state spawns one enemy wave and shows
						// one message.
						if (isCanSpawnEnemies){
							CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.NORMAL, 2, null);
							CombatController.Instance.ShowDragonMessage((int)BossState);
							CombatController.Instance.SpawnDragonWaveEnemys();	
							isCanSpawnEnemies = false;
						}
						_currentFlyState = EW_FLY_STATE.FLY_IDLE;
						CurrentAniCodeIdx = (int)_currentFlyState;
					}
					else if (_currentFlyState == EW_FLY_STATE.LANDING)
					{
						CurrentAniCodeIdx = 2;		
						_currentFlyState = EW_FLY_STATE.LANDED;
					}
					else if (_currentFlyState == EW_FLY_STATE.LANDED)
					{					
						// Works here because _isBossStageChanging was cleared on entry.
						UpdateBossStage();
						CombatController.Instance.ShowDragonMessage((int)BossState);
						SetNextState(EW_STATE_LIST.STATE_PROVOCATE);
						_collider.enabled = true;
						_charController.enabled = true;
						// Leaves the loop at once so the cleanup below runs in the same frame.
						break;
					}
					
					// Guards against a flight phase that has no matching clip.
					if (CurrentAniCodeIdx < _stateCode[rr].code.Length)
					{
						AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
					}
				}
			}
			yield return null;
		}
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
		AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, this.FireRangeDamage);
		ChangeState(_nextState);
	}

	protected void Land()
	{
		// STATE_FLY notices this only after its current animation ends.
		_currentFlyState = EW_FLY_STATE.LANDING;
	}

	protected IEnumerator STATE_TIRED()
	{		
		// Both flags must be clear for ReduceHp to accept damage, so the boss can be hit while
		// tired.
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KILLED);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
		
		_isBossStageChanging = false; 

		_currentState = EW_STATE_LIST.STATE_TIRED; 

		_beHitType = EW_HIT_TYPE.NORMAL; 
		// _threshold is halved every frame while tired (100, 50, 25, ...) and restored from this
		// copy on exit.
		float oldThreshold = _threshold;
		
		int rr = (int)_currentState; 

		CurrentAniCodeIdx = 0;
		if(AniViewer)
		{ 
			AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true); 
		} 
		_moveSpeed = Vector3.zero; 
		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD; 
		_inState = true;

		_runSpeedScale = 0; 

        float timeCount = 0;

		while (_inState)
		{
			_threshold *= 0.5f;
			if (_AI)
			{
                timeCount += Time.deltaTime;                
			}

			yield return null;
		}		
		
		_runSpeedScale = 1;
		_threshold = oldThreshold;
        ChangeState(_nextState);
	}

	protected IEnumerator STATE_CUTSCENE()
	{
		Debug.Log("run in STATE_CUTSCENE , current state = " + _currentState);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
		
		_currentState = EW_STATE_LIST.STATE_CUTSCENE; 
		_isBossStageChanging = false; 
		
		int rr = (int)_currentState;
		
		CurrentAniCodeIdx = 0;
		if(AniViewer) 
		{
			AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true); 
		}
		// After the first clip starts, the index moves to 1; this starts the 5-second timer, and
		// every later clip end replays code[1].
		CurrentAniCodeIdx++; 
		
		_moveSpeed = Vector3.zero; 
		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD; 
		_inState = true;

		bool isSummonCrystaled = false;

		float time = 0.0f;
		while (_inState)
		{  
			if (CurrentAniCodeIdx > 0){
				time += Time.deltaTime;
			}			
			// Once five seconds pass, provocate is requested on every frame until the loop exits.
			if (time > 5.0f){
				SetNextState(EW_STATE_LIST.STATE_PROVOCATE);
			}
			Debug.Log("run in STATE_CUTSCENE , running animation = " + AniViewer._currentAni);
			if (AniViewer.AllOver()){
				Debug.Log("run in STATE_CUTSCENE , ani over , running animation = " + AniViewer.ClipInfo.name);
				// Crystals, message and shield appear once, after the first cutscene clip ends.
				if (!isSummonCrystaled){
					DragonAI _ai = (DragonAI)_AI;
					CombatController.Instance.ShowDragonMessage((int)BossState);
					CombatController.Instance.SpawnDragonCrystal();	
					ShowShield(true);					
					isSummonCrystaled = true;
				}
				AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
			}
			
			yield return null;
		}
		Debug.Log("end in STATE_CUTSCENE , current state = " + _currentState); 
		ChangeState(_nextState);
	}

	public void ShowShield(bool isShow)
	{
		// In multiplayer the shield change goes to every client, this one included, through
		// OnRPCShowShield; otherwise it is applied locally.
		if (NetworkManager.Instance.IsMultiplayerEnabled){
			SendRPC("OnRPCShowShield", RPCMode.All, isShow);
		}
		else{
			OnShowShield(isShow);
		}
	}
	
	public void OnShowShield(bool isShow)
	{
		if (isShow){
			MagicShield.Show();
		}
		else{
			MagicShield.Hide();
		}
	}

	private void SetNextBossStage()
	{
		// Adds one to the enum, so the declaration order of EW_ENEMY_STATE_STAGE sets the stage
		// order.
		_bossState = (EW_ENEMY_STATE_STAGE) ((int) _bossState + 1);
		Debug.Log("_bossState = " + _bossState + ", current state = " + CurrentState);
		_isBossStageChanging = true;
		// Only the owning instance that has SWITCH_CANNOT_BE_TAUNTED forwards the new stage to the
		// other clients.
		if (HasActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_TAUNTED) && IsMine)
		{
			SendRPC("OnRPCSetNextBossState", RPCMode.Others, _bossState);
		}
	}
	
	public void UpdateData()
	{
		if (_AI)
		{	
			// Requires _AI to be a DragonAI; the cast throws otherwise.
			DragonAI dragonAI = (DragonAI)_AI;
			dragonAI.OverrideData(_bossState);
		}
	}
	
	private void GoToNextBossStage()
	{
		UpdateBossStage();
	}

	public void UpdateBossStage()
	{
		if (_isBossStageChanging){
			return;
		}
		
		SetNextBossStage();

		// Branches on the stage just entered by SetNextBossStage.
		if (_bossState == EW_ENEMY_STATE_STAGE.FLY_1 || _bossState == EW_ENEMY_STATE_STAGE.FLY_2)
		{
			_isCanSpawnCrystal = true;
			SetNextState(EW_STATE_LIST.STATE_FLY);
			if (CombatController.Instance._crystalWallGroupCollide != null)
			{
				CombatController.Instance._crystalWallGroupCollide.SetActiveRecursively(false);
			}			
		}
		else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_2 || _bossState == EW_ENEMY_STATE_STAGE.STAGE_5)
		{
            // Starts the crystal cutscene only if a fly stage (or the initial value) has re-armed
            // the flag.
            if (_isCanSpawnCrystal)
            {
                StartDragonCrystalState();
                _isCanSpawnCrystal = false;
            }

			if (CombatController.Instance._crystalWallGroupCollide != null)
			{
				CombatController.Instance._crystalWallGroupCollide.SetActiveRecursively(true);
			}			
		}		
		else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_4)
		{
			SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_SUPER_BODY); 
			// The golden rage gets up from the tired state with a roar, which re-arms the stage.
			SetNextState(EW_STATE_LIST.STATE_PROVOCATE);
		}
		else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_3 || _bossState == EW_ENEMY_STATE_STAGE.STAGE_6)
		{
			// Tired stages drop knock immunity and the shield, which opens the boss to damage.
			ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
			CombatController.Instance.ShowDragonMessage((int)_bossState);
			SetNextState(EW_STATE_LIST.STATE_TIRED);
			if (MagicShield != null)
			{
				ShowShield(false);
			}
		}
		else if (_bossState == EW_ENEMY_STATE_STAGE.STAGE_7)
		{
			SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_SUPER_HIT); 
		}
		
		// Sends the new stage to the AI after every advance.
		UpdateData();		
	}

	public override void DamageFromWho(float damage, ActionController ac)
	{
		if (IsMine && ac.ObjectType == EW_ACTION_CONTROLLER_TYPE.TYPE_WARRIOR)
		{
			PlayerWarrior pw = ac as PlayerWarrior;
			// Adds stage-scaled damage per warrior network id, on the owning instance only.
			_damageFromPlayer[pw._NID] += GetFinalDamage(damage);
		}
	}

    protected override void HandleDie()
    {
        base.HandleDie();
        if (IsMine && CombatController.Instance != null)
        {
            // Player 0's share is computed and player 1 gets the remainder; for example 0.7 gives
            // 0.3.
            float p = GetDamagePercentFromPlayer(0);
            CombatController.Instance.DamagePercentFromPlayer[0] = p;
            CombatController.Instance.DamagePercentFromPlayer[1] = 1 - p;
            CombatController.Instance.SendDragonDamagePercentToClient();
            CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_crystal");     
        }
    }


	private float GetFinalDamage(float changeValue)
	{
		if (_AI)
		{
			float oriDamage = changeValue;					  
			int stateIndex = (int)BossState;			  
			int maxIndex = CombatController.Instance.GetDragonData().DragonDamagePercent.Length;
			// Clamps the stage index to the last table entry. Example: stage 9 with 8 entries uses
			// index 7, and a percent of 0.5 turns 200 damage into 100.
			if (stateIndex >= maxIndex)
				stateIndex = maxIndex - 1;								  
			float dmgPercent = CombatController.Instance.GetDragonData().DragonDamagePercent[stateIndex];
			changeValue *= dmgPercent;

			if (!CheatManager._disableHitInfo)
				Debug.Log("dragon damege:" + oriDamage + " stageIndex:" + stateIndex + " percent:" + dmgPercent + " finalDamage:" + changeValue);			  					
		}
		// Without an AI the damage is returned unscaled.
		return changeValue;
	}

	public void StartDragonCrystalState()
	{		
		// Knock immunity makes ReduceHp discard every hit until a tired stage clears it.
		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK);
		CombatController.Instance.ChangeCameraState(EW_CAMERA_TYPE.FOCUS_OBJ, 2, "cameraFocus_crystal");
		CameraController.Inst().Is3rdRoleCameraEnabled = false; 
		if (CombatController.Instance._crystalWallGroupCollide)
		{
			CombatController.Instance._crystalWallGroupCollide.SetActiveRecursively(true);			
		}
		SetNextState(EW_STATE_LIST.STATE_CUTSCENE);
	}	
	
	public override void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt)
	{
		// Damage is dropped completely while either immunity flag is set; it is not deferred.
		if (HasActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KNOCK) || HasActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KILLED))
		{
			return;
		}
		changeValue = GetFinalDamage(changeValue);
		base.ReduceHp(changeValue, killer, isCriticalHit, ehdt);		
		if (_AI)
		{
			DragonAI dragonAI = (DragonAI)_AI;
			// The hurt count and stage check run only after the scaled damage has been applied.
			dragonAI.ContinuousHurtCount++;
			dragonAI.UpdateBossStageState();			
		}
	}
	
	protected override IEnumerator STATE_PROVOCATE()
	{
		_currentState = EW_STATE_LIST.STATE_PROVOCATE; 
		_beHitType = EW_HIT_TYPE.NORMAL; 
		int rr = (int)_currentState;
		
		CurrentAniCodeIdx = 0;
		AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);	
		_moveSpeed = Vector3.zero; 
		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD; 
		// Clears the stage guard so damage taken during or after the taunt can advance the stage.
		_isBossStageChanging = false;
		_inState = true;
		
		while (_inState)
		{
			// When the taunt clip ends the boss switches to running.
			if (AniViewer.AllOver()){
				SetNextState(EW_STATE_LIST.STATE_RUN);
			}
			yield return null;
		}
		ChangeState(_nextState);
	}	

	protected override IEnumerator STATE_HURT()
	{
		_currentState = EW_STATE_LIST.STATE_HURT;
		
		int rr = (int)_currentState;
		ResetAttackCombo();
		
		float speedUp = 0.0f;
		float speedBack = 0.0f;
		
		_hurtAniOver = false;

		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_MOVE);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_ATTACK); 
		
		AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, this.HurtAniOver);
		
		Vector3 speedDirection = Vector3.zero;
		
		if (_hurtBase != null)
		{
			// Hit types other than NORMAL and FORCE_HURT are downgraded to FORCE_HURT, so a hit
			// makes the dragon flinch in place instead of being knocked away.
			if (_hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.NORMAL && 
			    _hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.FORCE_HURT){
				_hurtBase.AttackHitInfo.BeHitType = EW_HIT_TYPE.FORCE_HURT;
			}
			
			// CountHit fills in the push speeds, the hurt clip index and the threshold.
			_hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref speedBack, ref _currentAniCodeIdx, ref _threshold);
			
			AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
			
			_nextState = EW_STATE_LIST.STATE_THREADHOLD;
			_inState = true;
		}
		else
		{
			_nextState = EW_STATE_LIST.STATE_IDLE;
		}
		
		float orgY = thisTransform.position.y;

		if (_beHitType == EW_HIT_TYPE.FORCE_HURT || 
		    _beHitType == EW_HIT_TYPE.FORCE_KNOCK){
			_beHitType = EW_HIT_TYPE.NORMAL;
		}
		
		if (_AI)
		{
			_AI.OnEnterState(EW_STATE_LIST.STATE_HURT);
		}
		
		while (_inState)
		{
			if (AniViewer.AllOver()){
				_hurtAniOver = true;
			}
			// Leaves only when the hurt clip has ended, the backward push is spent and the boss is
			// grounded.
			if (_hurtAniOver && speedBack <= 0 && _charController.isGrounded())
			{
				if (!IsAlive)
				{
					SetNextState(EW_STATE_LIST.STATE_DIE);
				}
				else if (_AI)
				{
					DragonAI dragonAI = (DragonAI)_AI;
					EW_STATE_LIST nextState = _AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer);
					SetNextState(nextState);
				}
				else
				{
					ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
				}
			}
			// A fall of more than 50 units below the starting height destroys the boss.
			if (orgY - thisTransform.position.y > 50)
			{
				SetNextState(EW_STATE_LIST.STATE_DESTORY);
			}
			
			yield return null;
		}
		
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_BE_KILLED);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_MOVE);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_CANNOT_ATTACK); 
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH.SWITCH_IS_HURTING); 
		
		if (_AI)
		{
			_AI.OnLeaveState(EW_STATE_LIST.STATE_HURT);
		}
		
		AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, this.HurtAniOver);
		
		// Momentum is kept only when the next state is run or stand.
		if (_nextState != EW_STATE_LIST.STATE_RUN && 
		    _nextState != EW_STATE_LIST.STATE_STAND)
		{
			_moveSpeed = Vector3.zero;
		}
		
		ChangeState(_nextState);
	}	
}
