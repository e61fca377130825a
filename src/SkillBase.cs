/*
 * Runs a multi-clip dash skill. SetSkillData fills per-clip damage, weapon-asp damage and
 * rage-cost tables from the upgrade list for the player's dash levels, and it also sets the clip
 * sequence and damage-over-time settings. Awake builds each element bitmask and then loads that
 * data. A caller steps through the combo with NextAni, and the clip name, damage scale, rage cost
 * and element-set properties all read the shared _currentPoint. IsEnabled gates the skill on the
 * owner's rage. FireCapsuleDamage applies an all-around hit and optional damage over time to
 * enemies, and to players as well when PVP is on.
 */
using UnityEngine;

/// <summary>
/// Per-step element toggles set in the inspector; UpdateDamageSet folds them into the bitmask that
/// SkillBase.DamageSet returns.
/// </summary>
[System.Serializable]
public class DamageSetEnabled
{
    public bool _enablePhysical = true;
    public bool _enableIce;
    public bool _enableThunder;
    public bool _enableFire;
    public bool _enablePoison;

    /// <summary>
    /// Stays zero until UpdateDamageSet runs, which SkillBase.Awake does for every entry.
    /// </summary>
    [HideInInspector]
    public int _damageSet;

    public void UpdateDamageSet()
    {
        // Cleared first so that a toggle switched off since the last rebuild drops out of the
        // mask.
        _damageSet = 0;

        if (_enablePhysical)
        {
            Utils.SetFlag((int)HIT_DAMAGE_SET.PHYSICAL, ref _damageSet);
        }

        if (_enableIce)
        {
            Utils.SetFlag((int)HIT_DAMAGE_SET.ICE, ref _damageSet);
        }

        if (_enableFire)
        {
            Utils.SetFlag((int)HIT_DAMAGE_SET.FIRE, ref _damageSet);
        }

        if (_enablePoison)
        {
            Utils.SetFlag((int)HIT_DAMAGE_SET.POISON, ref _damageSet);
        }

        if (_enableThunder)
        {
            Utils.SetFlag((int)HIT_DAMAGE_SET.THUNDER, ref _damageSet);
        }
    }
}

[System.Serializable]
public class SkillBase : IObjectEW
{
    private float[] _hit_Params;
    public ActionController _owner;

    // options
    public string[] _aniClipName;
    /// <summary>
    /// One entry per clip name, filled by SetSkillData and indexed by sequence position rather than
    /// by clip index.
    /// </summary>
    protected float[] _paramsScale;

    public int[] _aniCode;

    public int _attackWeight = 50;

    public float _fireRange;
    public Material _bladeSlide;
    public float[] _godTime;
    public GameObject[] _hitEffect;


	private int _currentDamageLvl;
    private int _currentRageLvl;
    private int _currentSpecialLvl;

	public float _attackDistanceMin;
	public float _attackDistanceMax;

    public DamageSetEnabled[] _damageSetEnabled;
	public EW_HIT_DOT_TYPE_SET _dotType;
	public float _dotTime;
	public float _dotPercent;
	public float _dotValue;
	private float _dotTotalValue;
	
    private float[] _aspDamage;
    private float[] _rageCost;
    private int _currentPoint;

	public int CurrentDamageLvl
	{
		get
		{
			return _currentDamageLvl;
		}
	}

    public int CurrentRageLvl
    {
        get
        {
            return _currentRageLvl;
        }
    }

    public int CurrentSpecialLvl
    {
        get
        {
            return _currentSpecialLvl;
        }
    }

    public int DamageSet
    {
        get
        {
            // A position outside the array, including the -1 that CurrentPoint leaves after
            // running past the sequence, gives the ice set instead of an index error.
            if (CurrentPoint < _damageSetEnabled.Length && CurrentPoint >= 0)
            {
                return _damageSetEnabled[CurrentPoint]._damageSet;
            }
            else
            {
                return (int)HIT_DAMAGE_SET.ICE;
            }
        }
    }

    public float CurrentGodTime
    {
        get
        {
            // Indexed directly by _currentPoint, so _godTime needs an entry for every sequence
            // position.
            return _godTime[_currentPoint];
        }
    }

