/*
 * A unit's charged attack (third skill button). The charge state starts it at PREPARE; while the
 * button stays held it moves to CHARGING and gains a level every _chargeTimePerLv seconds (up to
 * _maxChargingLv), showing that level's charging effect; on release it plays the release clip of
 * the level reached at that level's damage scale, spends its rage, and once the clip ends hands
 * the unit back to input or idle. Its area hit (FireCapsuleDamage, from the clip's
 * FireRangeDamage event) grows with the level. The charge row of the animation table holds the
 * prepare clip, the looping charge clip, then one release clip per level.
 */
using UnityEngine;

public class ChargeBase : MonoBehaviour
{
    public string[] _aniClipName;
    public Material _bladeSlide;
    public DamageSetEnabled _damageSetEnabled;
    public float _chargeTimePerLv = 0.6f;
    public int _maxChargingLv = 3;
    // Per level (0 is an uncharged release): damage scale and radius of the area hit.
    public float[] _damageScale = new float[] { 1.0f, 1.5f, 2.0f, 3.0f };
    public float[] _fireRange = new float[] { 2.0f, 3.0f, 4.0f, 5.0f };
    public float _rageCost = 20.0f;
    public GameObject[] _chargingEffect;
    public BulletArray _bulletArray;
    public int _bulletIndex = -1;

    private ActionController _owner;
    private AnimationViewer _aniViewer;
    private int[] _aniCode;
    private EW_CHARGE_ACTION _chargeStep = EW_CHARGE_ACTION.RELEASE;
    private short _chargingLv;
    private float _chargeTime;
    private int _effectPid = -1;
    private int _currentDamageLvl;
    private int _currentRageLvl;
    private int _currentSpecialLvl;

    public EW_CHARGE_ACTION CurrentChargeStep
    {
        get { return _chargeStep; }
    }

    // Kept as a short, the size network sync sends it in.
    public short CurrentChargingLv
    {
        get { return _chargingLv; }
        set { _chargingLv = value; }
    }

    public int CurrentDamageLvl
    {
        get { return _currentDamageLvl; }
    }

    public int CurrentRageLvl
    {
        get { return _currentRageLvl; }
    }

    public int CurrentSpecialLvl
    {
        get { return _currentSpecialLvl; }
    }

    public int DamageSet
    {
        get { return _damageSetEnabled != null ? _damageSetEnabled._damageSet : System.UInt16.MaxValue; }
    }

    void Awake()
    {
        if (_damageSetEnabled != null)
        {
            _damageSetEnabled.UpdateDamageSet();
        }
    }

    // The unit the module belongs to: the nearest ActionController up its hierarchy.
    private ActionController Owner
    {
        get
        {
            for (Transform t = transform; t != null && _owner == null; t = t.parent)
            {
                _owner = t.GetComponent<ActionController>();
            }
            return _owner;
        }
    }

