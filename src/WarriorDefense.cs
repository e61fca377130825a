/*
 * Runs a warrior's block and parry as EW_DEFENCE_ACTION steps. ChangeStep enters a step and
 * applies its flags, animation and rage changes. UpdateLogic, called each frame, moves between
 * steps when animations end or the defense button changes. Onblock only records a hit; on the next
 * UpdateLogic a hit inside the parry window becomes a parry attack that recovers rage, and a later
 * hit while guarding becomes a rage-spending recoil, or a fail if rage is short. InitStateAni must
 * run before any step change, since it supplies the viewer and clip codes the steps use.
 */
using UnityEngine;

public class WarriorDefense : DefenseBase
{
    /// <summary>
    /// Clip names in step order; apart from the two parry steps, a step's enum value is its index
    /// here.
    /// </summary>
    public string[] _aniClipName = new string[9];

    public GameObject _recoilEffect;
    public GameObject _parryAttEffect;
    public GameObject _parryFail;
    private int[] _aniCode;

    public float[] _recoilCost;
	private float _parryAttDamageScale;
    public float _parryAttRange;
    public float _parryAttTime = 1f;
    /// <summary>
    /// Time left in the parry window: PREPARE sets it to _parryAttTime, and parry and fail steps
    /// set it to -1 to close it.
    /// </summary>
    public float _parryCurrTime;

    public EW_HIT_TYPE _hitType;

    public float _attackDistanceMin;
    public float _attackDistanceMax;

    public ActionController _owner;
	public BulletArray _bulletArray;
	protected AnimationViewer _aniViewer;
	private int _bullet_index_close;
	private int _bullet_index_far;
	private float _bulletDamageScale;

	/// <summary>
	/// Set once a block has recoiled since guarding began, so that RELEASE skips its rage charge.
	/// </summary>
	private bool _isBlockAttack;
	private float _rageCost;
    private float _rageRecover;
    private int _parryCloseClipCodeIdx;
    private int _parryProjectileClipCodeIdx;

    public int _attackWeight = 50;

    public DefenseSkillUpgradeDataList _upgradeDataList;

    public float ParryAttDamageScale
    {
        get
        {
            return _parryAttDamageScale;
        }
    }

	public float CurrentRageCost
	{
		get
		{
			return _rageCost;
		}
	}

    public float CurrentRageRecover
    {
        get
        {
            return _rageRecover;
        }
    }

    void Awake()
    {
        SetSkillData();
    }

	// Use this for initialization
	void Start ()
    {
        _defenseStep = EW_DEFENCE_ACTION.DISABLE;
	}
	
	// Update is called once per frame
	void Update ()
    {
    }

    public override void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
        int index = (int)EW_STATE_LIST.STATE_DEFENCE;

        if (_aniCode != null)
        {
            stateCode[index].code = _aniCode;

        }
        else
        {
            // The first call resolves and caches the codes; later calls reuse them without
            // touching wrap modes again.
            _aniCode = new int[_aniClipName.Length];

            for (int i = 0; i < _aniClipName.Length; ++i)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);

