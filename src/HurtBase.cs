/*
 * A unit's hit reactions. CountHurt fills _hitInfo (who hit, how hard, the hit type, the poise
 * left); when the hurt state starts, CountHit turns it into a push away from the attacker, a
 * launch speed and the hurt animation column, and refills spent poise. The hurt row of the
 * unit's animation table holds, in order: hurt, pushed back, launched (rising, in the air,
 * landing), dying in the air (rising, in the air, landing), knocked down and dizzy; a column that
 * is missing falls back to the first clip.
 */
using UnityEngine;

public class HurtBase : MonoBehaviour
{
    public class HitInfo
    {
        public Transform AttackTransform;
        public float SelfHitpoint;
        public float Damage;
        public float ThresHold;
        public float ThresHoldMax;
        // Launch speed of the current hit type, read before the hurt state starts.
        public float FlySpeedUp;

        private EW_HIT_TYPE _beHitType;
        private HurtBase _hurt;

        public HitInfo(HurtBase hurt)
        {
            _hurt = hurt;
        }

        public EW_HIT_TYPE BeHitType
        {
            get { return _beHitType; }
            set
            {
                _beHitType = value;
                FlySpeedUp = _hurt.GetFlySpeedUp(value);
            }
        }
    }

    private const int ANI_HURT = 0;
    private const int ANI_BACK = 1;
    private const int ANI_KNOCK_FLY = 2;
    private const int ANI_DEAD_FLY = 5;
    private const int ANI_DOWN = 8;
    private const int ANI_DIZZY = 9;

    public string[] _aniClipName;

    // Push speeds for a hurt, a push back and a knock; launch speeds up and back.
    public float _hurtSpeed = 1.0f;
    public float _hitBackSpeed = 4.0f;
    public float _knockBackSpeed = 8.0f;
    public float _flySpeedUp = 8.0f;
    public float _flySpeedBack = 2.0f;

    public GameObject _dizzyEffect;
    [HideInInspector]
    public float _dizzyTime;
    public float _downTime = 1.5f;

    public HitInfo _hitInfo;

    private int[] _aniCode;

    public HitInfo AttackHitInfo
    {
        get { return _hitInfo; }
    }

    void Awake()
    {
        _hitInfo = new HitInfo(this);
    }

    public float GetFlySpeedUp(EW_HIT_TYPE eht)
    {
        if (eht == EW_HIT_TYPE.FORCE_UP)
        {
            return _flySpeedUp;
        }
        if (eht == EW_HIT_TYPE.FORCE_KNOCK)
        {
            return _flySpeedUp * 0.5f;
        }
        return 0.0f;
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        if (_aniClipName == null || _aniClipName.Length == 0 || aniViewer == null)
        {
            return;
        }
        if (_aniCode == null || _aniCode.Length == 0)
        {
            _aniCode = new int[_aniClipName.Length];
            for (int i = 0; i < _aniCode.Length; i++)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
            }
        }
        stateCode[(int)EW_STATE_LIST.STATE_HURT].code = _aniCode;
    }

    private int Column(int column)
    {
        return (_aniCode != null && column < _aniCode.Length) ? column : 0;
    }

    /// <summary>
    /// Direction, speeds and animation column of the reaction to the last hit, scaled down by the
    /// unit's mass. Poise that the hit used up is refilled for the next one.
    /// </summary>
    public void CountHit(float mass, ref Vector3 speedDirection, ref float speedUp, ref float speedBack, ref int aniCodeIdx, ref float threshold)
    {
        if (mass <= 0.0f)
        {
            mass = 1.0f;
        }
        speedDirection = -transform.forward;
        if (_hitInfo.AttackTransform != null)
        {
            Vector3 away = transform.position - _hitInfo.AttackTransform.position;
            away.y = 0.0f;
            if (away.sqrMagnitude > 0.0001f)
            {
                speedDirection = away.normalized;
            }
        }

        speedUp = 0.0f;
        speedBack = 0.0f;
        switch (_hitInfo.BeHitType)
        {
            case EW_HIT_TYPE.FORCE_BACK:
                speedBack = _hitBackSpeed / mass;
                aniCodeIdx = Column(ANI_BACK);
                break;
            case EW_HIT_TYPE.FORCE_KNOCK:
            case EW_HIT_TYPE.FORCE_UP:
                speedUp = _hitInfo.FlySpeedUp / mass;
                speedBack = (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_KNOCK ? _knockBackSpeed : _flySpeedBack) / mass;
                aniCodeIdx = Column(_hitInfo.SelfHitpoint < 0.01f ? ANI_DEAD_FLY : ANI_KNOCK_FLY);
                break;
            case EW_HIT_TYPE.FORCE_DOWN:
                aniCodeIdx = Column(ANI_DOWN);
                break;
            case EW_HIT_TYPE.FORCE_DIZZY:
                aniCodeIdx = Column(ANI_DIZZY);
                break;
            case EW_HIT_TYPE.PARRYATT:
                speedBack = _knockBackSpeed / mass;
                aniCodeIdx = Column(ANI_BACK);
                break;
            default:
                speedBack = _hurtSpeed / mass;
                aniCodeIdx = Column(ANI_HURT);
                break;
        }

        if (threshold <= 0.0f)
        {
            threshold = _hitInfo.ThresHoldMax;
        }
    }

    /// <summary>
    /// Column of a launched unit's clip for phase 1 (in the air) or 2 (landing).
    /// </summary>
    public void GetKnockFlyAni(ref int aniCodeIdx, int phase)
    {
        aniCodeIdx = Column(ANI_KNOCK_FLY + phase);
    }

    public void GetDeadAni(ref int aniCodeIdx, int phase)
    {
        aniCodeIdx = Column(ANI_DEAD_FLY + phase);
    }
}