    public void SetSkillData(int damageLvl, int rageLvl, int specialLvl)
    {
        _currentDamageLvl = damageLvl;
        _currentRageLvl = rageLvl;
        _currentSpecialLvl = specialLvl;
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        _owner = Owner;
        _aniViewer = aniViewer;
        if (_aniClipName == null || aniViewer == null)
        {
            return;
        }
        if (_aniCode == null || _aniCode.Length == 0)
        {
            _aniCode = new int[_aniClipName.Length];
            for (int i = 0; i < _aniCode.Length; i++)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], i == 1 ? WrapMode.Loop : WrapMode.Once);
            }
        }
        stateCode[(int)EW_STATE_LIST.STATE_CHARGE].code = _aniCode;
    }

    /// <summary>
    /// The unit needs the release's rage unless its rage is free.
    /// </summary>
    public bool IsEnabled()
    {
        if (Owner == null)
        {
            return false;
        }
        if (_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_RAGE_COST_FREE) || _owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
        {
            return true;
        }
        return _owner.PowerPoint >= _rageCost;
    }

    public void ResetAllAttack()
    {
        _chargingLv = 0;
        _chargeTime = 0.0f;
    }

    private void PlayClip(int column)
    {
        if (_aniCode != null && _aniViewer != null && _aniCode.Length > 0)
        {
            column = Mathf.Clamp(column, 0, _aniCode.Length - 1);
            _owner.CurrentAniCodeIdx = column;
            _aniViewer.OnChangeState(_aniCode[column], true, 1.0f);
        }
    }

    public void ChangeStep(EW_CHARGE_ACTION step)
    {
        _chargeStep = step;
        switch (step)
        {
            case EW_CHARGE_ACTION.PREPARE:
                _chargingLv = 0;
                _chargeTime = 0.0f;
                _owner.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.HAS_STORE_ATTACK);
                PlayClip(0);
                break;
            case EW_CHARGE_ACTION.CHARGING:
                PlayClip(1);
                break;
            case EW_CHARGE_ACTION.RELEASE:
                StopAllChargingParticleEffect();
                _owner.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.HAS_STORE_ATTACK);
                _owner.Hit_Params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = LevelValue(_damageScale, 1.0f);
                if (!_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_RAGE_COST_FREE) && !_owner.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
                {
                    _owner.PowerPoint -= _rageCost;
                }
                PlayClip(2 + _chargingLv);
                break;
        }
    }

    private float LevelValue(float[] values, float fallback)
    {
        if (values == null || values.Length == 0)
        {
            return fallback;
        }
        return values[Mathf.Clamp(_chargingLv, 0, values.Length - 1)];
    }

    /// <summary>
    /// Called every frame of the charge state.
    /// </summary>
    public void UpdateLogic()
    {
        switch (_chargeStep)
        {
            case EW_CHARGE_ACTION.PREPARE:
                if (!_owner.ChargeIsPress)
                {
                    ChangeStep(EW_CHARGE_ACTION.RELEASE);
                }
                else if (_aniViewer == null || _aniViewer.AllOver())
                {
                    ChangeStep(EW_CHARGE_ACTION.CHARGING);
                }
                break;
            case EW_CHARGE_ACTION.CHARGING:
                if (!_owner.ChargeIsPress)
                {
                    ChangeStep(EW_CHARGE_ACTION.RELEASE);
                    break;
                }
                _chargeTime += Time.deltaTime;
                if (_chargingLv < _maxChargingLv && _chargeTime >= _chargeTimePerLv * (_chargingLv + 1))
                {
                    _chargingLv++;
                    PlayChargingEffect();
                }
                break;
            case EW_CHARGE_ACTION.RELEASE:
                if (_aniViewer == null || _aniViewer.AllOver())
                {
                    // Level 0 marks the release as done, which lets buttons cut in again.
                    _chargingLv = 0;
                    _owner.ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                }
                break;
        }
    }

    private void PlayChargingEffect()
    {
        StopAllChargingParticleEffect();
        if (_chargingEffect == null || _chargingEffect.Length == 0 || ParticleManager.Instance == null)
        {
            return;
        }
        GameObject effect = _chargingEffect[Mathf.Clamp(_chargingLv - 1, 0, _chargingEffect.Length - 1)];
        if (effect != null)
        {
            Vector3 position = _owner.thisTransform.position;
            ParticleManager.Instance.PlayDirectly(effect, -1.0f, ref position, out _effectPid, _owner.thisTransform);
        }
    }

    public void StopAllChargingParticleEffect()
    {
        if (_effectPid >= 0 && ParticleManager.Instance != null)
        {
            ParticleManager.Instance.StopParticle(_effectPid, 0.2f);
        }
        _effectPid = -1;
    }

    /// <summary>
    /// Camera moves of a charge belong to a level and run only once that level is reached.
    /// </summary>
    public bool IsSetCameraAniEnabled(int param)
    {
        return param <= _chargingLv;
    }

    public void FireCapsuleDamage(Vector3 target, Attacker attacker)
    {
        float range = LevelValue(_fireRange, 2.0f);
        Vector3 center = attacker._skillFireTransform != null ? attacker._skillFireTransform.position : _owner.thisTransform.position;
        AttackRegionSys.FireCapsuleDamage(range, center, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360.0f, EW_HIT_TYPE.FORCE_KNOCK);
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsPVPEnabled)
        {
            AttackRegionSys.FireCapsuleDamage(range, center, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360.0f, EW_HIT_TYPE.FORCE_KNOCK);
        }
    }

    public void FireBullet()
    {
        if (_bulletArray != null && _bulletIndex >= 0 && _bulletIndex < _bulletArray._bulletInfo.Length)
        {
            BulletBase.FireBullet(_owner, _bulletArray._bulletInfo[_bulletIndex], null);
        }
    }
}