    public int CurrentPoint
    {
        get
        {
            // the _animSeq.Length is changed synchronoudly with dash skill upgrade,
            // need check the _currentPoint > the limit to avoid raise exception;
            if (_currentPoint >= _animSeq.Length)
            {
                _currentPoint = -1;
            }
            return _currentPoint;
        }
    }

    public string AniName
    {
        get
        {
            return _aniClipName[AniCodeIdx];
        }
    }

    public int AniCodeIdx
    {
        get
        {
            // Sequence entries are one-based clip numbers: with _animSeq {1, 3, 2} and
            // _currentPoint 1 this gives 2, so AniName returns _aniClipName[2].
            return (_animSeq[_currentPoint] - 1);
        }
    }

    public float CurrentDamageScale
    {
        get
        {
            return _paramsScale[_currentPoint];
        }
    }

    public float CurrentRageCost
    {
        get
        {
            return _rageCost[_currentPoint];
        }
    }

	public int AnimSeqCount
	{
		get
		{
			return _animSeq.Length;
		}
	}

    /// <summary>
    /// Order in which clips play; SetSkillData replaces it from the special upgrade level, so its
    /// length can change at runtime.
    /// </summary>
    protected int[] _animSeq;
    public DashSkillUpgradeDataList _upgradeDataList;

    protected override void Awake()
    {
        base.Awake();
        if (_damageSetEnabled != null)
        {
            for (int i = 0; i < _damageSetEnabled.Length; ++i)
            {
                _damageSetEnabled[i].UpdateDamageSet();
            }
        }

        ObjectType = EW_OBJECT_TYPE.OBJ_SKILL;
        SetSkillData();
    }

    public int NextAni()
    {
        // Running past the last step wraps to 0 and returns -1 to signal that the combo is
        // finished: with three steps and _currentPoint 2, it moves to 3, resets to 0 and returns
        // -1.
        ++_currentPoint;

        if (_currentPoint >= _animSeq.Length)
        {
            _currentPoint = 0;
            return -1;
        }

        return CurrentPoint;
    }

    public void GetAspDamage(Attacker weapon0, Attacker asp)
    {
        // Base 100 with a step ratio of 0.4 gives the asp a base value of 40, and 0.4 is kept as
        // its base damage scale.
        asp.BaseValue = weapon0.BaseValue*_aspDamage[CurrentPoint];
        asp._baseDamageScale = _aspDamage[CurrentPoint];
    }

    public bool IsEnabled()
    {
        // The owner only needs to hold this step's cost; nothing is deducted here.
        float pCost = CurrentRageCost;
        if (_owner.HasActionSwitchFlag(14) || _owner.HasActionSwitchFlag(4))
        {
            // For NPC's power point never raise in battle.
            pCost = 0f;
        }
        if (_owner.PowerPoint < pCost)
        {
            return false;
        }

        return true;
    }

