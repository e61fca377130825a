/*
 * A weapon held by a unit. Its owner opens and closes its hit window from animation events
 * (InAttack, with a new attack id each time). With no physics engine the weapon finds its own
 * contacts: while the window is open, every living unit of the other side within _hitRange of the
 * owner and inside _hitAngle of its facing is touched once per opened window, through the unit's
 * OnTriggerEnter with the weapon's hit collider (whose MessageReciever points back here), and told
 * OnTriggerExit when the window closes. CountHit works out the damage of a hit from the owner's
 * stats, the element mask, the target's resistances and a critical roll; HitPlayer applies the
 * weapon's damage over time and counts the combo; PlayHitEffect and PlayHitSFX show the hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Attacker : EquipBase
{
    public EW_WEAPON_TYPE _weaponType;
    public EW_HIT_DAMAGE_TYPE _baseDamageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
    // Object carrying the weapon's hit collider; the weapon itself when not set.
    public GameObject _hitObject;
    [Anchor]
    public Transform _skillFireTransform;
    [Anchor]
    public Transform _defenceRecoilTransform;
    public BladeSlide _weaponTrail;
    public PawSlide _pawTrail;

    // Reach of a swing from the owner's position, and its arc in degrees around the facing.
    public float _hitRange = 2.5f;
    public float _hitAngle = 120.0f;

    public GameObject _hitEffect;
    public GameObject _criticalHitEffect;
    public string _hitSound;
    public string _criticalHitSound;

    // Damage over time the weapon leaves on a hit, with its chance.
    public EW_HIT_DOT_TYPE_SET _dotType = EW_HIT_DOT_TYPE_SET.UNVALID;
    public float _dotChance;
    public float _dotTime;
    public float _dotValue;

    [HideInInspector]
    public int _attackID;
    [HideInInspector]
    public float _hitEffectTime;
    [HideInInspector]
    public float _baseDamageScale = 1.0f;
    // Set when the weapon is one half of a dual set.
    [HideInInspector]
    public bool _isSingle;

    private ActionController _owner;
    private float _baseValue;
    private EW_HIT_TYPE _hitType = EW_HIT_TYPE.NORMAL;
    private bool _inAttack;
    private int _weaponCraftLvl;
    private EquipList.EquipModel[] _modelList;

    private Collider _hitCollider;
    private List<ActionController> _touched = new List<ActionController>();

    public ActionController Owner
    {
        get { return _owner; }
        set { _owner = value; }
    }

    public float BaseValue
    {
        get { return _baseValue; }
        set { _baseValue = value; }
    }

    public EW_HIT_TYPE HitType
    {
        get { return _hitType; }
        set { _hitType = value; }
    }

    public EW_WEAPON_TYPE WeaponType
    {
        get { return _weaponType; }
        set { _weaponType = value; }
    }

    public int WeaponCraftLvl
    {
        get { return _weaponCraftLvl; }
        set { _weaponCraftLvl = value; }
    }

    // The weapon's model pieces (its EquipList entries), parented to the owner's nodes.
    public EquipList.EquipModel[] ModelList
    {
        get { return _modelList; }
        set { _modelList = value; }
    }

    /// <summary>
    /// Opening the window starts a new swing and closing it ends every contact of the swing. A hit
    /// message from a peer gives the weapon a new attack id but no new swing.
    /// </summary>
    public bool InAttack
    {
        get { return _inAttack; }
        set
        {
            _inAttack = value;
            ReleaseTouched();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ATTACK;
        if (_hitObject == null)
        {
            _hitObject = gameObject;
        }
        MessageReciever receiver = _hitObject.GetComponent<MessageReciever>();
        if (receiver == null)
        {
            receiver = _hitObject.AddComponent<MessageReciever>();
        }
        receiver.parent = this;
        _hitCollider = _hitObject.GetComponent<Collider>();
        if (_hitCollider == null)
        {
            _hitCollider = _hitObject.AddComponent<BoxCollider>();
            _hitCollider.isTrigger = true;
        }
    }

    /// <summary>
    /// Animation events name a weapon type; a value that is no weapon type opens or closes all.
    /// </summary>
    public bool CanHit(EW_WEAPON_TYPE ewt)
    {
        return ewt == _weaponType || !System.Enum.IsDefined(typeof(EW_WEAPON_TYPE), ewt);
    }

    void Update()
    {
        if (!_inAttack || _owner == null || !_owner.IsAlive)
        {
            return;
        }
        List<ActionController> pool = TargetPool();
        if (pool == null)
        {
            return;
        }
        ActionController[] targets = pool.ToArray();
        for (int i = 0; i < targets.Length && _inAttack; i++)
        {
            ActionController target = targets[i];
            if (target == null || target == _owner || !target.IsAlive || _touched.Contains(target))
            {
                continue;
            }
            if (InReach(target))
            {
                _touched.Add(target);
                target.SendMessage("OnTriggerEnter", _hitCollider, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // Players strike enemies (and players too in PVP); everything else strikes players.
    private List<ActionController> TargetPool()
    {
        CombatController combat = CombatController.Instance;
        if (combat == null)
        {
            return null;
        }
        if (_owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            if (NetworkManager.Instance != null && NetworkManager.Instance.IsPVPEnabled)
            {
                List<ActionController> all = new List<ActionController>(combat.Enemys);
                all.AddRange(combat.PlayerControllers);
                return all;
            }
            return combat.Enemys;
        }
        return combat.PlayerControllers;
    }

    private bool InReach(ActionController target)
    {
        Vector3 delta = target.thisTransform.position - _owner.thisTransform.position;
        delta.y = 0.0f;
        if (delta.sqrMagnitude > _hitRange * _hitRange)
        {
            return false;
        }
        if (_hitAngle >= 360.0f || delta.sqrMagnitude < 0.0001f)
        {
            return true;
        }
        Vector3 forward = _owner.thisTransform.forward;
        forward.y = 0.0f;
        return Vector3.Angle(forward, delta) <= _hitAngle * 0.5f;
    }

    private void ReleaseTouched()
    {
        for (int i = 0; i < _touched.Count; i++)
        {
            if (_touched[i] != null)
            {
                _touched[i].SendMessage("OnTriggerExit", _hitCollider, SendMessageOptions.DontRequireReceiver);
            }
        }
        _touched.Clear();
    }

    /// <summary>
    /// Damage of one hit on target: the weapon's base value for its own element (the owner's
    /// damage of that element when it has none) and the owner's damage for each other element
    /// in damageSet, each cut by the target's matching resistance (100 resistance halves it),
    /// then the move's damage scale, the parry factor while the owner defends, the owner's attack
    /// buff and a critical roll.
    /// </summary>
    public void CountHit(ActionController target, int damageSet, out float damage, out bool isCriticalHit, out EW_HIT_DAMAGE_TYPE damageType)
    {
        float[] ownParams = _owner.Hit_Params;
        float[] targetParams = target.Hit_Params;
        damage = 0.0f;
        damageType = _baseDamageType;
        float strongest = 0.0f;
        for (int i = 0; i < EW_CONST.EW_HIT_DAMAGE_SET.Length; i++)
        {
            if ((damageSet & (1 << (i + (int)HIT_DAMAGE_SET.PHYSICAL))) == 0)
            {
                continue;
            }
            int damageSlot = (int)EW_CONST.EW_HIT_DAMAGE_SET[i];
            // A weapon given no base value of its own deals its owner's damage of its element.
            float value = (damageSlot == (int)_baseDamageType && _baseValue > 0.0f) ? _baseValue : ownParams[damageSlot];
            if (value <= 0.0f)
            {
                continue;
            }
            float resist = targetParams != null ? targetParams[(int)EW_CONST.EW_HIT_DEFENCE_SET[i]] : 0.0f;
            if (resist > 0.0f)
            {
                value *= 100.0f / (100.0f + resist);
            }
            if (value > strongest)
            {
                strongest = value;
                damageType = (EW_HIT_DAMAGE_TYPE)damageSlot;
            }
            damage += value;
        }

        damage *= ownParams[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] > 0.0f ? ownParams[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] : 1.0f;
        if ((EW_STATE_LIST)_owner.CurrentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            damage *= ownParams[(int)EW_HIT_PARAM.P_ATT_DAMAGE];
        }
        BufferEffect.GetBufferNewValue(_owner, damage, EW_BUFFER_TYPE.ATTACK, ref damage);

        isCriticalHit = damage > 0.0f && Random.Range(0.0f, 1.0f) < ownParams[(int)EW_HIT_PARAM.P_CRITICAL];
        if (isCriticalHit)
        {
            damage *= 1.0f + ownParams[(int)EW_HIT_PARAM.P_CRITICAL_DAMAGE];
        }
    }

    /// <summary>
    /// A landed hit: the owner's combo grows for the local player, and the weapon's damage over
    /// time takes hold when the owner's roll allows it.
    /// </summary>
    public void HitPlayer(ActionController target, System.Action<EW_HIT_DOT_TYPE_SET, float, float> addDot)
    {
        if (_owner.IsPlayerSelf && ComboCounter.Instance != null)
        {
            _owner.AddComboCount();
        }
        if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID && addDot != null && _owner.CanHaveDotEffect(_dotChance))
        {
            addDot(_dotType, _dotTime, _dotValue);
        }
    }

    public void PlayHitEffect(EW_OBJECT_TYPE targetType, ref Vector3 pos, bool isCriticalHit, EW_HIT_DAMAGE_TYPE damageType)
    {
        GameObject effect = (isCriticalHit && _criticalHitEffect != null) ? _criticalHitEffect : _hitEffect;
        if (effect != null && ParticleManager.Instance != null)
        {
            ParticleManager.Instance.PlayDirectly(effect, -1.0f, ref pos);
        }
        PlayHitSFX(isCriticalHit);
    }

    public void PlayHitSFX(bool isCriticalHit)
    {
        string sound = (isCriticalHit && !string.IsNullOrEmpty(_criticalHitSound)) ? _criticalHitSound : _hitSound;
        if (!string.IsNullOrEmpty(sound) && SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySoundEffect(sound);
        }
    }

    /// <summary>
    /// Hides the weapon (its hit object and model pieces) while disabled, and closes its window.
    /// </summary>
    public void DisableWeapon(bool disable)
    {
        if (disable)
        {
            InAttack = false;
        }
        _hitObject.active = !disable;
        if (_modelList == null)
        {
            return;
        }
        for (int i = 0; i < _modelList.Length; i++)
        {
            if (_modelList[i] != null && _modelList[i]._model != null)
            {
                _modelList[i]._model.active = !disable;
            }
        }
    }
}
