/*
 * A flying bullet fired by a unit. FireBullet spawns one per fire port of a BulletInfo (or
 * repeats that from an emitter every interval for the emitter's life). The bullet speeds up to
 * its final speed, falls by its gravity scale and lives for its life time. With no physics engine
 * it finds its own contacts: units of the other side within _hitRadius get OnTriggerEnter, then
 * OnTriggerStay, then OnTriggerExit with its collider (whose MessageReciever points back here),
 * so the unit's own trigger handling applies the hit, the web slow-down or the damage over time.
 * CountHit works out the damage; a bullet that cannot penetrate ends at its first hit or block,
 * and may burst into area hits (BulletRangeAttack).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bullet's life runs Spawn, then Launch, then one Update per frame until Die; the hit fields
/// below are read by the units its messages reach.
/// </summary>
public class BulletBase : IObjectEW
{
    public bool _isOnWebEffect;
    public bool _isOnDotEffect;
    /// <summary>
    /// Horizontal contact radius; Touches also requires the unit to be within 2.5 units vertically.
    /// </summary>
    public float _hitRadius = 0.5f;
    public GameObject _hitEffect;

    [HideInInspector]
    public ActionController _owner;
    /// <summary>
    /// Set at launch from its owner's counter, so every bullet carries an id of its own.
    /// </summary>
    [HideInInspector]
    public int _attackID;
    [HideInInspector]
    public EW_HIT_TYPE _hitType;
    [HideInInspector]
    public float _hitEffectTime;
    [HideInInspector]
    public EW_HIT_DOT_TYPE_SET _dotType = EW_HIT_DOT_TYPE_SET.UNVALID;
    [HideInInspector]
    public float _dotTime;
    /// <summary>
    /// Passed whole to addDot when the damage over time takes hold.
    /// </summary>
    [HideInInspector]
    public float _dotValueTotal;

    private BulletInfo _info;
    private Vector3 _firePoint;
    private Vector3 _direction;
    private float _speed;
    private float _fallSpeed;
    private float _life;
    /// <summary>
    /// Hits counted by CountHit over the bullet's life, checked against _maxHitTotal.
    /// </summary>
    private int _hitTotal;
    private int _hitTimesCurrentFrame;
    /// <summary>
    /// Set by CountHit or OnBlock; cleared at the start of each Update, it ends a bullet that
    /// cannot penetrate.
    /// </summary>
    private bool _hitThisFrame;
    private bool _dead;
    private Collider _collider;
    /// <summary>
    /// Units touched in the previous contact pass, used to choose between OnTriggerEnter and
    /// OnTriggerStay and to send OnTriggerExit.
    /// </summary>
    private List<ActionController> _inside = new List<ActionController>();
    /// <summary>
    /// Units dragged horizontally along with the bullet each frame.
    /// </summary>
    private List<ActionController> _hitBackList = new List<ActionController>();

    public Vector3 FirePoint
    {
        get { return _firePoint; }
    }

    public int HitTimesCurrentFrame
    {
        get { return _hitTimesCurrentFrame; }
        set { _hitTimesCurrentFrame = value; }
    }

    public bool CanHit
    {
        get
        {
            // A limit of 0 or less means no limit. With _maxHitTotal 3, the fourth hit is refused
            // after three CountHit calls.
            return !_dead && _info != null
                && (_info._maxHitTotal <= 0 || _hitTotal < _info._maxHitTotal)
                && (_info._maxHitPerTime <= 0 || _hitTimesCurrentFrame < _info._maxHitPerTime);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_BULLET;
        MessageReciever receiver = GetComponent<MessageReciever>();
        if (receiver == null)
        {
            receiver = gameObject.AddComponent<MessageReciever>();
        }
        // Lets messages reaching the collider's object find this bullet.
        receiver._bParent = this;
        _collider = GetComponent<Collider>();
        // Contact messages carry this collider, so one is added when the prefab has none.
        if (_collider == null)
        {
            _collider = gameObject.AddComponent<BoxCollider>();
        }
    }

    #region firing

    /// <summary>
    /// Fires bulletInfo from its ports; with an emitter, fires it every emitter interval for the
    /// emitter's life.
    /// </summary>
    public static void FireBullet(ActionController owner, BulletInfo bulletInfo, BulletInfo emitterInfo)
    {
        if (owner == null || bulletInfo == null)
        {
            return;
        }
        if (emitterInfo != null)
        {
            // Runs as a coroutine on the owner, so the emitter stops if the owner's object is
            // destroyed or deactivated.
            owner.StartCoroutine(Emit(owner, bulletInfo, emitterInfo));
        }
        else
        {
            Fire(owner, bulletInfo, bulletInfo._firePort);
        }
    }

    private static IEnumerator Emit(ActionController owner, BulletInfo bulletInfo, BulletInfo emitterInfo)
    {
        // Milliseconds to seconds, 0.1 s when unset. 250 ms gives 0.25 s.
        float interval = emitterInfo._fireIntervalMS > 0 ? emitterInfo._fireIntervalMS / 1000.0f : 0.1f;
        float life = emitterInfo._lifTime;
        // The emitter's own ports take precedence over the bullet's.
        Transform[] ports = (emitterInfo._firePort != null && emitterInfo._firePort.Length > 0) ? emitterInfo._firePort : bulletInfo._firePort;
        // Fires before checking life, so an emitter with life 0 still fires once. Life 1.0 with
        // interval 0.25 fires 4 times, at 0, 0.25, 0.5 and 0.75 s.
        do
        {
            Fire(owner, bulletInfo, ports);
            yield return new WaitForSeconds(interval);
            life -= interval;
        } while (life > 0.0f && owner != null && owner.IsAlive);
    }

    private static void Fire(ActionController owner, BulletInfo info, Transform[] ports)
    {
        // No ports: one bullet from a point 1 unit above the owner, along its facing.
        if (ports == null || ports.Length == 0)
        {
            Spawn(owner, info, owner.thisTransform.position + Vector3.up, owner.thisTransform.forward);
            return;
        }
        for (int i = 0; i < ports.Length; i++)
        {
            if (ports[i] == null)
            {
                continue;
            }
            // Without _useFirePortAngle every port fires along the owner's facing, not its own.
            Vector3 direction = info._useFirePortAngle ? ports[i].forward : owner.thisTransform.forward;
            Spawn(owner, info, ports[i].position, direction);
        }
    }

    private static void Spawn(ActionController owner, BulletInfo info, Vector3 position, Vector3 direction)
    {
        GameObject go;
        if (info._bullet != null)
        {
            go = Object.Instantiate(info._bullet, position, Quaternion.identity) as GameObject;
        }
        else
        {
            // A bare object; AddComponent below runs Awake at once, so the receiver and collider
            // exist before Launch.
            go = new GameObject("Bullet");
            go.transform.position = position;
        }
        BulletBase bullet = go.GetComponent<BulletBase>();
        if (bullet == null)
        {
            bullet = go.AddComponent<BulletBase>();
        }
        bullet.Launch(owner, info, position, direction);
    }

    private void Launch(ActionController owner, BulletInfo info, Vector3 position, Vector3 direction)
    {
        _owner = owner;
        _info = info;
        owner.AttackID++;
        _attackID = owner.AttackID;
        _hitType = info._hitType;
        _hitEffectTime = info._hitEffectTime;
        _dotType = info._dotType;
        _dotTime = info._dotTime;
        _dotValueTotal = info._dotValueTotal;
        _firePoint = position;
        // A zero direction falls back to world forward rather than normalizing to zero.
        _direction = direction.sqrMagnitude > 0.0f ? direction.normalized : Vector3.forward;
        // Starts at the current speed, or at the final speed when none is set.
        _speed = info._currentSpeed > 0.0f ? info._currentSpeed : info._finalSpeed;
        _fallSpeed = 0.0f;
        _life = info._lifTime > 0.0f ? info._lifTime : 3.0f;
        transform.position = position;
        transform.forward = _direction;
    }

    #endregion

    #region flight and contacts

    void Update()
    {
        if (_dead || _info == null)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        // Per-frame hit counters reset before moving, so _maxHitPerTime limits hits within one
        // frame.
        _hitTimesCurrentFrame = 0;
        _hitThisFrame = false;

        // Speed approaches the final speed from either side without overshooting. From 5 toward 20
        // with accel 30 and dt 0.1, it becomes 8.
        _speed = Mathf.MoveTowards(_speed, _info._finalSpeed, Mathf.Abs(_info._accelPerSec) * deltaTime);
        // Fall speed accumulates each frame; _gScale 0 flies straight. With _gScale 1, dt 0.1 and
        // gravity -9.81, it is -0.981 after one frame.
        _fallSpeed += Physics.gravity.y * _info._gScale * deltaTime;
        Vector3 move = _direction * _speed * deltaTime + Vector3.up * _fallSpeed * deltaTime;
        transform.position += move;
        // Units in the hit-back list are moved by the same horizontal step, so they are carried
        // along.
        for (int i = 0; i < _hitBackList.Count; i++)
        {
            if (_hitBackList[i] != null && _hitBackList[i].IsAlive)
            {
                _hitBackList[i]._charController.Move(new Vector3(move.x, 0.0f, move.z));
            }
        }

        UpdateContacts();

        _life -= deltaTime;
        // The bullet ends when its life is spent, when a non-penetrating bullet hit or was blocked
        // this frame, or when its total hit limit is reached.
        bool stop = _life <= 0.0f || (_hitThisFrame && !_info._canPenetrate)
            || (_info._maxHitTotal > 0 && _hitTotal >= _info._maxHitTotal);
        if (stop)
        {
            // Bursts into area hits when set to burst on death, or on a hit this frame.
            if (_info._boomAtDead || (_hitThisFrame && _info._boomAtHit))
            {
                Boom();
            }
            Die();
        }
    }

    private List<ActionController> TargetPool()
    {
        CombatController combat = CombatController.Instance;
        if (combat == null || _owner == null)
        {
            // Without combat or owner, an empty list, so every unit still inside gets
            // OnTriggerExit.
            return new List<ActionController>();
        }
        if (_owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            // A copy, so handlers that change the combat lists do not disturb the loops over it.
            List<ActionController> pool = new List<ActionController>(combat.Enemys);
            if (NetworkManager.Instance != null && NetworkManager.Instance.IsPVPEnabled)
            {
                pool.AddRange(combat.PlayerControllers);
            }
            return pool;
        }
        return new List<ActionController>(combat.PlayerControllers);
    }

    private bool Touches(ActionController target, float radius)
    {
        Vector3 delta = target.thisTransform.position - transform.position;
        // Units more than 2.5 units above or below the bullet are out of reach, whatever the
        // radius.
        if (Mathf.Abs(delta.y) > 2.5f)
        {
            return false;
        }
        delta.y = 0.0f;
        return delta.sqrMagnitude <= radius * radius;
    }

    private void UpdateContacts()
    {
        List<ActionController> pool = TargetPool();
        // Runs backwards so that RemoveAt does not skip the next entry.
        for (int i = _inside.Count - 1; i >= 0; i--)
        {
            ActionController target = _inside[i];
            // A unit leaves contact when it is gone, no longer a target, or out of radius; a unit
            // that has died stays inside until then.
            if (target == null || !pool.Contains(target) || !Touches(target, _hitRadius))
            {
                _inside.RemoveAt(i);
                if (target != null)
                {
                    target.SendMessage("OnTriggerExit", _collider, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        // SendMessage runs the handlers at once, so a handler can kill the bullet or set
        // _hitThisFrame before the next unit is checked.
        for (int i = 0; i < pool.Count && !_dead; i++)
        {
            ActionController target = pool[i];
            if (target == null || target == _owner || !target.IsAlive || !Touches(target, _hitRadius))
            {
                continue;
            }
            if (_inside.Contains(target))
            {
                target.SendMessage("OnTriggerStay", _collider, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                _inside.Add(target);
                target.SendMessage("OnTriggerEnter", _collider, SendMessageOptions.DontRequireReceiver);
            }
            // After a hit or block, a non-penetrating bullet touches no further unit this frame.
            if (_hitThisFrame && !_info._canPenetrate)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Each range entry hits every living target in its radius, so a unit inside two ranges is hit
    /// twice.
    /// </summary>
    private void Boom()
    {
        if (_info._bulletRangeAttack == null)
        {
            return;
        }
        List<ActionController> pool = TargetPool();
        for (int r = 0; r < _info._bulletRangeAttack.Length; r++)
        {
            BulletRangeAttack range = _info._bulletRangeAttack[r];
            if (range == null)
            {
                continue;
            }
            for (int i = 0; i < pool.Count; i++)
            {
                ActionController target = pool[i];
                if (target != null && target != _owner && target.IsAlive && Touches(target, range._range))
                {
                    target.OnHurtRegion(this, range._hitType);
                }
            }
        }
    }

    private void Die()
    {
        _dead = true;
        // Every unit still in contact gets OnTriggerExit before the object is destroyed at the end
        // of the frame.
        for (int i = 0; i < _inside.Count; i++)
        {
            if (_inside[i] != null)
            {
                _inside[i].SendMessage("OnTriggerExit", _collider, SendMessageOptions.DontRequireReceiver);
            }
        }
        _inside.Clear();
        _hitBackList.Clear();
        Destroy(gameObject);
    }

    #endregion

    #region hits

    /// <summary>
    /// Damage of a hit on target: the bullet's own damage plus its share of the owner's damage of
    /// its element, times its total scale, cut by the target's resistance to that element, then
    /// the owner's attack buff. The bullet's damage over time takes hold on the owner's roll.
    /// </summary>
    public void CountHit(ActionController target, System.Action<EW_HIT_DOT_TYPE_SET, float, float> addDot, out float damage)
    {
        // One element index picks both the owner's damage slot and the target's resistance slot.
        int element = (int)_info._damageType;
        damage = _info._damage;
        if (_owner != null && _owner.Hit_Params != null)
        {
            // With _damage 10, owner damage 50 and _damagePercentFromOwner 0.2, damage is 20. A
            // _damageTotalScale of 1.5 gives 30, and a resistance of 50 gives 20.
            damage += _owner.Hit_Params[(int)EW_CONST.EW_HIT_DAMAGE_SET[element]] * _info._damagePercentFromOwner;
        }
        // A scale of 0 or less leaves the damage unscaled.
        if (_info._damageTotalScale > 0.0f)
        {
            damage *= _info._damageTotalScale;
        }
        if (target.Hit_Params != null)
        {
            float resist = target.Hit_Params[(int)EW_CONST.EW_HIT_DEFENCE_SET[element]];
            if (resist > 0.0f)
            {
                damage *= 100.0f / (100.0f + resist);
            }
        }
        BufferEffect.GetBufferNewValue(_owner, damage, EW_BUFFER_TYPE.ATTACK, ref damage);

        // Counting here feeds CanHit and ends a non-penetrating bullet in this Update.
        _hitTotal++;
        _hitTimesCurrentFrame++;
        _hitThisFrame = true;

        if (_dotType != EW_HIT_DOT_TYPE_SET.UNVALID && addDot != null && _owner != null && _owner.CanHaveDotEffect(_info._dotChance))
        {
            addDot(_dotType, _dotTime, _dotValueTotal);
        }
    }

    public void OnBlock()
    {
        // A block ends a non-penetrating bullet without counting as a hit; a penetrating one flies
        // on.
        if (_info != null && !_info._canPenetrate)
        {
            _hitThisFrame = true;
        }
    }

    public void AddHitBackList(ActionController ac)
    {
        // No duplicates, so a unit is never moved twice in one frame.
        if (!_hitBackList.Contains(ac))
        {
            _hitBackList.Add(ac);
        }
    }

    public void RemoveHitBackList(ActionController ac)
    {
        _hitBackList.Remove(ac);
    }

    public static void PlayHitEffect(BulletBase bullet, EW_OBJECT_TYPE targetType, ref Vector3 pos)
    {
        if (bullet._hitEffect != null && ParticleManager.Instance != null)
        {
            ParticleManager.Instance.PlayDirectly(bullet._hitEffect, -1.0f, ref pos);
        }
    }

    #endregion
}