                // Only the clip at index 1 loops, which by GetCodeIdx is the clip of the step
                // whose enum value is 1.
                if (i == 1)
                {
                    aniViewer.SetAniLoop(_aniCode[i], WrapMode.Loop);
                }
                else
                {
                    aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
                }
            }

            stateCode[index].code = _aniCode;
        }

		_aniViewer = aniViewer;
	}

	// Animation Event - Fire Bullet
	public override void FireBullet()
	{
		int bt_index = 0;

		if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT)
		{
			bt_index = _bullet_index_close;
		}
		else
		{
			bt_index = _bullet_index_far;
		}

		// The shared bullet info takes the upgrade damage scale for this one shot and is then
		// restored, so other users of the array keep their configured value.
		float old = _bulletArray._bulletInfo[bt_index]._damageTotalScale;
		_bulletArray._bulletInfo[bt_index]._damageTotalScale = _bulletDamageScale;

		BulletBase.FireBullet(_owner, _bulletArray._bulletInfo[bt_index], null);

		_bulletArray._bulletInfo[bt_index]._damageTotalScale = old;
	}

    private int GetCodeIdx(EW_DEFENCE_ACTION eda)
    {
        // Parry clips come from the special upgrade level; every other step uses its enum value as
        // the index.
        if (eda == EW_DEFENCE_ACTION.PARRYATT)
        {
            return _parryCloseClipCodeIdx;
        }
        else if (eda == EW_DEFENCE_ACTION.PARRYATT1)
        {
            return _parryProjectileClipCodeIdx;
        }
        else
        {
            return (int)eda;
        }
    }

	private bool HasEnoughPower(EW_DEFENCE_ACTION eda,  out float pCost)
	{
		// Parry steps add _rageRecover. A positive amount always succeeds, and a negative one
		// needs that much rage. With flag 14 or 4, or when IsPlayerSelf is false, a positive gain
		// becomes zero, while a negative one is still charged.
		if (eda == EW_DEFENCE_ACTION.PARRYATT ||
            eda == EW_DEFENCE_ACTION.PARRYATT1)
        {
            pCost = CurrentRageRecover;
			if (_owner.HasActionSwitchFlag(14) || _owner.HasActionSwitchFlag(4) || !_owner.IsPlayerSelf)
			{
				// MULTIPLY: For NPC's power point never raise in battle.
				if (pCost > 0)
				{
					pCost = 0f;
				}
			}
			if (pCost >= 0 || _owner.PowerPoint >= -pCost)
			{
				return true;
			}
		}
		else
		{
			// The block cost is returned negated so that callers can add it: cost 10 against 25
			// rage gives -10, leaving 15.
			pCost = CurrentRageCost;
			if (_owner.HasActionSwitchFlag(14) || _owner.HasActionSwitchFlag(4))
			{
				// MULTIPLY: For NPC's power point never raise in battle.
				pCost = 0f;
			}
			if (_owner.PowerPoint >= pCost)
			{
				pCost = -pCost;
				return true;
			}
		}

		// Zeroed on failure, so a caller that adds the value anyway changes nothing.
		pCost = 0f;
		return false;
	}

    public override bool Onblock(ref Vector3 direction, bool isBullet)
    {
        // Only records the hit; UpdateLogic reads these fields next frame to choose between parry,
        // recoil and fail.
        _inBlock = true;
        _inBlockBullet = isBullet;

        _inBlockDirection = direction;
        _inBlockDirection.y = 0f;
        _inBlockDirection.Normalize();
    	_inBlockSpeed = -_inBlockDirection;

        float pCost;
		EW_DEFENCE_ACTION eda = EW_DEFENCE_ACTION.PARRYATT;
		if(isBullet)
		{
			eda = EW_DEFENCE_ACTION.PARRYATT1;
		}
        // Always tests the parry cost for the hit kind, whatever the current step.
        if (HasEnoughPower(eda, out pCost))
        {
            return true;
        }

        return false;
    }

    public override bool OnEnableDefense(bool df)
    {
        if (_defenseStep == EW_DEFENCE_ACTION.RELEASE && df)
        {
            ChangeStep(EW_DEFENCE_ACTION.PREPARE);
            return true;
        }

        return false;
    }

    public override void ForceFireParry(Vector3 pos)
    {
        _owner.SetNextState(EW_STATE_LIST.STATE_DEFENCE, true);

        Vector3 direVec = pos - _owner.thisTransform.position;
        direVec.y = 0f;
        direVec.Normalize();

        _owner.thisTransform.forward = direVec;

        // PREPARE sets the flags and the window before the parry starts. If a parry attack is
        // already running, both calls are ignored.
        ChangeStep(EW_DEFENCE_ACTION.PREPARE);
        ChangeStep(EW_DEFENCE_ACTION.PARRYATT);
    }

    public override void ChangeStep(EW_DEFENCE_ACTION eda)
    {
        if (_defenseStep == eda)
        {
            return;
        }

		// A running parry attack cannot be cut short by a new guard.
		if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT && eda == EW_DEFENCE_ACTION.PREPARE)
		{
			// the parry attack is playing.
			return;
		}

        // The step is stored before the ownership check, so copies not owned locally track it but
        // skip the effects below.
        _defenseStep = eda;

        if (!_owner.IsMine)
        {
            return;
        }

        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
        {
			_inBlock = false;
            _parryAttIsOver = false;
            _parryCurrTime = _parryAttTime;

            _owner.SetActionSwitchFlag(EW_ActionSwitch.CanParry);

            _owner.SetActionSwitchFlag(EW_ActionSwitch.CanSkillCancel);
            _owner.SetActionSwitchFlag(EW_ActionSwitch.CanDodge);
            _owner.SetActionSwitchFlag(EW_ActionSwitch.RecoverHPWithWeak);
            _owner.Hit_Params[(int)EW_HIT_PARAMS.PARAM_ATT_DAMAGE] = ParryAttDamageScale;

            _aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);

			_isBlockAttack = false;
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT ||
		         _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
            _owner.SetActionSwitchFlag(EW_ActionSwitch.CanAttackCancel);
            _aniViewer.OnChangeState(_aniCode[GetCodeIdx(eda)], true, 1f);
            _parryCurrTime = -1f;

			_inBlock = false;
			_inBlockBullet = false;
			// A normalized vector has length 1 or 0, so the warrior turns only when a horizontal
			// block direction was recorded.
			if(_inBlockDirection.sqrMagnitude > 0.8f)
			{
				_owner.thisTransform.forward = _inBlockDirection;
			}

			// The parry's range hit fires with the attack damage parameter at zero, and the
			// earlier value is then restored.
			float old = _owner.Hit_Params[(int)EW_HIT_PARAMS.PARAM_ATT_DAMAGE];
        	_owner.Hit_Params[(int)EW_HIT_PARAMS.PARAM_ATT_DAMAGE] = 0;
            _owner.FireRangeDamage(360f, EW_HIT_TYPE.PARRYATT, _parryAttRange);
			_owner.Hit_Params[(int)EW_HIT_PARAMS.PARAM_ATT_DAMAGE] = old;

            _parryAttIsOver = false;
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.DISABLE)
        {
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.CanSkillCancel);
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.CanParry);
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.CanDodge);
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.RecoverHPWithWeak);
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.CanAttackCancel);
            _owner.Hit_Params[(int)EW_HIT_PARAMS.PARAM_ATT_DAMAGE] = 1f;
			_isBlockAttack = false;
		}
        else if (_defenseStep == EW_DEFENCE_ACTION.FAIL)
        {
            _parryCurrTime = -1f;
			_inBlock = false;

            _owner.SetActionSwitchFlag(EW_ActionSwitch.StartDamageDown);
			_owner.ClearActionSwitchFlag(EW_ActionSwitch.CanParry);

			Attacker weapon = _owner._currentWeapon[0] as Attacker;
			_owner.thisTransform.forward = _inBlockDirection;
            Vector3 tarPos = weapon._defenceRecoilTransform.position;
            ParticleManager.Instance.PlayDirectly(_parryFail, -1f, ref tarPos);
			// A failed block empties all rage and locks the second skill button for 5 seconds.
			_owner.PowerPoint = 0f;
			_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
			_owner.ButtonAction(false, ButtonInput.BUTTONID.SKILL2);
			CombatController.Instance.ForceLockButton(ButtonInput.BUTTONID.SKILL2, 5f);

			_isBlockAttack = false;
		}
        else if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
        {
            _owner.ClearActionSwitchFlag(EW_ActionSwitch.CanParry);

			_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);

			// Releasing without having absorbed a block charges the fixed defense cost.
			if (!_isBlockAttack)
			{
				_owner.PowerPoint -= GameManager.Instance.LateGameConst.DefenseCost;
			}
		}
        else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
        {
			_owner.thisTransform.forward = _inBlockDirection;
			_aniViewer.OnChangeState(_aniCode[GetCodeIdx(_defenseStep)]);
			_isBlockAttack = true;
		}
        else
        {
            _aniViewer.OnChangeState(_aniCode[GetCodeIdx(eda)]);
        }
    }

	private void FireParryAttack(ref float parryTime)
	{
		float pCost;
		EW_DEFENCE_ACTION eda;
		
		if (_inBlockBullet)
		{
			eda = EW_DEFENCE_ACTION.PARRYATT1;
		}
		else
		{
			eda = EW_DEFENCE_ACTION.PARRYATT;
		}
		
		if (HasEnoughPower(eda, out pCost))
		{
			// Here pCost is the recovery amount, so rage rises by it and the gain is shown
			// floating up.
			_owner.PowerPoint += pCost;
			CombatController.Instance.ShowFloatUpRageRecover(pCost);
			ChangeStep(eda);
		}
		else
		{
			ChangeStep(EW_DEFENCE_ACTION.FAIL);
		}
	}

    public override void UpdateLogic()
    {
        if (_parryCurrTime > 0f)
        {
            // The decrement comes before the hit check, so a hit on the last frame still parries:
            // with 0.01 s left and a 0.016 s frame, the timer reaches -0.006 and the parry fires.
            _parryCurrTime -= Time.deltaTime;

            if (_inBlock)
            {
                FireParryAttack(ref _parryCurrTime);
            }
        }

        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE)
        {
            // When the guard-up clip ends, a held button leads to HOLD and a released one to
            // RELEASE.
            if (_aniViewer.AllOver())
            {
                if (!_owner.DefenseIsPress)
                {
                    ChangeStep(EW_DEFENCE_ACTION.RELEASE);
                }
                else
                {
                    ChangeStep(EW_DEFENCE_ACTION.HOLD);
                }
            }
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.HOLD)
        {
            if (_owner.AI_NPC)
            {
                _owner.FaceToTarget();
            }

            if (!_owner.DefenseIsPress)
            {
                ChangeStep(EW_DEFENCE_ACTION.RELEASE);
            }
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.RELEASE)
        {
			// With StartDefenseFromRelease set, idle waits for the release clip to finish;
			// otherwise it is considered every frame.
			if (GameManager.Instance.LateGameConst.StartDefenseFromRelease)
			{
				if (_aniViewer.AllOver())
				{
					_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
				}
			}
			else
			{
				_owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
			}
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.RECOIL)
        {
			if (_aniViewer.AllOver())
			{
				// The hit flag is cleared again in case a hit arrived during the recoil clip.
				ChangeStep(EW_DEFENCE_ACTION.HOLD);
				_inBlock = false;
			}
			else
			{
				_owner.CharMoveByAni(false);
			}
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT ||
                 _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
            // _parryAttIsOver lets the parry end before its clip does.
            if (_aniViewer.AllOver() || _parryAttIsOver)
            {
                _owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, _aniViewer.AllOver());
            }
            else
            {
                _owner.CharMoveByAni(true);
            }
        }
        else if (_defenseStep == EW_DEFENCE_ACTION.FAIL)
        {
            if (_aniViewer.AllOver())
            {
                _owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
            }
            else
            {
                _owner.CharMoveByAni(false);
            }
        }

        // A hit still recorded here came outside the parry window, because parry and fail steps
        // clear the flag.
        if (_inBlock)
        {
			FireParryDefence();
        }
    }

	protected void SetSkillData()
    {
        int skillLvIdx;
        int rageCostLvIdx;
        int specialLvIdx;

        // Awake calls this, so the player profile must already exist when the component wakes.
        GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(EW_CONST.SKILL_UPGRADE_TYPE_DEFENSE, out skillLvIdx, out rageCostLvIdx, out specialLvIdx);
        SetSkillData(skillLvIdx, rageCostLvIdx, specialLvIdx);
    }

    public void SetSkillData(int attr_damage_lv, int attr_rage_lv, int attr_special_lv)
    {
        if (_upgradeDataList == null)
        {
            return;
        }

        _currentDamageLvl = attr_damage_lv;
        _currentRageLvl = attr_rage_lv;
        _currentSpecialLvl = attr_special_lv;

        DefenseSkillUpgradeData_Damage[] defenceDamage = _upgradeDataList._defenseDamage;
        DefenseSkillUpgradeData_RageCost[] defenceRage = _upgradeDataList._defenseRage;
        DefenseSkillUpgradeData_Special[] defenceSpecial = _upgradeDataList._defenseSpecial;
        // Each level indexes its own table directly and must be in range.
        _parryAttDamageScale = defenceDamage[attr_damage_lv]._damageScale;
        _rageCost = defenceRage[attr_rage_lv]._rage;
        _rageRecover = defenceRage[attr_rage_lv]._rage_recover;
        _parryCloseClipCodeIdx = defenceSpecial[attr_special_lv]._clipParryClose;
        _parryProjectileClipCodeIdx = defenceSpecial[attr_special_lv]._clipParryProjectile;
        _bullet_index_close = defenceSpecial[attr_special_lv]._bt_idx_close;
        _bullet_index_far = defenceSpecial[attr_special_lv]._bt_idx_far;
        _bulletDamageScale = defenceSpecial[attr_special_lv]._bullet_damage;
    }

	public override void PlayEffect(Attacker weapon)
    {
        Vector3 tarPos = weapon._defenceRecoilTransform.position;

        // Parry steps show the parry effect at the weapon's recoil point; every other step shows
        // the recoil effect.
        if (_defenseStep == EW_DEFENCE_ACTION.PARRYATT ||
            _defenseStep == EW_DEFENCE_ACTION.PARRYATT1)
        {
            ParticleManager.Instance.PlayDirectly(_parryAttEffect, -1f, ref tarPos);
        }
		else
		{
			ParticleManager.Instance.PlayDirectly(_recoilEffect, -1f, ref tarPos);
		}
	}

    private void FireParryDefence()
    {
        if (_defenseStep == EW_DEFENCE_ACTION.PREPARE ||
            _defenseStep == EW_DEFENCE_ACTION.HOLD ||
            _defenseStep == EW_DEFENCE_ACTION.RECOIL)
        {
            if (_owner.DefenseIsPress)
            {
                float pCost;
                // The step is never a parry step here, so this tests the block cost, and adding
                // the negated pCost spends it.
                if (HasEnoughPower(_defenseStep, out pCost))
                {
                    ChangeStep(EW_DEFENCE_ACTION.RECOIL);
                    _owner.PowerPoint += pCost;
                }
                else
                {
                    ChangeStep(EW_DEFENCE_ACTION.FAIL);
                }
            }
        }

        // Cleared in every case so that each recorded hit is handled only once.
        _inBlock = false;
    }

	public override void BlockTarget(Attacker weapon, EW_HIT_TYPE eht)
    {
        weapon.Owner.ClearHitBackList();

        weapon.Owner.ClearActionSwitchFlag(EW_ActionSwitch.CanAttackCancel);
    }

    public override void AttackEnd()
    {
    }

    public override bool CanBlock()
    {
        // CanParry is set on entering PREPARE and cleared on RELEASE, FAIL and DISABLE.
        return _owner.HasActionSwitchFlag(EW_ActionSwitch.CanParry);
    }
}
