/*
 * Serializable data for bullets and emitters, plus an attack component that steps through an
 * animation sequence. AttackBase keeps a cursor, _currentPoint. NextAni advances it, CurrentPoint
 * wraps it back to _startPoint once it reaches _currentLvl, and ResetAllAttack sets it to 0.
 * Per-step arrays (_attackSequence, _bulletInfo, _damageSetEnabled) are indexed by the cursor.
 * Per-clip arrays (_attackType and the particle arrays) are indexed through AniCodeIdx, which is a
 * 1-based sequence entry minus one. InitStateAni resolves clip names to animation codes, and
 * FireCapsuleDamage applies a full-circle area hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
#region BulletInfo
[Serializable]
public class BulletEmitterInfo
{
    public int _bulletIdx;
    /// <summary>
    /// Pairs a bullet index with a firing interval in milliseconds.
    /// </summary>
    public int _fireIntervalMS;
}
[Serializable]
public class BulletInfo
{
    public GameObject   _bullet;

    [Anchor]
    public Transform[]  _firePort; //子弹发射口
    public bool         _useDefalutBulletInfo; //是否值用预设值，如果勾上则下列属性无效
    public EW_HIT_TYPE _hitType;		//攻击方式 单体、范围
    public float       _hitEffectTime;	//技能特效时间
    public float       _damage;			//单发子弹伤害数值
    public float       _damagePercentFromOwner;
    public float _damageTotalScale;//攻击次数、击中目标次数、总伤害之间的缩放
    public EW_HIT_DAMAGE_TYPE_INDEX_TABLE	_damageType;	//子弹伤害类型
    public BulletRangeAttack[] _bulletRangeAttack;
    public EW_HIT_DOT_TYPE_SET _dotType; // 添加持续伤害buff
    public float _dotChance;
    public float _dotTime;
    public float _dotValueTotal;
    public bool  _canPenetrate;	//子弹可穿透
    public int   _maxHitPerTime;
    public int _maxHitTotal;
    public float _finalSpeed;
    public float _currentSpeed;
    public float _accelPerSec;
    public float _lifTime;
    public float _gScale;
    public bool  _boomAtDead;//子弹爆炸
    public bool _boomAtHit;

    public bool _useFirePortAngle;

	//发射器属性
    public bool	_isEmitter;
    public int	_emitterIndex;
    [HideInInspector]
    public int  _fireIntervalMS;//创建单颗子弹时间间隔(世界时间)
}
#endregion
/// <summary>
/// Base attack.
/// </summary>
[Serializable]
public class AttackBase : IObjectEW {

    private EW_HIT_DAMAGE_TYPE _baseDamageType;
    private EW_HIT_DEFENCE_TYPE _baseDefenceType;
    public Material _bladeSlide;
    public Material _pawSlide;
    public int _maxLvl;
    /// <summary>
    /// Defaults to 3. Awake clamps it to _maxLvl, and it is the bound at which CurrentPoint wraps
    /// the cursor.
    /// </summary>
    public int _currentLvl = 3;
    public int _attackWeight = 50;
    /// <summary>
    /// 动画起始点，
    /// 需要独立分类的动作，像翻滚、跳跃、受击等则不放置于普通动作
    /// </summary>
    public int _startPoint;
    /// <summary>
    /// 法术类攻击，自身是否需要向前移动
    /// </summary>
    public float _attackDistance;
    public float _attackDistanceMin;
    public float _attackDistanceMax;
    /// <summary>
    /// 攻击动作和特效动作清单
    /// </summary>
    public string[] _aniClipName;
    [HideInInspector]
    public int[] _aniCode;
    public float[] _paramsScale; //用来搭配技能等级使用
    /// <summary>
    /// 普通攻击连续快速使用的次数
    ///     普通攻击：同一次攻击中攻击速度会有所加快，引用动作的倍数
    ///     法术攻击：一次技能攻击只会发动一次，倍数为1
    /// </summary>
    public int[] _attackSequence;
    /// <summary>
    /// 施法动作前，配置好的施法特效
    /// </summary>
    public GameObject[] _particleEffect;
    /// <summary>
    /// 施法特效，固定位置
    /// </summary>
    public Transform[] _particleAnchor;
    /// <summary>
    /// 施法特效是否跟随角色
    /// </summary>
    public bool[] _particleIsFollowTransform;

    public EW_HIT_TYPE[] _attackType;
    /// <summary>
    /// 攻击范围，半径为单位
    /// </summary>
    public float _fireRange;
    /// <summary>
    /// 战士类：攻击特效位置点（发生范围攻击时使用，用于固定发生特效时的位置）
    /// </summary>
    public Transform _fireTransform;
    /// <summary>
    /// 范围攻击类型：生物打击、弹性打击
    /// </summary>
    public EW_HIT_TYPE _fireRangeType;
    /// <summary>
    /// 攻击特效持续时间
    /// </summary>
    public float _SpecialEffectTime;
    public int[] _bulletInfo;
    public BulletArray _bulletArray;

    private int _currentPoint;
    /// <summary>
    /// 0 默认伤害
    /// 1 碰撞盒伤害（扫尾腿）
    /// 
    /// </summary>
    public DamageSetEnabled[] _damageSetEnabled;
    [HideInInspector]
    public int DamageSet
    {
        get
        {
            // Reads CurrentPoint, so reading it can reset the cursor as a side effect. A missing
            // array or an out-of-range step yields 2.
            if (_damageSetEnabled != null && CurrentPoint < _damageSetEnabled.Length && CurrentPoint >= 0)
            {
                return _damageSetEnabled[CurrentPoint]._damageSet;
            }
            return 2;
        }
    }

    public int CurrentPoint
    {
        get
        {
            // Wrap example: with _startPoint 1 and _currentLvl 3, the cursor runs 0, 1, 2, then
            // NextAni makes 3, which becomes 1, so the steps repeat 1, 2, 1, 2. Step 0 is reached
            // again only through ResetAllAttack.
            if(_currentPoint >= _currentLvl)
            {
                _currentPoint = _startPoint;
            }
            return _currentPoint;
        }
    }
    public int StartPoint
    {
        get { return _startPoint; }
    }

    public bool CurrentAttackBeRange
    {
        // Reads the raw field, so no wrapping happens here. A step counts as ranged only when its
        // _bulletInfo entry is 0 or more; a negative entry marks a step without a bullet.
        get{ return _bulletArray!=null && _bulletInfo.Length > 0 && _currentPoint < _bulletInfo.Length && _currentPoint>=0 && _bulletInfo[_currentPoint] >= 0; }
    }
    public int CurrentBulletID
    {
        get { return CurrentAttackBeRange ? _bulletInfo[_currentPoint] : -1; }
    }
    public string AniName
    {
        // _attackSequence holds 1-based clip indices, so an entry of 2 selects _aniClipName[1].
        get { return _aniClipName[_attackSequence[_currentPoint]-1]; }
    }
    public int AniCodeIdx
    {
        get
        {
            // A negative cursor falls back to the first sequence entry.
            if (_currentPoint < 0)
                return _attackSequence[0] - 1;
            else
                return _attackSequence[_currentPoint] - 1;
        }
    }
    public EW_HIT_TYPE CurrentAttackType
    {
        get
        {
            // A missing or empty array gives a default. Otherwise the array needs an entry for
            // every clip index that AniCodeIdx can reach.
            if (_attackType == null || _attackType.Length == 0)
                return EW_HIT_TYPE.NORMAL;
            else
                return _attackType[AniCodeIdx];
        }
    }
    public GameObject CurrentParticleEffect
    {
        get
        {
            if (_particleEffect == null || _particleEffect.Length == 0)
                return null;
            else
                return _particleEffect[AniCodeIdx];
        }
    }
    public Transform CurrentParticleAnchor
    {
        get
        {
            if (_particleAnchor == null || _particleAnchor.Length == 0)
                return null;
            else
                return _particleAnchor[AniCodeIdx];
        }
    }
    public bool CurrentParticleIsFollowTransform
    {
        get
        {
            if (_particleIsFollowTransform == null || _particleIsFollowTransform.Length == 0)
                return false;
            else
                return _particleIsFollowTransform[AniCodeIdx];
        }
    }
    #region 类函数
    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ATTACK;

        // With _maxLvl 2 and the default level 3, the level becomes 2, which also shortens the
        // step loop.
        if(_currentLvl > _maxLvl)
            _currentLvl = _maxLvl;

        if (_damageSetEnabled != null)
        {
            for (int i = 0; i < _damageSetEnabled.Length; i++)
            {
                // Each entry refreshes its _damageSet here, before DamageSet reads it.
                _damageSetEnabled[i].UpdateDamageSet();
            }
        }
    }

    public int NextAni()
    {
        // Increments the raw field, then the CurrentPoint getter applies the wrap and returns the
        // resulting step.
        ++_currentPoint;
        return CurrentPoint;
    }

    public void ResetAllAttack()
    {
        _currentPoint = 0;
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        // Slot 4 of stateCode receives this attack's animation codes.
        int attackIdx = 4;
        // Codes are resolved only once and cached in _aniCode, and every clip is set to play once.
        // Later calls reuse the cache.
        if (_aniCode == null || _aniCode.Length == 0)
        {
            _aniCode = new int[_aniClipName.Length];
            for( int i = 0; i < _aniCode.Length; ++i )
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
            }
            stateCode[attackIdx].code = _aniCode;
        }
        else
        {            
            stateCode[attackIdx].code = _aniCode;
        }
    }

    /// <summary>
    /// Sets the attacker's hit effect time first, so the hits use this attack's effect duration.
    /// The centre is the first available of _fireTransform, attacker._skillFireTransform, then the
    /// attacker's own position; the radius is _fireRange and the arc is always 360 degrees.
    /// </summary>
    public void FireCapsuleDamage(Vector3 target ,Attacker attacker, List<ActionController> targetPool, EW_OBJECT_TYPE obj)
    {
        attacker._hitEffectTime = this._SpecialEffectTime;
        if (_fireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(this._fireRange, _fireTransform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
        else if (attacker._skillFireTransform != null)
        {
            AttackRegionSys.FireCapsuleDamage(this._fireRange, attacker._skillFireTransform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
        else
        {
            AttackRegionSys.FireCapsuleDamage(this._fireRange, attacker.transform.position, attacker, targetPool, obj, 360, _fireRangeType);
        }
    }

    public void OnHit()
    { }
    #endregion
}