    public void ResetAllAttack()
    {
        _currentPoint = 0;
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        int index = (int)EW_STATE_LIST.STATE_SKILL1;

        // Preset codes win. Otherwise the clip names are resolved once through the viewer, cached
        // and set to play once. With neither codes nor a viewer, the row is left unchanged.
        if (_aniCode != null && _aniCode.Length > 0)
        {
            stateCode[index].code = _aniCode;

        }
        else if (aniViewer != null)
        {
            _aniCode = new int[_aniClipName.Length];
            for (int i = 0; i < _aniCode.Length; ++i)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
            }
            stateCode[index].code = _aniCode;
        }
    }

    public void FireCapsuleDamage(Vector3 target, Attacker attacker)
    {
        // Hits every enemy within _fireRange of the weapon's skill fire point, over a full 360
        // degrees, with an upward-force hit.
        AttackRegionSys.FireCapsuleDamage(_fireRange,
                                          attacker._skillFireTransform.position,
                                          attacker,
                                          CombatController.Instance.Enemys,
                                          EW_OBJECT_TYPE.OBJ_ENEMY,
                                          360f,
                                          EW_HIT_TYPE.FORCE_UP);

		// The over-time amount is the flat value plus a share of the attacker's base: flat 20,
		// base 100 and percent 0.1 give 30.
		if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID)
		{
			AttackRegionSys.FireCapsuleDot(_fireRange,
		   	                               attacker._skillFireTransform.position,
		   	                               CombatController.Instance.Enemys,
		   	                               EW_OBJECT_TYPE.OBJ_ENEMY,
		   	                               360f,
		   	                               _dotType,
		   	                               _dotTime,
		   	                               _dotValue+attacker.BaseValue*_dotPercent,
		   	                               attacker.Owner);
		}

        // With PVP on, the same hit and damage over time are repeated against players.
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange,
                                              attacker._skillFireTransform.position,
                                              attacker,
                                              CombatController.Instance.PlayerControllers,
                                              EW_OBJECT_TYPE.OBJ_PLAYER,
                                              360f,
                                              EW_HIT_TYPE.FORCE_UP);

            if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID)
    		{
                AttackRegionSys.FireCapsuleDot(_fireRange,
                                               attacker._skillFireTransform.position,
                                               CombatController.Instance.PlayerControllers,
                                               EW_OBJECT_TYPE.OBJ_PLAYER,
                                               360f,
                                               _dotType,
                                               _dotTime,
                                               _dotValue + attacker.BaseValue * _dotPercent,
                                               attacker.Owner);
    		}
        }
    }

    public void PlayHitEffect(int idx, Vector3 point)
    {
        ParticlePlayer player = null;
        // idx must lie within _hitEffect, and the effect plays only when the manager returns a
        // player.
        ParticleManager.Instance.InitPlayer(_hitEffect[idx], -1f, ref point, out player);

        if (player != null)
        {
            player.Play();
        }
    }

    protected void SetSkillData()
    {
        int skillLvIdx;
        int rageCostLvIdx;
        int specialLvIdx;

        // Awake calls this, so the game manager's player profile must already exist when the skill
        // wakes.
        GameManager.Instance.PlayerProfile.GetSkillUpgradLevel(EW_CONST.SKILL_UPGRADE_TYPE_DASH, out skillLvIdx, out rageCostLvIdx, out specialLvIdx);
        SetSkillData(skillLvIdx, rageCostLvIdx, specialLvIdx);
    }

    public void SetSkillData(int attr_damage_lv, int attr_rage_lv, int attr_special_lv)
    {
        // Without upgrade data nothing is set, and the tables and _animSeq keep their previous
        // contents.
        if (_upgradeDataList == null)
        {
            return;
        }

        _currentDamageLvl = attr_damage_lv;
        _currentRageLvl = attr_rage_lv;
        _currentSpecialLvl = attr_special_lv;

        // Tables are sized by clip-name count, so each level's _clipDamage, _aspDamage and
        // _clipRage rows need at least that many entries, and every level argument must index into
        // its table.
        int arrayLen = _aniClipName.Length;
        _paramsScale = new float[arrayLen];
        _aspDamage = new float[arrayLen];
        _rageCost = new float[arrayLen];

        DashSkillUpgradeData_Damage[] dashDamage = _upgradeDataList._dashDamage;
        DashSkillUpgradeData_RageCost[] dashRage = _upgradeDataList._dashRage;
        DashSkillUpgradeData_Special[] dashSpecial = _upgradeDataList._dashSpecial;

        for (int i = 0; i < arrayLen; ++i)
        {
            _paramsScale[i] = dashDamage[attr_damage_lv]._clipDamage[i];
            _aspDamage[i] = dashDamage[attr_damage_lv]._aspDamage[i];
            _rageCost[i] = dashRage[attr_rage_lv]._clipRage[i];
        }
		
        // The special level chooses the clip order and damage over time, so changing it can
        // shorten the sequence under a combo already in progress.
        _animSeq = dashSpecial[attr_special_lv]._clipSeq;
        _dotType = dashSpecial[attr_special_lv]._dotType;
        _dotTime = dashSpecial[attr_special_lv]._dot_time;
        _dotPercent = dashSpecial[attr_special_lv]._dot_percent;
        _dotValue = dashSpecial[attr_special_lv]._dot_value;
    }
}
