/*
 * Runs one combat unit as a chain of Unity coroutines, one per state. Each state loop spins until
 * SetNextState clears _inState, then passes _nextState to ChangeState, which starts the next
 * coroutine. Input reaches ButtonAction and StickAction either from the player or from the
 * attached AI. Each state wires AniViewer animation events to its own callbacks, such as
 * AttackStart, AttackEnd, AttackOver and SkillOver, and unwires them on exit. Hits enter through
 * trigger callbacks and the OnHurt/OnHurtRegion family, which compute damage, blocks, poise,
 * hit-back lists and damage-over-time slots before choosing a hurt or die transition. Awake builds
 * the model and viewer, Initialize creates the stat arrays and state modules, and Spawn must run
 * before the unit accepts damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionController : IObjectEW
{
    // animation
    protected bool _isPlayerSelf;

    private Vector3 _stickDirection = Vector3.zero;
    protected string _killer = "";

    // eyelight effect

    public Color _rimColor = new Color(132.0f / 255.0f, 157.0f / 255.0f, 157.0f / 255.0f, 1.0f);

    /// <summary>
    /// Rim and custom colors are passed to the rim-light material setup in Spawn, and only when the
    /// unit is elite. Each channel is written as a 0 to 255 value divided by 255.
    /// </summary>
    public Color _customColor = new Color(132.0f / 255.0f, 157.0f / 255.0f, 157.0f / 255.0f, 1.0f);

    // damage order;
    public int _damageSet;

    /// <summary>
    /// Summary stats that EquitWeaponAndArmorData rebuilds on every Spawn: total HP and rage,
    /// summed damage and armor over the damage/defence index pairs, and critical chance and damage
    /// scaled to percent.
    /// </summary>
    public CharInfo _charInfo;

    // equipment
    public string[] _nodeArrayName;

    /// <summary>
    /// Transforms looked up from _nodeArrayName on the first ActiveWeapon call and cached from then
    /// on. The array stays null until that first call.
    /// </summary>
    [HideInInspector]
    protected Transform[] _nodeArray;

    protected Transform _orgTransform;

    protected EW_WEAPON_TYPE _changeWeaponType;

    /// <summary>
    /// When ticked in the inspector, Awake raises the IS_GOD flag, and ReduceHp then turns every
    /// incoming damage value into zero while still flashing the unit.
    /// </summary>
    public bool _isInSuperNamekianMode;

    /// <summary>
    /// Read on the attacker's side in CountHurt. When a melee hit lands, it chooses the dual set of
    /// animation slow-down constants instead of the heavy set.
    /// </summary>
    public bool _useDual;

    /// <summary>
    /// When both _model and _modelNode are set, Awake instantiates this prefab, keeps only its
    /// first child as the visible model and gives that child a new AnimationViewer. Otherwise an
    /// AnimationViewer already among the unit's children is used.
    /// </summary>
    [HideInInspector]
    public GameObject _model;

    [HideInInspector]
    protected Transform _modelInstance;
    /// <summary>
    /// Parent of the instantiated model. InitStateModule also reads the AniClip component from this
    /// node when refreshing the viewer's animation info.
    /// </summary>
    [HideInInspector]
    public Transform _modelNode;

    /// <summary>
    /// Cursor into the shared bullet random pool. Spawn draws a starting point for units this peer
    /// owns, and CanHaveDotEffect advances it by reference on every roll, so equal seeds give equal
    /// roll sequences.
    /// </summary>
    protected int _bulletRandSeed;

    /// <summary>
    /// True while an animation event has slowed Time.timeScale below 100 percent. CountHurt then
    /// skips the extra hit slow-down on the attacker's animation, so the two slow-downs never
    /// stack.
    /// </summary>
    protected bool _inGameTimeScale;

    /// <summary>
    /// Parallel to _currentWeapon, index for index, and rebuilt by EquitWeaponAndArmorModule.
    /// Entries are null when trail effects are off, so every use checks the entry before touching
    /// it.
    /// </summary>
    protected BladeSlide[] _weaponTrail;

    protected PawSlide[] _pawTrail;

    /// <summary>
    /// One-shot latches for the loot roll and the experience award on death. Update sets each latch
    /// the first frame the unit is not alive, and Spawn clears both for the next life.
    /// </summary>
    protected bool _drop;
    protected bool _expIsAdd;

    /// <summary>
    /// Spawn id of the unit. ReduceHp also stores it as the killer name when this unit lands a hit,
    /// and substring checks on it select special blood-bar and hit-effect handling.
    /// </summary>
    public string _id;

    /// <summary>
    /// Category string compared in HandleDie and STATE_DESTORY. Equals is called on it directly, so
    /// it must not be null once the unit can die; "chest" is destroyed without the fade wait and
    /// "boss" shows a kill message.
    /// </summary>
    public string _type;

    private MonsterName _monsterName;

    private EZBloodBar _bloodBar;

    protected Arrow _arrow;

    /// <summary>
    /// Stat array indexed by EW_HIT_PARAM, created in Initialize and filled in Spawn by copying the
    /// attribute list and adding equipment. Index 0 is read as maximum HP throughout this class.
    /// </summary>
    protected float[] _hit_params;
    protected float[] _hit_params_add;

    /// <summary>
    /// Accumulator passed by reference to each armor piece's AddToTarget in
    /// EquitWeaponAndArmorData, so all armor pieces add into the same total.
    /// </summary>
    protected float _baseDefence;

    /// <summary>
    /// When a unit in the skill state bumps into a unit that has this set, OnControllerColliderHit
    /// stops the skill's forward movement for the rest of that skill step.
    /// </summary>
    public bool _canBlockHitBack;

    /// <summary>
    /// A unit direction, not a velocity. UpdateMoveAndRotation scales it by P_SPEED, frame time and
    /// _runSpeedScale, and states that must stand still set it to zero on entry.
    /// </summary>
    protected Vector3 _moveSpeed;

    /// <summary>
    /// Set by ResetData to 20 percent of maximum HP. For example, a 500 HP unit counts as in danger
    /// below 100 HP.
    /// </summary>
    protected float _dangerousHP;

    /// <summary>
    /// Inspector switch copied onto the NOT_ACCEPT_INPUT flag in Initialize. AttackOver reads that
    /// flag so AI-driven units chain combo steps without needing a held attack button.
    /// </summary>
    public bool _canAccetInput;

    // calc by runtime to tell our unit's param to display;
    public AttributeList _attributeList;

    /// <summary>
    /// Armor prefabs for units that are not players. InitEquips instantiates each one into its
    /// EW_EQUIP_TYPE slot, and a null prefab leaves the slot empty.
    /// </summary>
    public GameObject _helm;

    public GameObject _shoulder;

    public GameObject _breast;

    public GameObject _arm;

    public GameObject _leg;

    /// <summary>
    /// The 1_x slots form weapon set 0 and the 2_x slots form weapon set 1. GetEquipLogic
    /// deactivates the pair that does not belong to the chosen set.
    /// </summary>
    public GameObject _weapon11;

    public GameObject _weapon12;

    public GameObject _weapon21;

    public GameObject _weapon22;

    public GameObject _weaponSp;

    /// <summary>
    /// Chooses whether Spawn enters STATE_BORN, with its spawn animation and ground effect, or goes
    /// straight to idle.
    /// </summary>
    public bool _needBorn;

    public GameObject _bornEffect;

    /// <summary>
    /// When set, CANNOT_HURT is raised on spawn and again after each hurt state. CountNewHitType
    /// then keeps NORMAL hits from starting a hurt reaction, while stronger hit types still do.
    /// </summary>
    public bool _noHurtAction;

    /// <summary>
    /// Scene instances of equipment, one slot per EW_EQUIP_TYPE. The parallel _equip array holds
    /// the IObjectEW component of each active instance.
    /// </summary>
    protected GameObject[] _equiptInstance = new GameObject[(int)EW_EQUIP_TYPE.EW_EQUIP_MAX];

    /// <summary>
    /// Up to ten units currently pushed by this unit's FORCE_BACK hits. Entries are packed at the
    /// front with nulls after the last one, and UpdateHitBackList drags them along with this unit
    /// during a skill.
    /// </summary>
    protected ActionController[] _hitBackList = new ActionController[10];

    protected IObjectEW[] _equip = new IObjectEW[(int)EW_EQUIP_TYPE.EW_EQUIP_MAX];

    // state and animation
    protected bool _attackIsPress;

    /// <summary>
    /// Held state of each action button as last reported to ButtonAction. SKILL2 maps to defence
    /// and SKILL3 to charge.
    /// </summary>
    protected bool _defenseIsPress;

    protected bool _specialIsPress;

    protected bool _skillIsPress;

    /// <summary>
    /// Remembers a skill press that arrived while the current skill step could not switch.
    /// UpdateSKill fires it as soon as AttackCanSwitch opens, and FireSkill clears it.
    /// </summary>
    protected bool _skillPressCache;

    /// <summary>
    /// Buffered attack press. STATE_ATTACK and AttackOver use it to start the next combo step once
    /// the switch window opens, even if the button has been let go by then.
    /// </summary>
    protected bool _attackPressCache;

    protected bool _chargeIsPress;

    /// <summary>
    /// True while any action button is held. StickAction then does not turn stick input into
    /// transitions, so buttons take priority over movement.
    /// </summary>
    protected bool _actionKeyIsPress;

    protected bool _directionKeyIsPress;

    /// <summary>
    /// Opened by the AttackOver, SkillOver and ChargeSkillOver animation events to mark the window
    /// in which the next combo step, another state or a run may begin. The property setter also
    /// clears or sets CAN_NOT_CHANGE_YAW.
    /// </summary>
    protected bool _attackCanSwitch;

    /// <summary>
    /// Set by the AnimationOver event or by AniViewer.AllOver while in STATE_HURT. The hurt loop
    /// waits for it before it picks a following state.
    /// </summary>
    protected bool _hurtAniOver;

    protected int _attackLayer;

    /// <summary>
    /// Layer given to a weapon's hit object while its hit window is open. _attackNoneLayer is
    /// restored when the window closes, which stops the weapon from colliding.
    /// </summary>
    protected int _attackColliLayer;

    protected int _attackNoneLayer;

    /// <summary>
    /// Hit type handed to weapons in skill, dash, charge and AI defence attacks. When it is
    /// FORCE_BACK, UpdateSKill drags the hit-back list along with the unit.
    /// </summary>
    protected EW_HIT_TYPE _skillHitType;

    /// <summary>
    /// Column into _stateCode[state].code chosen by the active module. GetAnimationCode and every
    /// OnChangeState call read the animation code through this state-and-column pair.
    /// </summary>
    protected int _currentAniCodeIdx;

    /// <summary>
    /// Written by each state coroutine as it begins. Input handlers, animation events and hit logic
    /// all branch on it.
    /// </summary>
    protected EW_STATE_LIST _currentState = EW_STATE_LIST.STATE_IDLE;

    protected int _currentWeaponSet;

    /// <summary>
    /// Attacker components of active weapons in slot order, filled by EquitWeaponAndArmorModule.
    /// Index 0 is treated as the main weapon for range damage, particle positions and the base
    /// damage of other weapons.
    /// </summary>
    public ArrayList _currentWeapon;

    protected bool _inAttack;

    protected int _currentAttackIdx;

    /// <summary>
    /// Once a die or destroy request sets it, ordinary SetNextState calls are refused. ResetData
    /// clears it on spawn, and the forced SetNextState overload ignores it.
    /// </summary>
    protected bool _lockStateChange;

    /// <summary>
    /// Id of the latest hit window. Each new window takes the next value of a global counter, and a
    /// target that has stored the same id in _hurtID ignores further contacts from that window.
    /// </summary>
    protected int _attackID;

    /// <summary>
    /// Seconds of skill invulnerability left. UpdateSKill counts it down and clears IS_UNCOUNTABLE
    /// when it reaches zero.
    /// </summary>
    protected float _godTime;

    /// <summary>
    /// While positive, OnHurt and CountDamage ignore every hit. Update counts it down and Spawn
    /// resets it to zero.
    /// </summary>
    protected float _reviveTime;

    /// <summary>
    /// Hit type of the reaction in progress. CountNewHitType compares new hits against it so a
    /// lower-ranked type cannot replace a higher one, and the idle, run and attack states reset it
    /// to NORMAL.
    /// </summary>
    protected EW_HIT_TYPE _beHitType;

    [HideInInspector]
    public bool _isHitPlayer;

    /// <summary>
    /// Attack id of the last hit taken or blocked. A second contact carrying the same id is dropped
    /// by OnHurt and CountDamage.
    /// </summary>
    protected int _hurtID;

    /// <summary>
    /// Poise left before a NORMAL hit triggers a hurt reaction. Each hit subtracts its damage, and
    /// ResetData refills it from P_HIT_BACK_RANK.
    /// </summary>
    protected float _threshold;

    public float _thresholdMax;

    /// <summary>
    /// Animation codes per state, with rows indexed by EW_STATE_LIST. Each state module fills its
    /// own row through InitStateAni.
    /// </summary>
    public EW_State_code[] _stateCode = new EW_State_code[24];

    /// <summary>
    /// Pending transition. STATE_THREADHOLD here means nothing is pending, and SetNextState's
    /// priority rules decide whether a new request replaces the pending one.
    /// </summary>
    protected EW_STATE_LIST _nextState;

    /// <summary>
    /// Bitfield with one bit per EW_ACTION_SWITCH_FLAG value. It gates movement, yaw, damage, input
    /// and network behaviour throughout the class.
    /// </summary>
    protected int _actionSwitchFlag;

    /// <summary>
    /// Loop condition of the running state coroutine. Clearing it lets that coroutine run its
    /// cleanup and then start _nextState.
    /// </summary>
    protected bool _inState;

    /// <summary>
    /// Only element 0 acts as the active skill, but ResetSkillCombo resets every element.
    /// </summary>
    private SkillBase[] _allSkill;

    protected AttackBase[] _allAttack;

    protected HurtBase _hurtBase;

    /// <summary>
    /// Stays null on a client whose units mirror the host, because InitStateModule only looks up
    /// the AI when NETWORK_ASYMMETRIC is clear.
    /// </summary>
    protected AI _AI;

    private StateBase _stateBaseAni = null;

    protected DefenseBase _defenseBase;

    protected DashBase _dashBase;

    protected ReviveBase _reviveBase;

    protected ChargeBase _chargeBase;

    protected Gangnum _gangnum;

    protected EW_RUN_STATE _currentRunState;

    /// <summary>
    /// Seconds of web slowdown left. While it is positive, UpdateRunSpeed forces InWebSpeed, and it
    /// restores a scale of 1 when the time runs out.
    /// </summary>
    private float _inWebTime;

    protected float _runSpeedScale = 1.0f;

    protected float _animationSpeedScale = 1.0f;

    /// <summary>
    /// Per-frame displacement added to controller moves, not an acceleration. Remote-driven units
    /// have it zeroed outside the hurt and born states, so only network updates place them.
    /// </summary>
    public Vector3 _gravity = Physics.gravity;

    /// <summary>
    /// Spot the shadow is parked at while the unit is airborne and no ground raycast is used.
    /// </summary>
    private Vector3 _shadowPosition = new Vector3(0.0f, 100.0f, 0.0f);

    /// <summary>
    /// Taken from the AI in Spawn. It is used for facing on birth and for crowd avoidance while
    /// running.
    /// </summary>
    protected Transform _targetTransform;

    /// <summary>
    /// Last sampled distance of the attack_offset node along its local z. Per-frame moves push the
    /// unit forward by how much that distance grew: a node going from 0.40 to 0.55 moves the unit
    /// 0.15 along its facing.
    /// </summary>
    protected float _attackOffset;

    protected Transform _attackNodeTransform;

    /// <summary>
    /// Handlers told once when the unit is destroyed. Spawn adds the combat controller's enemy-dead
    /// handler, and OnDestroyObject clears the list after calling it.
    /// </summary>
    public System.Action<GameObject> DeadNotification;

    public CharController _charController;

    // state process
    protected float _beHitPower;

    /// <summary>
    /// Damage dealt by each of two players, indexed by the player's _NID. It is only counted on the
    /// owning side and is cleared in Spawn.
    /// </summary>
    protected float[] _damageFromPlayer = new float[2];

    protected float _hitPoint = 100.0f;

    protected float _powerPoint = 100.0f;

    /// <summary>
    /// Counts down in Update. STATE_RUN resets both combo chains when its own copy of this interval
    /// runs out, and SkillOver refills it from _buttonIntervalMax, which Awake captures.
    /// </summary>
    public float _buttonInterval = 0.2f;

    protected float _buttonIntervalMax = 0.2f;

    /// <summary>
    /// Looked up in Awake. Update asks it to roll loot once per life, using rates from the
    /// attribute list data.
    /// </summary>
    protected LootTrigger _lootTrigger;

    public Transform _shadow;

    /// <summary>
    /// When set, an airborne unit's shadow is placed by raycasting down to the ground planes
    /// instead of being parked out of view.
    /// </summary>
    public bool _useRayCastShadow;

    /// <summary>
    /// Cap on _runSpeedScale while IS_SLOW is set. A larger current scale is lowered to it, and a
    /// smaller one is left as it is.
    /// </summary>
    public float _freezeSpeedPercent;

    public float _freezeAniPercent;

    [AnchorAttribute]
    public Transform _dotTransform;

    /// <summary>
    /// Damage-over-time slots holding indices into DotManager.DotArray, or -1 when empty. The slot
    /// count equals the length of EW_HIT_DOT_SET.
    /// </summary>
    protected int[] _dotID = new int[EW_CONST.EW_HIT_DOT_SET.Length];

    protected bool _isInitalized;

    protected bool _isBornOver;

    /// <summary>
    /// Created fresh in Awake. Marked NonSerialized so Unity does not serialize it with the
    /// component.
    /// </summary>
    [System.NonSerialized]
    public List<BufferEffect> _selfBufferEffect;

    public Transform _bulletHitPoint;

    /// <summary>
    /// Returns one player's share of the damage both players have dealt. With 30 and 70 recorded,
    /// index 0 gives 0.3 and index 1 gives 0.7; any index other than 0 or 1 returns 0.
    /// </summary>
    public float GetDamagePercentFromPlayer(int index)
    {
        if (index < 0 || index > 1)
        {
            return 0.0f;
        }
        float percent = this._damageFromPlayer[index] / (this._damageFromPlayer[0] + this._damageFromPlayer[1]);
        Debug.Log("nid: " + index + "   " + this._damageFromPlayer[0] + "   " + this._damageFromPlayer[1] + "    " + this.Hit_Params[0] + "    " + percent);
        return percent;
    }

    private bool _isElite;
    private bool _isUseNormalTex;
    protected bool _isSpawned=false;

    /// <summary>
    /// Cleared when a unit in the skill state bumps into a unit that can block hit-back, which
    /// stops forward drift for the rest of that skill step. FireSkill and state entry set it again.
    /// </summary>
    private bool _canMoveInskill = true;

    public bool IsPlayerSelf
    {
        get
        {
            return _isPlayerSelf; ;
        }
        set
        {
            _isPlayerSelf = value;
        }
    }

    public string Killer
    {
        get
        {
            return _killer;
        }
        set
        {
            _killer = value;
        }
    }

    /// <summary>
    /// Alive means at least 0.01 HP, so a tiny positive remainder after damage already counts as
    /// dead.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            return HitPoint >= 0.01f;
        }
    }

    public int BulletRandSeed
    {
        get
        {
            return _bulletRandSeed;
        }
        set
        {
            _bulletRandSeed = value;
        }
    }

    public float[] Hit_Params
    {
        get
        {
            return _hit_params;
        }
    }

    public float[] Hit_Params_add
    {
        get
        {
            return _hit_params_add;
        }
    }

    /// <summary>
    /// Compares against P_HP, the maximum, so HP healed past the maximum still reads as full.
    /// </summary>
    public bool IsFullHP
    {
        get
        {
            return HitPoint >= _hit_params[(int)EW_HIT_PARAM.P_HP]; ;
        }
    }

    public bool IsInDanger
    {
        get
        {
            return HitPoint < _dangerousHP;
        }
    }

    /// <summary>
    /// Fraction of maximum HP, for example 50 of 200 gives 0.25. Returns 0 before Initialize has
    /// created the stat array.
    /// </summary>
    public float GetHpPercent()
    {
        if (_hit_params == null)
        {
            return 0.0f;
        }
        return (float)((float)_hitPoint / (float)_hit_params[(int)EW_HIT_PARAM.P_HP]);
    }


    /// <summary>
    /// Reads and writes index 0 directly, the same slot used as maximum HP elsewhere in this class.
    /// </summary>
    public float FullHpValue
    {
        get
        {
            if (_hit_params == null)
            {
                return 0.0f;
            }

            return _hit_params[0];
        }
        set
        {
            _hit_params[0] = value;
        }
    }




    /// <summary>
    /// The setter stores the value as given, without clamping, and pushes the new fraction of index
    /// 0 to the blood bar when one is attached. Values can therefore go below zero after damage or
    /// above the maximum after OnCure.
    /// </summary>
    public virtual float HitPoint
    {
        get
        {
            return _hitPoint;
        }
        set
        {
            _hitPoint = value;
            if (_bloodBar != null)
            {
                _bloodBar.ChangeValue(_hitPoint / _hit_params[0]);
                Logger.log(LOG_TYPE.NetworkDebug, "+++ bloodbar = "+_hitPoint);
            }
        }
    }

    public virtual float PowerPoint
    {
        get
        {
            return _powerPoint;
        }
        set
        {
            _powerPoint = value;
        }
    }

    /// <summary>
    /// Exact float equality with P_RAGE, so rage only reads as full when it was set to exactly that
    /// value.
    /// </summary>
    public bool IsPowerPointFull
    {
        get
        {
            return _powerPoint == _hit_params[(int)EW_HIT_PARAM.P_RAGE];
        }
    }

    public bool DefenseIsPress
    {
        get
        {
            return _defenseIsPress;
        }
        set
        {
            _defenseIsPress = value;
        }
    }

    public bool ChargeIsPress
    {
        get
        {
            return _chargeIsPress;
        }
    }

    public EW_HIT_TYPE SkillHitType
    {
        get
        {
            return _skillHitType;
        }
        set
        {
            _skillHitType = value;
        }
    }

    public int CurrentAniCodeIdx
    {
        get
        {
            return _currentAniCodeIdx;
        }
        set
        {
            _currentAniCodeIdx = value;
        }
    }

    /// <summary>
    /// Opening the window also frees yaw, and closing it locks yaw. UpdateRotation then snaps the
    /// facing to _moveSpeed if yaw is free and the unit has a move direction.
    /// </summary>
    public bool AttackCanSwitch
    {
        get
        {
            return _attackCanSwitch;
        }
        set
        {
            _attackCanSwitch = value;
            if (!_attackCanSwitch)
            {
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
            }
            else
            {
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
            }
            UpdateRotation();
        }
    }

    public IObjectEW[] AllEquipments
    {
        get
        {
            return _equip;
        }
    }

    public bool InAttack
    {
        get
        {
            return _inAttack;
        }
        set
        {
            _inAttack = value;
        }
    }

    /// <summary>
    /// Exposed as a short for state sync; the setter forwards the value to the defence module's
    /// ChangeStep.
    /// </summary>
    public short DefenseStep
    {
        get
        {
            return (short)_defenseBase.DefenseStep;
        }
        set
        {
            _defenseBase.ChangeStep((EW_DEFENCE_ACTION)value);
        }
    }

    /// <summary>
    /// The setter ignores its value. Any assignment, including AttackID++, increments the shared
    /// EW_CONST.ATTACK_ID and takes the new value, so ids stay unique across all units.
    /// </summary>
    public int AttackID
    {
        get
        {
            return _attackID;
        }
        set
        {
            EW_CONST.ATTACK_ID++;
            _attackID = EW_CONST.ATTACK_ID;
        }
    }

    public int ActionSwitchFlag
    {
        get
        {
            return _actionSwitchFlag;
        }
        set
        {
            _actionSwitchFlag = value;
        }
    }

    /// <summary>
    /// Short view of the current state for sync; the setter casts the value straight back to the
    /// enum without any transition.
    /// </summary>
    public short CurrentState
    {
        get
        {
            return (short)_currentState;
        }
        set
        {
            _currentState = (EW_STATE_LIST)value;
        }
    }

    /// <summary>
    /// Looks up the animation code for the current state and the current column.
    /// </summary>
    public int GetAnimationCode()
    {
        return _stateCode[(int)_currentState].code[CurrentAniCodeIdx];
    }

    public int CurrentAttackIdx
    {
        get
        {
            return _currentAttackIdx;
        }
        set
        {
            _currentAttackIdx = Mathf.Clamp(value, 0, _allAttack.Length);
        }
    }

    public AttackBase CurrentAttack
    {
        get
        {
            return _allAttack[_currentAttackIdx];
        }
    }

    /// <summary>
    /// Always the first skill component found under the unit, matching the _allSkill[0] use
    /// elsewhere in the class.
    /// </summary>
    public SkillBase CurrentAttackSkill
    {
        get
        {
            return _allSkill[0];
        }
    }

    public DefenseBase CurrentDefenseSkill
    {
        get
        {
            return _defenseBase;
        }
    }

    public ChargeBase CurrentChargeSkill
    {
        get
        {
            return _chargeBase;
        }
    }

    public AI AI_NPC
    {
        get
        {
            return _AI;
        }
    }

    public float RunSpeedScale
    {
        get
        {
            return _runSpeedScale;
        }
    }

    /// <summary>
    /// Empty virtual hook with reference parameters, so overriding classes can supply an effect
    /// prefab and an anchor for a buffer type.
    /// </summary>
    public virtual void BufferEffectSource(ref GameObject sourceEffect, ref Transform bufferPos, EW_BUFFER_TYPE bufferType) { }

    public Transform AttackNodeTransform
    {
        get
        {
            return _attackNodeTransform;
        }
    }

    public float AttackOffset
    {
        get
        {
            return _attackOffset;
        }
        set
        {
            _attackOffset = value;
        }
    }

    public bool IsInitalized
    {
        get
        {
            return _isInitalized;
        }
    }

    public bool IsBornOver
    {
        get
        {
            return _isBornOver;
        }
    }

    /// <summary>
    /// Flags are bit positions; flag 3 is tested against the mask 1 &lt;&lt; 3, which is 8.
    /// </summary>
    public bool HasActionSwitchFlag(int iValue)
    {
        return (_actionSwitchFlag & (1 << (iValue))) != 0;
    }

    /// <summary>
    /// The index is masked to its low five bits, so it always lands on one of the 32 bits. Setting
    /// a flag that is already set changes nothing.
    /// </summary>
    public void SetActionSwitchFlag(int iValue)
    {
        _actionSwitchFlag |= (1 << (iValue & 31));
    }

    public void ClearActionSwitchFlag(int iValue)
    {
        _actionSwitchFlag &= (~(1 << (iValue & 31)));
    }

    /// <summary>
    /// Heals a fixed fraction of maximum HP. With 400 HP and a potion percent of 0.25 it adds 100,
    /// truncated to an integer before OnCure.
    /// </summary>
    public void UsePotionAddHitPoint()
    {
        float tmpValue = (float)Hit_Params[(int)EW_HIT_PARAM.P_HP];
        tmpValue *= GameManager.Instance._gameConst.HpPotionPercent;
        OnCure((int)tmpValue);
    }

    /// <summary>
    /// Heals by half of maximum HP through OnCure.
    /// </summary>
    public void FullHitPoint()
    {
        OnCure((float)Hit_Params[(int)EW_HIT_PARAM.P_HP] / 2.0f);
    }

    /// <summary>
    /// Current rage as a fraction of P_RAGE, for example 25 of 100 gives 0.25.
    /// </summary>
    public float GetManaPerCent()
    {
        return PowerPoint / Hit_Params[(int)EW_HIT_PARAM.P_RAGE];
    }

    /// <summary>
    /// Adds the rage potion's share of P_RAGE through OnPowerFull. The sum is not capped here.
    /// </summary>
    public void UsePotionAddMana()
    {
        float tmpValue = (float)Hit_Params[(int)EW_HIT_PARAM.P_RAGE];
        tmpValue *= GameManager.Instance._gameConst.RagePotionPercent;
        OnPowerFull(tmpValue);
    }

    /// <summary>
    /// Adds a full P_RAGE worth of rage through OnPowerFull. The sum is not capped here.
    /// </summary>
    public void FullManaPoint()
    {
        OnPowerFull(Hit_Params[(int)EW_HIT_PARAM.P_RAGE]);
    }

    /// <summary>
    /// Switches the animation column only when esl is the state already running; requests for any
    /// other state are ignored.
    /// </summary>
    public void SetAni(EW_STATE_LIST esl, int codeIdx)
    {
        if (esl == _currentState)
        {
            CurrentAniCodeIdx = codeIdx;
            AniViewer.OnChangeState(_stateCode[(int)esl].code[CurrentAniCodeIdx]);
        }
    }

    public bool IsElite
    {
        get { return _isElite; }
        set { _isElite = value; }
    }
    public bool IsUseNormalTex
    {
        get { return _isUseNormalTex; }
        set { _isUseNormalTex = value; }
    }

    /// <summary>
    /// Builds the visible model and animation viewer, sets default flags and networking marks, and
    /// empties the DOT slots. It runs before Start, so InitStateModule can rely on AniViewer being
    /// set.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _selfBufferEffect = new List<BufferEffect>();
        IsPlayerSelf = false;
        ObjectType = EW_OBJECT_TYPE.OBJ_ENEMY;
        // THREADHOLD marks that no transition is pending, which SetNextState's priority check
        // treats as replaceable.
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _charController = CharController.GetInstance(thisObject);
        if (_model != null && _modelNode != null)
        {
            // The prefab root is instantiated at the unit's position, and only its first child is
            // kept and reparented under _modelNode. That child then gets a new AnimationViewer,
            // which owns the animation events used by every state.
            GameObject model = (GameObject)GameObject.Instantiate(_model, thisTransform.position, Quaternion.identity);
            _modelInstance = model.transform.GetChild(0);
            _modelInstance.transform.parent = _modelNode;
            AnimationViewer viewer = _modelInstance.gameObject.AddComponent<AnimationViewer>();
            // A ParticleListArray child, when present, is handed to the viewer; PlayEffect later
            // plays named particles through it.
            Transform particleList = thisTransform.FindChild("ParticleListArray");
            if (particleList != null)
            {
                viewer._particleListArray = particleList.GetComponent<ParticleListArray>();

            }
            AniViewer = viewer;
            AniViewer._owner = this;
            _dotTransform = thisTransform.FindChild("Dot");
        }
        else
        {
            AniViewer = GetComponentInChildren<AnimationViewer>();
            if (AniViewer != null)
            {
                AniViewer._owner = this;
            }
        }

        // Found by name. Its local z motion during animations drives forward movement in the
        // attack and skill states.
        _attackNodeTransform = Utils.GetNode("attack_offset", thisObject).transform;
        _attackColliLayer = EW_CONST.LAYER_ENEMY_WEAPON;
        _attackNoneLayer = EW_CONST.LAYER_NONE;

        _currentWeapon = new ArrayList();

        _lootTrigger = thisObject.GetComponent<LootTrigger>();

        // Captures the inspector value so SkillOver can refill _buttonInterval after Update has
        // counted it down.
        _buttonIntervalMax = _buttonInterval;

        // In multiplayer every unit is marked symmetric and arrow-synced. On a client it is also
        // marked asymmetric and its character controller collision is turned off, and
        // InitStateModule then skips its AI.
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsMultiplayerEnabled)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYMMETRIC);
            if (!NetworkManager.Instance._isServer)
            {
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_ASYMMETRIC);
                _charController.EnableCollision(false);
            }
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYNC_ARROW);
        }

        _charInfo = new CharInfo();

        // God mode is applied as a flag here; ReduceHp checks it and zeroes damage.
        if (_isInSuperNamekianMode)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_GOD);
        }


        if (_modelInstance != null)
        {
            UpdateRender(_modelInstance.GetComponentsInChildren<Renderer>());
        }
        else
        {
            UpdateRender(null);
        }

        // -1 marks an empty DOT slot; AddDot looks for such slots.
        for (int i = 0; i < _dotID.Length; i++)
        {
            _dotID[i] = -1;
        }
    }

    public void SetMonsterName(MonsterName monsterName)
    {
        if (monsterName != null)
        {
            _monsterName = monsterName;
            Transform bloodbarPos = this.transform.FindChild("bloodBarPos");
            if (bloodbarPos != null)
            {
                _monsterName.Anchor = bloodbarPos;
            }
        }
    }

    public void SetArrow(Arrow arrow)
    {
        _arrow = arrow;
        _arrow.Self = this.transform;
    }

    /// <summary>
    /// Anchors the bar at a child named bloodBarPos. Ids containing Boss_d4_dragon use SetFullHp
    /// and all others a plain 1.0 fill; without that child the bar is stored but neither anchored
    /// nor filled.
    /// </summary>
    public void SetBloodBar(EZBloodBar bloodBar)
    {
        _bloodBar = bloodBar;
        Transform bloodbarPos = this.transform.FindChild("bloodBarPos");
        if (bloodbarPos != null)
        {
            _bloodBar.Anchor = bloodbarPos;
			if(_id.Contains("Boss_d4_dragon"))
			{
				_bloodBar.SetFullHp();
			}
			else 
			{
            	_bloodBar.SetValue(1.0f);
			}
        }
    }

    /// <summary>
    /// Collects each state module among the child components and lets it write its animation codes
    /// into _stateCode and bind to the viewer through ref parameters. Initialize calls it after
    /// Awake has set AniViewer.
    /// </summary>
    protected void InitStateModule()
    {
        if (_modelInstance != null)
        {
            if (AniViewer)
            {
                AniViewer.RefreshAniInfo(_modelNode.GetComponent<AniClip>());
            }
        }
        else
        {
            if (AniViewer)
            {
                AniViewer.RefreshAniInfo(null);
            }
        }

        _allSkill = GetComponentsInChildren<SkillBase>();

        if ((_allSkill != null) && (_allSkill.Length > 0))
        {
            // Only the first skill registers animation codes, matching its use as the sole active
            // skill.
            _allSkill[0].InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _allAttack = GetComponentsInChildren<AttackBase>();

        if (_allAttack != null)
        {
            for (int i = 0; i < _allAttack.Length; i++)
            {
                _allAttack[i].InitStateAni(ref _stateCode, ref _aniViewer);
            }
        }

        _hurtBase = GetComponentInChildren<HurtBase>();
        if (_hurtBase != null)
        {
            _hurtBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _stateBaseAni = GetComponentInChildren<StateBase>();
        if (_stateBaseAni != null)
        {
            _stateBaseAni.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        // The AI is looked up only when this peer drives the unit itself; mirrored units stay
        // without AI.
        if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_ASYMMETRIC))
        {
            _AI = GetComponentInChildren<AI>();
        }

        _defenseBase = GetComponentInChildren<DefenseBase>();
        if (_defenseBase != null)
        {
            _defenseBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _dashBase = GetComponentInChildren<DashBase>();
        if (_dashBase != null)
        {
            _dashBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _reviveBase = GetComponentInChildren<ReviveBase>();
        if (_reviveBase != null)
        {
            _reviveBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _chargeBase = GetComponentInChildren<ChargeBase>();
        if (_chargeBase != null)
        {
            _chargeBase.InitStateAni(ref _stateCode, ref _aniViewer);
        }

        _gangnum = GetComponentInChildren<Gangnum>();
        if (_gangnum != null)
        {
            _gangnum.InitStateAni(ref _stateCode, ref _aniViewer);
            // The module learns whether this peer owns the unit.
            _gangnum.IsMine = IsMine;
        }
    }

    protected override void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Runs once. Both Start and OnNetworkInstance call it, and the _isInitalized latch makes any
    /// later call return at once.
    /// </summary>
    public virtual void Initialize()
    {
        if (_isInitalized)
        {
            return;
        }

        // Spawn copies exactly this array's length from the attribute list with Array.Copy, so
        // every list given to Spawn must hold at least that many values.
        _hit_params = new float[39];
        _hit_params_add = new float[39];

        if (_canAccetInput)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NOT_ACCEPT_INPUT);
        }
        else
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NOT_ACCEPT_INPUT);
        }

        // Units that are not players build equipment from the inspector prefabs here; player
        // equipment arrives through EquipAllIds or EquipAllIntance.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            InitEquips();
        }

        InitStateModule();
        // Remote units get no gravity step, so their height comes only from sync; the hurt and
        // born states restore gravity temporarily.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE))
        {
            _gravity = Vector3.zero;
        }

        _isInitalized = true;
    }

    /// <summary>
    /// Refills HP and rage, recomputes the danger line, puts the unit on the enemy layer, unlocks
    /// state changes and refills poise. It does nothing before Initialize has created the stat
    /// array.
    /// </summary>
    public virtual void ResetData()
    {
        if (_hit_params == null)
        {
            return;
        }
        HitPoint = _hit_params[0];
        // P_RAGE is set to 100 here. This runs after EquitWeaponAndArmorData has set it from
        // MPMaxForPlayer during Spawn, so this value is the one that remains.
        _hit_params[(int)EW_HIT_PARAM.P_RAGE] = 100;
        _powerPoint = _hit_params[(int)EW_HIT_PARAM.P_RAGE];
        _dangerousHP = _hit_params[0] * 0.2f;
        thisObject.layer = EW_CONST.LAYER_ENEMY;
        _lockStateChange = false;
        // Poise limit comes from P_HIT_BACK_RANK and is also given to the hurt module's hit info,
        // but only when a hurt module exists.
        _thresholdMax = _hit_params[(int)EW_HIT_PARAM.P_HIT_BACK_RANK];
        if (_hurtBase != null)
        {
            _threshold = _thresholdMax;
            _hurtBase._hitInfo.ThresHoldMax = _thresholdMax;
        }
    }

    protected void ChangeState(int Function)
    {
        ChangeState((EW_STATE_LIST)Function);
    }

    /// <summary>
    /// Starts the coroutine for the requested state. Each coroutine ends by calling ChangeState
    /// with its own _nextState, so the states form a chain; values without a case here log an error
    /// and fall back to idle.
    /// </summary>
    protected virtual void ChangeState(EW_STATE_LIST Function)
    {
        switch (Function)
        {
            case EW_STATE_LIST.STATE_IDLE:
                {
                    this.StartCoroutine(STATE_IDLE());
                }
                break;

            case EW_STATE_LIST.STATE_ATTACK:
                {
                    this.StartCoroutine(STATE_ATTACK());
                }
                break;

            case EW_STATE_LIST.STATE_RUN:
                {
                    this.StartCoroutine(STATE_RUN());
                }
                break;

            case EW_STATE_LIST.STATE_SKILL:
                {
                    this.StartCoroutine(STATE_SKILL());
                }
                break;

            case EW_STATE_LIST.STATE_HURT:
                {
                    this.StartCoroutine(STATE_HURT());
                }
                break;

            case EW_STATE_LIST.STATE_DIE:
                {
                    this.StartCoroutine(STATE_DIE());
                }
                break;

            case EW_STATE_LIST.STATE_BORN:
                {
                    this.StartCoroutine(STATE_BORN());
                }
                break;

            case EW_STATE_LIST.STATE_THREADHOLD:
                {
                    this.StartCoroutine(STATE_THREADHOLD());
                }
                break;

            case EW_STATE_LIST.STATE_DESTORY:
                {
                    this.StartCoroutine(STATE_DESTORY());
                }
                break;

            case EW_STATE_LIST.STATE_STAND:
                {
                    this.StartCoroutine(STATE_STAND());
                }
                break;
            case EW_STATE_LIST.STATE_DEFENCE:
                {
                    this.StartCoroutine(STATE_DEFENCE());
                }
                break;
            case EW_STATE_LIST.STATE_CHARGE:
                {
                    this.StartCoroutine(STATE_CHARGE());
                }
                break;
            case EW_STATE_LIST.STATE_PROVOCATE:
                {
                    this.StartCoroutine(STATE_PROVOCATE());
                }
                break;
            case EW_STATE_LIST.STATE_RUNRANDOM:
                {
                    this.StartCoroutine(STATE_RUNRANDOM());
                }
                break;
            case EW_STATE_LIST.STATE_REVIVE:
                {
                    this.StartCoroutine(STATE_REVIVE());
                }
                break;
            default:
                Debug.LogError("miss state function");
                {
                    this.StartCoroutine(STATE_IDLE());
                }
                break;
        }
    }

    /// <summary>
    /// Records which action button is held, then, unless the unit is frozen, maps the press to a
    /// transition for the current state. In idle and run the priority is special, defence, skill,
    /// charge, then attack. In attack and skill a press switches at once when AttackCanSwitch is
    /// open and is buffered otherwise.
    /// </summary>
    public virtual void ButtonAction(bool isPress, ButtonInput.BUTTONID buttonId)
    {
        switch (buttonId)
        {
            case global::ButtonInput.BUTTONID.ATTACK:
                _attackIsPress = isPress;
                break;

            case global::ButtonInput.BUTTONID.SKILL1:
                _skillIsPress = isPress;
                break;

            case global::ButtonInput.BUTTONID.SKILL2:
                _defenseIsPress = isPress;
                break;

            case global::ButtonInput.BUTTONID.SKILL3:
                _chargeIsPress = isPress;
                break;

            case global::ButtonInput.BUTTONID.SPECIAL:
                _specialIsPress = isPress;
                break;

            // MAX sets every button at once; idle entry and attack exit use it with false to
            // release everything.
            case ButtonInput.BUTTONID.MAX:
                _attackIsPress = isPress;
                _skillIsPress = isPress;
                _defenseIsPress = isPress;
                _chargeIsPress = isPress;
                _specialIsPress = isPress;
                break;
        }

        if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
        {
            switch (_currentState)
            {
                case EW_STATE_LIST.STATE_IDLE:
                case EW_STATE_LIST.STATE_RUN:
                    if (_specialIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
                    }
                    else if (_defenseIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DEFENCE);
                    }
                    else if (_skillIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_SKILL);
                    }
                    else if (_chargeIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_CHARGE);
                    }
                    else if (_attackIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_ATTACK);
                    }
                    break;

                case EW_STATE_LIST.STATE_SKILL:
                    // Inside a skill, another skill press chains the next step straight away when
                    // the window is open; otherwise it is cached for UpdateSKill.
                    if (_skillIsPress && AttackCanSwitch)
                    {
                        FireSkill();
                    }
                    else if (_attackIsPress && AttackCanSwitch)
                    {
                        SetNextState(EW_STATE_LIST.STATE_ATTACK);
                    }
                    else if (_skillIsPress)
                    {
                        _skillPressCache = true;
                    }

                    break;

                case EW_STATE_LIST.STATE_ATTACK:
                    // Leaving an attack for another state closes the switch window only when
                    // SetNextState accepted the request.
                    if (_specialIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_defenseIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_DEFENCE))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_skillIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_SKILL))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_chargeIsPress)
                    {
                        if (SetNextState(EW_STATE_LIST.STATE_CHARGE))
                        {
                            AttackCanSwitch = false;
                        }
                    }
                    else if (_attackIsPress && AttackCanSwitch)
                    {
                        // Same-state combo: replays the attack state with the current attack's
                        // animation column and resamples the offset node so the next step's
                        // forward motion starts from zero.
                        AttackCanSwitch = false;
                        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
                        AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
                        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
                    }
                    else if (_attackIsPress)
                    {
                        _attackPressCache = true;
                    }
                    break;

                // Button presses do nothing in defence; the defence module decides when the state
                // ends.
                case EW_STATE_LIST.STATE_DEFENCE:
                    break;
                case EW_STATE_LIST.STATE_CHARGE:
                    {
                        // A charge only gives way to buttons once it has reached RELEASE at charge
                        // level 0.
                        if (CurrentChargeSkill.CurrentChargeStep == EW_CHARGE_ACTION.RELEASE && CurrentChargeSkill.CurrentChargingLv == 0)
                        {
                            if (_specialIsPress)
                            {
                                SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
                            }
                            else if (_defenseIsPress)
                            {
                                SetNextState(EW_STATE_LIST.STATE_DEFENCE);
                            }
                            else if (_skillIsPress)
                            {
                                SetNextState(EW_STATE_LIST.STATE_SKILL);
                            }
                            else if (_attackIsPress)
                            {
                                SetNextState(EW_STATE_LIST.STATE_ATTACK);
                            }
                        }
                    }
                    break;
            }

            // Recomputed only when the unit is not frozen, so a freeze keeps the previous value.
            _actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress || _chargeIsPress || _specialIsPress;
        }
    }

    /// <summary>
    /// Stores the normalized stick direction as the desired move and, when no action button is held
    /// and the unit is not frozen, turns a press into run and a release into idle. In attack, skill
    /// and charge the stick interrupts only once AttackCanSwitch is open; a zero vector stays zero
    /// after Normalize.
    /// </summary>
    protected void StickAction(bool isPress, Vector3 dir)
    {
        _directionKeyIsPress = isPress;
        _moveSpeed = dir;
        _moveSpeed.Normalize();
        _stickDirection = _moveSpeed;
        _actionKeyIsPress = _attackIsPress || _skillIsPress || _defenseIsPress || _chargeIsPress || _specialIsPress;
        if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE) && !_actionKeyIsPress)
        {
            switch (_currentState)
            {
                case EW_STATE_LIST.STATE_IDLE:
                    if (_directionKeyIsPress && SetNextState(EW_STATE_LIST.STATE_RUN))
                    {
                        _directionKeyIsPress = true;
                    }
                    break;

                case EW_STATE_LIST.STATE_RUN:
                    if (!_directionKeyIsPress)
                    {
                        SetNextState(EW_STATE_LIST.STATE_IDLE);
                    }
                    break;
                case EW_STATE_LIST.STATE_RUNRANDOM:
                    {
                        // On release during a random run, an AI that still has a target keeps
                        // running toward it, and one without a target goes idle. This branch needs
                        // _AI.
                        if (!_directionKeyIsPress)
                        {
                            if (_AI.TargetActor != null)
                            {
                                _directionKeyIsPress = true;
                                SetNextState(EW_STATE_LIST.STATE_RUN);
                            }
                            else
                            {
                                SetNextState(EW_STATE_LIST.STATE_IDLE);
                            }
                        }
                    }
                    break;
                case EW_STATE_LIST.STATE_DEFENCE:
                    {
                        // The stick ends defence only after the defence module has reached its
                        // RELEASE step.
                        if (_directionKeyIsPress && (_defenseBase.DefenseStep == EW_DEFENCE_ACTION.RELEASE))
                        {
                            SetNextState(EW_STATE_LIST.STATE_RUN);
                        }
                    }
                    break;
                case EW_STATE_LIST.STATE_SKILL:
                    if (_directionKeyIsPress && AttackCanSwitch)
                    {
                        SetNextState(EW_STATE_LIST.STATE_RUN);
                        AttackCanSwitch = false;
                    }
                    break;

                case EW_STATE_LIST.STATE_ATTACK:
                    if (_directionKeyIsPress && AttackCanSwitch)
                    {
                        SetNextState(EW_STATE_LIST.STATE_RUN);
                        AttackCanSwitch = false;
                        // Advances the attack's animation sequence as the unit breaks out into a
                        // run.
                        _allAttack[_currentAttackIdx].NextAni();
                    }

                    break;

                case EW_STATE_LIST.STATE_CHARGE:
                    {
                        if (_directionKeyIsPress && AttackCanSwitch)
                        {
                            SetNextState(EW_STATE_LIST.STATE_RUN);
                            AttackCanSwitch = false;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Plays the idle animation, clears movement and lets the AI tick every frame until a
    /// transition is requested.
    /// </summary>
    protected virtual IEnumerator STATE_IDLE()
    {
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);

        _currentState = EW_STATE_LIST.STATE_IDLE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            bool bSend = true;
            // On a client in symmetric network play, the idle animation of enemies is not started
            // locally; only the host or offline play starts it.
            if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYMMETRIC) &&
                (!NetworkManager.Instance._isServer))
            {
                bSend = false;
            }
            if (bSend)
            {
                AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
            }
        }
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // A run scale of zero keeps any leftover move direction from moving the unit while idle;
        // it is set back to 1 on exit.
        _runSpeedScale = 0;
        float timeCount = 0;
        // AI units also release all buttons on entry, so a press left over from the previous state
        // does not fire at once.
        if (_AI)
        {
            _AI.EnterIdle(ref timeCount);
            //clear the button state when enter idle
            ButtonAction(false, ButtonInput.BUTTONID.MAX);
        }

        while (_inState)
        {
            if (_AI)
            {
                _AI.UpdateIdle(ref timeCount);
                timeCount += Time.deltaTime;
            }

            yield return null;
        }

        _runSpeedScale = 1;
        ChangeState(_nextState);
    }

    private void GotoNextState(int esl)
    {
        SetNextState((EW_STATE_LIST)esl);
    }

    private void GotoNextState(EW_STATE_LIST esl)
    {
        SetNextState(esl);
    }

    /// <summary>
    /// Recomputes _runSpeedScale each run frame from the status flags, in a fixed order where later
    /// rules win: web countdown, then the slow cap, freeze or 1, then speed buffs of 1.1 or 1.3,
    /// and last an active web time. Slowed with a cap of 0.5 while holding the LV1 buff gives 1.1.
    /// </summary>
    public void UpdateRunSpeed()
    {
        if (_inWebTime > 0)
        {
            _inWebTime -= Time.deltaTime;
            if (_inWebTime <= 0)
            {
                _runSpeedScale = 1;
            }
        }

        // The slow cap only lowers the scale; with a cap of 0.5 a scale of 1 becomes 0.5 and a
        // scale of 0.3 stays 0.3.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW))
        {
            if (_runSpeedScale > _freezeSpeedPercent)
            {
                _runSpeedScale = _freezeSpeedPercent;
            }
        }
        else if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
        {
            _runSpeedScale = 0;
        }
        else if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
        {
            _runSpeedScale = 1;
        }

        // Speed buffs overwrite whatever the freeze or slow rules left.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_LV1))
        {
            _runSpeedScale = 1.1f;
        }
        else if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_LV2))
        {
            _runSpeedScale = 1.3f;
        }

        // Web time is checked last, so being webbed overrides buffs as well.
        if (_inWebTime > 0)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
        }

        AniViewer.SetAniSpeed(_runSpeedScale);
    }

    /// <summary>
    /// Runs with animation speed following _runSpeedScale. The sun speed flag starts at 1.5, but
    /// UpdateRunSpeed rewrites the scale from the first frame, because it does not check that flag.
    /// </summary>
    protected virtual IEnumerator STATE_RUN()
    {
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);

        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_RUN;
        _runSpeedScale = 1.0f;
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
        {
            _runSpeedScale = 1.5f;
        }
        AniViewer.SetAniSpeed(_runSpeedScale);

        _currentRunState = EW_RUN_STATE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            if (_AI != null)
            {
                AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true);
            }
            else
            {
                AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
            }
        }

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        // Private copy of the remaining button interval. When it runs out during a run, both combo
        // chains reset so the next attack starts from step one; a negative interval is treated as
        // zero and resets on the first frame.
        float eventTimeCounter = _buttonInterval;
        if (eventTimeCounter < 0)
        {
            eventTimeCounter = 0;
        }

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
                _AI.UpdateRun(ref timeCount);
            }

            UpdateRunSpeed();
            yield return null;
        }

        _runSpeedScale = 1.0f;
        AniViewer.SetAniSpeed(_runSpeedScale);

        ChangeState(_nextState);
    }

    /// <summary>
    /// Wandering run driven only by the AI; it dereferences _AI without a check. Yaw is locked
    /// while the AI steers, and the animation column follows the EW_RUN_STATE returned by
    /// UpdateRandomRun.
    /// </summary>
    protected IEnumerator STATE_RUNRANDOM()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_RUNRANDOM;
        _runSpeedScale = 1.0f;
        _currentRunState = EW_RUN_STATE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        }

        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // Yaw stays locked for the whole state and is freed again on exit.
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);

        float eventTimeCounter = _buttonInterval;
        if (eventTimeCounter < 0)
        {
            eventTimeCounter = 0;
        }

        float timeCount = 2.1f;//random run once then try run another direction
        _AI.EnterRunRandom(ref timeCount);

        _runSpeedScale = 1.0f;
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

            timeCount += Time.deltaTime;

            EW_RUN_STATE tempState = _AI.UpdateRandomRun(ref timeCount);

            // The returned run state doubles as the animation column; an index past the row length
            // keeps the current animation.
            if (tempState != _currentRunState && (int)tempState < _stateCode[rr].code.Length)
            {
                CurrentAniCodeIdx = (int)tempState;
                _currentRunState = tempState;
                AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
            }

            UpdateRunSpeed();
            yield return null;
        }

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        _runSpeedScale = 1.0f;
        AniViewer.SetAniSpeed(1);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Requests a transition and returns whether it was accepted; accepting clears _inState so the
    /// running coroutine exits and starts the new one. A dead unit turns any request other than
    /// hurt, die or destroy into die and locks. Skill is refused without an enabled skill with
    /// animation steps, and charge without an enabled charge module.
    /// </summary>
    public bool SetNextState(EW_STATE_LIST esl)
    {
        if (!IsAlive &&
            esl != EW_STATE_LIST.STATE_HURT &&
            esl != EW_STATE_LIST.STATE_DIE &&
            esl != EW_STATE_LIST.STATE_DESTORY)
        {
            esl = EW_STATE_LIST.STATE_DIE;
            _nextState = esl;
            _inState = false;
            _lockStateChange = true;
            return true;
        }


        // A refused skill drops the press, so ButtonAction does not retry it every frame.
        if (esl == EW_STATE_LIST.STATE_SKILL)
        {
            if (!CurrentAttackSkill.IsEnabled() || _allSkill[0].AnimSeqCount < 1)
            {
                _skillIsPress = false;
                return false;
            }
        }

        if (esl == EW_STATE_LIST.STATE_CHARGE)
        {
            if (!CurrentChargeSkill.IsEnabled())
            {
                _chargeIsPress = false;
                return false;
            }
        }

        if (!_lockStateChange)
        {
            // we change the priority list of state because threathold
            if (esl == EW_STATE_LIST.STATE_DIE ||
            esl == EW_STATE_LIST.STATE_DESTORY)
            {
                _lockStateChange = true;

            }
            // While unlocked, a request replaces the pending one when the pending one sits at or
            // below STATE_BORN in enum order or is one of the listed soft states. Otherwise the
            // request must rank higher in the enum.
            if (_nextState <= EW_STATE_LIST.STATE_BORN ||
                _nextState == EW_STATE_LIST.STATE_DEFENCE ||
                _nextState == EW_STATE_LIST.STATE_PROVOCATE ||
                _nextState == EW_STATE_LIST.STATE_RUNRANDOM ||
                _nextState == EW_STATE_LIST.STATE_REVIVE ||
                _nextState == EW_STATE_LIST.STATE_RUN_SPECIAL)
            {
                _nextState = esl;
                _inState = false;
                return true;
            }
            else if (esl > _nextState)
            {
                // A request ranked above the pending one wins, so a later hurt or die request
                // overrides an earlier idle or run request in the same frame.
                _nextState = esl;
                _inState = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The forced path skips the alive, module and lock checks; STATE_DIE uses it to reach destroy
    /// after locking.
    /// </summary>
    public bool SetNextState(EW_STATE_LIST esl, bool isForce)
    {
        if (isForce)
        {
            _nextState = esl;
            _inState = false;
            return true;
        }
        else
        {
            return SetNextState(esl);
        }
    }

    /// <summary>
    /// Spends the skill's rage cost and starts the current skill step's animation, loading its
    /// damage scale and invulnerability time. Without enough rage the press is dropped and false is
    /// returned; with 100 rage and a cost of 30, 70 is left.
    /// </summary>
    private bool FireSkill()
    {
        float rageCost;
        if (HasEnoughPower(_currentState, out rageCost))
        {
            PowerPoint -= rageCost;
            AttackCanSwitch = false;
            CurrentAniCodeIdx = _allSkill[0].AniCodeIdx;
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
            // Damage scale is stored in the stats, so weapons read the step's multiplier through
            // _hit_params.
            _hit_params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = _allSkill[0].CurrentDamageScale;
            _godTime = _allSkill[0].CurrentGodTime;
            // Positive invulnerable time makes the unit uncountable until UpdateSKill counts it
            // down.
            if (_godTime > 0)
            {
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
            }
            _canMoveInskill = true;
            _skillPressCache = false;
            return true;
        }
        else
        {
            _skillIsPress = false;
            return false;
        }
    }

    /// <summary>
    /// Animation event at the end of a skill step's hit part: clears hit-back, opens switching and
    /// advances the skill sequence. While the window is still open it refills the button interval
    /// and replays stick and attack input, so a held direction or attack turns into a transition.
    /// </summary>
    private void SkillOver(int param)
    {
        ClearHitBackList();
        AttackCanSwitch = true;
        int resultIndex = _allSkill[0].NextAni();

        // A negative index means the sequence has finished, so presses and the skill combo are
        // reset.
        if (resultIndex < 0)
        {
            _skillIsPress = false;
            _skillPressCache = false;
            ResetSkillCombo();
        }
        else
        {
            // A skill button still held fires the next step at once, which closes the window again
            // before the check below.
            if (_skillIsPress)
            {
                FireSkill();
            }
        }

        if (AttackCanSwitch)
        {
            _buttonInterval = _buttonIntervalMax;

            if (_attackIsPress)
            {
                StickAction(_directionKeyIsPress, thisTransform.forward);
                ButtonAction(_attackIsPress, global::ButtonInput.BUTTONID.ATTACK);
            }
            StickAction(_directionKeyIsPress, thisTransform.forward);
        }
    }

    /// <summary>
    /// Charge steps only open the switch window; the charge module itself chooses the next step.
    /// </summary>
    private void ChargeSkillOver(int param)
    {
        AttackCanSwitch = true;
    }


    protected void ResetSkillCombo()
    {
        if (_allSkill != null)
        {
            for (int i = 0; i < _allSkill.Length; i++)
            {
                _allSkill[i].ResetAllAttack();
            }
        }
    }

    /// <summary>
    /// Animation-end event shared by skill and charge. With switching open it picks the next state
    /// by the button priority, then stick, then idle. The skill combo is reset only when leaving
    /// for attack, run or idle.
    /// </summary>
    private void SkillAniOver(int param)
    {
        if (AttackCanSwitch)
        {
            if (_specialIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
            }
            else if (_defenseIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_DEFENCE);
            }
            else if (_skillIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_SKILL);
            }
            else if (_chargeIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_CHARGE);
            }
            else if (_attackIsPress)
            {
                SetNextState(EW_STATE_LIST.STATE_ATTACK);
                ResetSkillCombo();
            }
            else if (_directionKeyIsPress)
            {
                if (SetNextState(EW_STATE_LIST.STATE_RUN))
                {
                    _directionKeyIsPress = true;
                    ResetSkillCombo();
                }
            }
            else
            {
                if (SetNextState(EW_STATE_LIST.STATE_IDLE))
                {
                    _skillIsPress = false;
                    ResetSkillCombo();
                }
            }
        }
    }

    /// <summary>
    /// Animation event for an area hit with a new attack id on the main weapon, routed by state.
    /// Skill and charge use their module; attack fires only for AI units and only at players;
    /// revive hits enemies in a full circle, and players too in PVP; defence uses its module.
    /// </summary>
    protected void FireRangeDamage(int param)
    {
        // AttackID++ takes a new global id; the property setter ignores the incremented value.
        AttackID++;
        Attacker attacker = _currentWeapon[0] as Attacker;
        attacker._attackID = AttackID;

        if (_currentState == EW_STATE_LIST.STATE_SKILL)
        {
            _allSkill[0].FireCapsuleDamage(thisTransform.position, attacker);
        }
        else if (_currentState == EW_STATE_LIST.STATE_CHARGE)
        {
            _chargeBase.FireCapsuleDamage(thisTransform.position, attacker);
        }
        else if (_currentState == EW_STATE_LIST.STATE_ATTACK || _currentState == EW_STATE_LIST.STATE_FLY)
        {
            if (_AI)
            {
                _allAttack[_currentAttackIdx].FireCapsuleDamage(thisTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER);
            }
        }
        else if (_currentState == EW_STATE_LIST.STATE_REVIVE)
        {
            AttackRegionSys.FireCapsuleDamage(_reviveBase._damageRaduis, thisTransform.position, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360.0f, _reviveBase._hitType);
            if (NetworkManager.Instance.IsPVPEnabled)
            {
                AttackRegionSys.FireCapsuleDamage(_reviveBase._damageRaduis, thisTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360.0f, _reviveBase._hitType);
            }
        }
        else if (_currentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            _defenseBase.FireCapsuleDamage(attacker);
        }
    }

    /// <summary>
    /// Fan-shaped hit of the given angle and range from the main weapon's skill fire point. Players
    /// hit enemies and enemies hit players; other object types hit nothing.
    /// </summary>
    public void FireRangeDamage(float angle, EW_HIT_TYPE eht, float range)
    {
        AttackID++;
        Attacker attacker = _currentWeapon[0] as Attacker;
        attacker._attackID = AttackID;

        if (this.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            AttackRegionSys.FireCapsuleDamage(range, attacker._skillFireTransform.position, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, angle, eht);
        }
        else if (this.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            AttackRegionSys.FireCapsuleDamage(range, attacker._skillFireTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, angle, eht);
        }
    }

    /// <summary>
    /// Per-frame skill logic: counts down invulnerability, turns toward the stick, moves forward
    /// with the animation and gravity step, drags hit-back victims for FORCE_BACK skills, and fires
    /// a held or cached skill press once switching opens.
    /// </summary>
    private void UpdateSKill()
    {
        if (_godTime > 0)
        {
            _godTime -= Time.deltaTime;
            if (_godTime <= 0)
            {
                ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
            }
        }

        Vector3 forward = thisTransform.forward;
        forward.y = 0;
        float angle = Vector3.Angle(forward, _stickDirection);
        // How far the offset node moved forward since the last frame; turning only happens while
        // it is positive, that is while the animation is lunging.
        float m_minOffset = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;

        if (angle > 0 && _stickDirection.sqrMagnitude != 0 && m_minOffset > 0)
        {
            // The y component of the cross product of facing and stick; its sign picks which way
            // to turn.
            float dir = forward.z * _stickDirection.x - forward.x * _stickDirection.z;

            // Turning is capped at 10 degrees per frame, so a held stick 90 degrees off lines up
            // in nine frames.
            if (angle > 10)
            {
                angle = 10;
            }
            if (dir > 0)
            {
                thisTransform.Rotate(Vector3.up, angle);
            }
            else
            {
                thisTransform.Rotate(Vector3.up, -angle);
            }
        }

        forward = thisTransform.forward;
        forward.Normalize();
        if (m_minOffset < 0)
        {
            m_minOffset = 0;
        }

        // A node that moved from 0.40 to 0.55 moves the unit 0.15 along its facing this frame;
        // backward node motion is clamped to zero.
        forward *= m_minOffset;
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        // The vertical part is the gravity step, so the unit stays on the ground while lunging.
        forward.y = _gravity.y;
        // Victims of a FORCE_BACK skill receive the same displacement as the attacker.
        if (SkillHitType == EW_HIT_TYPE.FORCE_BACK)
        {
            UpdateHitBackList(forward);
        }
        // Forward drift stops after bumping into a unit that blocks hit-back.
        if (_canMoveInskill)
        {
            _charController.Move(forward);
        }

        // A cached press means one made during the previous step; it fires as soon as the window
        // opens.
        if (_skillIsPress || _skillPressCache)
        {
            if (AttackCanSwitch)
            {
                if (FireSkill())
                {
                    _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// Closes every weapon's hit window and stops weapon trails; paw trails are left to AttackEnd.
    /// </summary>
    private void SkillEnd(int param)
    {
        InAttack = false;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;
            attacker._hitObject.layer = _attackNoneLayer;
            if (_weaponTrail[i])
            {
                _weaponTrail[i].Emit = false;
            }


        }
    }

    /// <summary>
    /// Enters the skill state, fires the first step at once and wires the skill animation events.
    /// While it runs the unit has super armor and cannot move or turn by input. On exit flags and
    /// callbacks are undone, weapons close, time scale returns to normal, and units without any
    /// attack component go straight to idle.
    /// </summary>
    protected virtual IEnumerator STATE_SKILL()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;

        if (_allAttack == null || _allAttack.Length < 1)
        {
            ChangeState(EW_STATE_LIST.STATE_IDLE);
            yield break;
        }

        ClearHitBackList();

        // AttackEnd with the same weapon type value used on exit turns off the weapons that accept
        // it before the skill begins.
        AttackEnd(6);

        SkillHitType = EW_HIT_TYPE.NORMAL;

        _godTime = 0;
        _currentState = EW_STATE_LIST.STATE_SKILL;
        _attackIsPress = false;
        ResetAttackCombo();
        UpdateRotation();

        _attackCanSwitch = false;

        int rr = (int)_currentState;

        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        FireSkill();

        // Each connection here is paired with a disconnect on exit; without it these callbacks
        // would keep firing in later states.
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, SkillAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver, SkillOver);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);


        // Super armor makes CountNewHitType ignore hit reactions, so skills are not interrupted by
        // hits.
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        AttackCanSwitch = false;
        _canMoveInskill = true;
        _skillPressCache = false;
        while (_inState)
        {
            UpdateSKill();
            yield return null;
        }

        // AI presses are dropped on exit so the next state does not re-enter a skill from a stale
        // press.
        if (_AI)
        {
            _skillIsPress = false;
        }

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, SkillAniOver);
        AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, SkillOver);
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        UpdateRotation();
        SkillEnd(rr);
        SkillHitType = EW_HIT_TYPE.NORMAL;
        _canMoveInskill = true;
        // ChangeState runs the next coroutine up to its first yield right away, so the time scale
        // reset and AttackEnd after it happen after the next state has started.
        ChangeState(_nextState);
        ChangeGameSpeed(100);
        AttackEnd(6);
    }

    /// <summary>
    /// Enters the charge state and lets the charge module drive its steps through UpdateLogic. Exit
    /// waits one more frame and then stops charging particles, the camera preserve effect and the
    /// charging loop sound before the usual cleanup.
    /// </summary>
    protected virtual IEnumerator STATE_CHARGE()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        AttackEnd(6);

        SkillHitType = EW_HIT_TYPE.NORMAL;

        _godTime = 0;
        ResetAttackCombo();
        _currentState = EW_STATE_LIST.STATE_CHARGE;
        UpdateRotation();

        _attackCanSwitch = false;

        int rr = (int)_currentState;

        // Charges start from a damage scale of 1; the module may raise it per step.
        _hit_params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = 1.0f;
        _chargeBase.ResetAllAttack();

        // The module begins at PREPARE; ButtonAction only lets buttons cut in after RELEASE at
        // level 0.
        _chargeBase.ChangeStep(EW_CHARGE_ACTION.PREPARE);

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, SkillAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver, ChargeSkillOver);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);


        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        AttackCanSwitch = false;
        _canMoveInskill = true;
        while (_inState)
        {
            _chargeBase.UpdateLogic();
            yield return null;
        }

        yield return null;
        _chargeBase.StopAllChargingParticleEffect();
        CameraController.Inst().StopPreserveEffect();
        SoundManager.Instance.StopSoundEffect("charging_loop");

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.HAS_STORE_ATTACK);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, SkillAniOver);
        AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, ChargeSkillOver);
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        UpdateRotation();
        SkillEnd(rr);
        SkillHitType = EW_HIT_TYPE.NORMAL;
        _canMoveInskill = true;
        ChangeState(_nextState);
        ChangeGameSpeed(100);
        AttackEnd(6);
    }

    /// <summary>
    /// Sets Time.timeScale from a percent: 50 gives 0.5 and 100 gives normal speed. Values below
    /// 100 mark slow motion and put the viewer back to normal animation speed.
    /// </summary>
    protected void ChangeGameSpeed(int param)
    {
        if (param < 100)
        {
            _inGameTimeScale = true;
            _aniViewer.RecoverToNormalSpeed();
        }
        else
        {
            _inGameTimeScale = false;
        }

        Time.timeScale = ((float)param / 100);
    }

    /// <summary>
    /// Animation event: 1 starts continuous seeking and turning toward the AI target, and any other
    /// value stops it. Units without AI ignore it.
    /// </summary>
    protected void RotateToTarget(int param)
    {
        if (_AI)
        {
            if (param == 1)
            {
                _AI.SeekEveryFrame = true;
                _AI.BeginToRotateToTarget();
            }
            else
            {
                _AI.SeekEveryFrame = false;
                _AI.EndToRotateToTarget();
            }
        }
    }

    /// <summary>
    /// Attack hit-part event: opens switching and advances the current attack's sequence. The next
    /// step starts at once for input-less units, or when attack is held or buffered. After that the
    /// stick is replayed, and a held direction turns into a run.
    /// </summary>
    protected void AttackOver(int param)
    {
        AttackCanSwitch = true;
        int resultIndex = _allAttack[_currentAttackIdx].NextAni();

        // A finished sequence (negative index) or a released button ends chaining; AI units
        // without input drop their press and the buffer.
        if (resultIndex < 0 || !_attackIsPress)
        {
            if (_AI && HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NOT_ACCEPT_INPUT))
            {
                _attackIsPress = false;
                _attackPressCache = false;
            }
            if (resultIndex < 0)
            {
                _attackPressCache = false;
            }
        }
        else
        {
            if (_AI)
            {
                _AI.BeginToRotateToTarget();
            }
            // Units that do not accept input chain automatically, which keeps AI combos going
            // without held buttons.
            if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NOT_ACCEPT_INPUT))
            {
                NextAttack();
            }
            else if (_attackIsPress || _attackPressCache)
            {
                NextAttack();
            }
        }

        StickAction(_directionKeyIsPress, this.thisTransform.forward);
        if (_directionKeyIsPress && AttackCanSwitch)
        {
            SetNextState(EW_STATE_LIST.STATE_RUN);
            AttackCanSwitch = false;
        }
    }

    /// <summary>
    /// Sets the attack index to zero and resets every attack's sequence.
    /// </summary>
    protected void ResetAttackCombo()
    {
        _currentAttackIdx = 0;
        if (_allAttack != null)
        {
            for (int i = 0; i < _allAttack.Length; i++)
            {
                _allAttack[i].ResetAllAttack();
            }
        }
    }

    protected void ResetAttackAndSkillCombo()
    {
        ResetSkillCombo();
        ResetAttackCombo();
    }

    /// <summary>
    /// Animation end for an attack: AI units ask the AI which state follows, and other units go
    /// idle. The combo is reset only when the transition is accepted.
    /// </summary>
    protected void AttackAniOver(int param)
    {
        if (AttackCanSwitch)
        {
            if (_AI != null)
            {
                if (SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_ATTACK, _isHitPlayer)))
                {
                    ResetAttackCombo();
                }
            }
            else
            {
                if (SetNextState(EW_STATE_LIST.STATE_IDLE))
                {
                    ResetAttackCombo();
                }
            }
        }
    }

    /// <summary>
    /// Animation event that opens the hit window for weapons whose CanHit accepts the type in
    /// param. Each opened weapon gets its collision layer, a new attack id, the current state's
    /// damage set, hit type and trail material.
    /// </summary>
    protected virtual void AttackStart(int param)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN))
        {
            InAttack = true;
            // With network debug info on, an owned synced unit sends a delay-test RPC through
            // Photon or Unity networking.
            if (NetworkManager.Instance && NetworkManager.Instance._isShowDebugInfo && IsNetworkSyncEnabled && IsMine)
            {
                if (NetworkManager.Instance.IsPhotonEnabled)
                {
                    SendRPC("OnRPCTestDelay", RPCMode.Others);
                }
                else
                {
                    SendRPC("OnRPCTestDelayUnity", RPCMode.Others);
                }
            }
        }

        // During a tutorial block step, an AI unit starting an attack reports its position to the
        // combat controller.
        if (TutorialManager.Instance && TutorialManager.Instance.IsTutorialBlock && this._AI!=null)
        {
            CombatController.Instance.TutorialBlockReady(this.thisTransform.position);
        }	

        EW_WEAPON_TYPE ewt = (EW_WEAPON_TYPE)param;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;
            // InAttack only becomes true in animation-driven states, so weapons never open outside
            // them.
            if (InAttack && attacker.CanHit(ewt))
            {
                attacker._hitObject.layer = _attackColliLayer;
                attacker.InAttack = true;
                AttackID++;
                attacker._attackID = AttackID;

                switch (_currentState)
                {
                    case EW_STATE_LIST.STATE_IDLE:
                        break;

                    case EW_STATE_LIST.STATE_RUN:
                        break;

                    // Attack windows take damage set, trail material and hit type from the current
                    // combo step.
                    case EW_STATE_LIST.STATE_ATTACK:
                        {
                            _damageSet = _allAttack[_currentAttackIdx].DamageSet;

                            if (_allAttack[_currentAttackIdx]._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                                if (_pawTrail[i])
                                {
                                    _pawTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._pawSlide);
                                    _pawTrail[i].Enable();
                                }
                            }

                            // Paw trails can also start when only a paw material is set.
                            if (_allAttack[_currentAttackIdx]._pawSlide != null && _pawTrail[i])
                            {
                                _pawTrail[i].SetMaterial(_allAttack[_currentAttackIdx]._pawSlide);
                                _pawTrail[i].Enable();
                            }


                            attacker.HitType = _allAttack[_currentAttackIdx].CurrentAttackType;
                        }
                        break;

                    case EW_STATE_LIST.STATE_SKILL:
                        {
                            _damageSet = _allSkill[0].DamageSet;
                            if (_allSkill[0]._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_allSkill[_currentAttackIdx]._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                            }
                            // Head and secondary weapons keep their own damage; other weapons are
                            // passed to GetAspDamage along with the main weapon.
                            if (attacker.WeaponType != EW_WEAPON_TYPE.HEAD && attacker.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                            {
                                _allSkill[0].GetAspDamage(_currentWeapon[0] as Attacker, attacker);
                            }

                            attacker.HitType = SkillHitType;
                        }
                        break;

                    case EW_STATE_LIST.STATE_DASH:
                        {
                            _damageSet = _dashBase.DamageSet;
                            Hit_Params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = _dashBase._damageScale;
                            if (_dashBase._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_dashBase._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                            }
                            if (attacker.WeaponType != EW_WEAPON_TYPE.HEAD && attacker.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                            {
                                _dashBase.GetAspDamage(_currentWeapon[0] as Attacker, attacker);
                            }

                            attacker.HitType = SkillHitType;
                        }
                        break;

                    case EW_STATE_LIST.STATE_REVIVE:
                        {
                            _damageSet = System.UInt16.MaxValue;
                        }
                        break;

                    // Born attacks always use FORCE_KNOCK with the first attack's trail.
                    case EW_STATE_LIST.STATE_BORN:
                        {
                            _damageSet = System.UInt16.MaxValue;
                            if (_allAttack[0]._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_allAttack[0]._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                            }
                            attacker.HitType = EW_HIT_TYPE.FORCE_KNOCK;
                        }
                        break;

                    case EW_STATE_LIST.STATE_DEFENCE:
                        {
                            _damageSet = System.UInt16.MaxValue;
                            if (_defenseBase._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_defenseBase._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                            }
                            // AI defence hits use the skill hit type, while units without AI
                            // always knock.
                            if (_AI)
                            {
                                attacker.HitType = SkillHitType;
                            }
                            else
                            {
                                attacker.HitType = EW_HIT_TYPE.FORCE_KNOCK;
                            }
                        }
                        break;

                    case EW_STATE_LIST.STATE_CHARGE:
                        {
                            _damageSet = _chargeBase.DamageSet;
                            if (_chargeBase._bladeSlide != null)
                            {
                                if (_weaponTrail[i])
                                {
                                    _weaponTrail[i].SetMaterial(_chargeBase._bladeSlide);
                                    _weaponTrail[i].Emit = true;
                                }
                            }
                            attacker.HitType = SkillHitType;

                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Closes the hit window on every weapon that accepts the type in param, stopping its trails.
    /// InAttack then reflects whether any weapon is still open.
    /// </summary>
    protected virtual void AttackEnd(int param)
    {
        bool stillInAttack = false;
        EW_WEAPON_TYPE ewt = (EW_WEAPON_TYPE)param;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;

            if (attacker.CanHit(ewt))
            {
                attacker.InAttack = false;
                attacker._hitObject.layer = _attackNoneLayer;
                if (_weaponTrail[i])
                {
                    _weaponTrail[i].Emit = false;
                }
                if (_pawTrail[i])
                {
                    _pawTrail[i].Disable();
                }
            }

            // Weapons that do not accept this type keep their window open and keep InAttack true.
            if (attacker.InAttack)
            {
                stillInAttack = true;
            }
        }
        InAttack = stillInAttack;

        // In defence, the module is told once no weapon window is open.
        if (_currentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            if (!InAttack)
            {
                _defenseBase.AttackEnd();
            }
        }
    }

    /// <summary>
    /// Starts the next combo step's animation; ranged steps pass their bullet id with a FIRE_BULLET
    /// event so FireBullet can spawn it. It clears the buffer, closes switching, resets the
    /// movement sample and always returns true.
    /// </summary>
    protected bool NextAttack()
    {
        _attackPressCache = false;
        AttackCanSwitch = false;
        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
        if (!_allAttack[_currentAttackIdx].CurrentAttackBeRange)
        {
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx]);
        }
        else
        {
            AniViewer.OnChangeState(_stateCode[(int)_currentState].code[CurrentAniCodeIdx], EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[_currentAttackIdx].CurrentBulletID);
        }
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        return true;
    }

    /// <summary>
    /// Combo attack state: plays the current step, moves the unit with the offset node, and chains
    /// buffered presses whenever the switch window opens. Units without any attack component go
    /// straight to idle.
    /// </summary>
    protected virtual IEnumerator STATE_ATTACK()
    {
        _beHitType = EW_HIT_TYPE.NORMAL;
        if (_allAttack == null || _allAttack.Length < 1)
        {
            ChangeState(EW_STATE_LIST.STATE_IDLE);
            yield break;
        }

        // Time and attack id count at entry, used only for the console attack-rate output on exit.
        float attackTime = 0.0f;
        int attackCount = AttackID;
        _currentState = EW_STATE_LIST.STATE_ATTACK;
        // The state is set before AttackEnd so that a defence-state check inside it does not fire.
        AttackEnd(6);

        UpdateRotation();
        ResetSkillCombo();
        _skillIsPress = false;
        _isHitPlayer = false;
        _hit_params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = 1.0f;
        _attackCanSwitch = false;

        int rr = (int)_currentState;
        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
        // The current step re-registers its animation codes, because different steps may fill the
        // attack row differently.
        _allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);

        if (!_allAttack[_currentAttackIdx].CurrentAttackBeRange)
        {
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        }
        else
        {
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[_currentAttackIdx].CurrentBulletID);
        }

        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        if (_AI)
        {
            _AI.OnEnterState(EW_STATE_LIST.STATE_ATTACK);
        }
        float timeCount = 0;

        while (_inState)
        {
            attackTime += Time.deltaTime;
            if (_AI)
            {
                timeCount += Time.deltaTime;
                _AI.UpdateAttack(ref timeCount, Time.deltaTime);
            }

            // Same forward-with-animation move as in skills: the growth of the node's z since last
            // frame along the flat facing, plus the gravity step.
            Vector3 move = thisTransform.forward;
            move.y = 0;
            move.Normalize();
            float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
            if (len < 0)
            {
                len = 0;
            }
            move *= len;
            _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
            move.y = _gravity.y;
            _charController.Move(move);

            if (_attackIsPress || _attackPressCache)
            {
                if (AttackCanSwitch)
                {
                    NextAttack();
                }
            }

            yield return null;
        }

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
        AniViewer.DisconnectFuntion(ref AniViewer.AttackIsOver, AttackOver);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        // A press buffered in this attack ends with it (as when the stick breaks it into a run).
        _attackPressCache = false;

        if (_AI)
        {
            _AI.OnLeaveState(EW_STATE_LIST.STATE_ATTACK);
            //clear the button state when leave attack
            ButtonAction(false, ButtonInput.BUTTONID.MAX);
        }

        // Attack rate is new attack ids divided by seconds in the state, for example 6 windows
        // over 2 seconds gives 3.
        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("attack time is " + attackTime.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("attack count is " + (AttackID - attackCount).ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("attack rate is " + ((AttackID - attackCount) / attackTime).ToString(), EW_OUTPUT_TYPE.DAMAGE);
        }

        ChangeGameSpeed(100);
        UpdateRotation();
        ChangeState(_nextState);
        AttackEnd(6);
        _isHitPlayer = false;
    }

    /// <summary>
    /// Animation event marking the end of a hurt animation for STATE_HURT.
    /// </summary>
    protected void HurtAniOver(int param)
    {
        _hurtAniOver = true;
    }

    #region init

    /// <summary>
    /// Prepares the unit for a new life: resets counters, loads stats and equipment, restores HP,
    /// rage and poise, hooks animation events and AI input, and enters born or idle. Initialize
    /// must have run first; _isSpawned, set last, lets CountDamage accept hits.
    /// </summary>
    public override void Spawn(AttributeList abl, string id)
    {
        _damageFromPlayer[0] = 0.0f;
        _damageFromPlayer[1] = 0.0f;

        // Only owned units draw a seed, so a mirrored unit keeps whatever seed it was given.
        if (IsMine)
        {
            _bulletRandSeed = CombatController.Instance._bulletRndPool.GetRndPoint();
        }
        DeadNotification += CombatController.Instance.ReceiveEnemyDead;

        _reviveTime = 0.0f;

        // A new attribute list replaces the old one unless the unit is being reborn, and the old
        // list loses its attribute array. With abl null the stored list is reused, so the first
        // Spawn needs a non-null list.
        if (abl != null && !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.REBORN))
        {
            if (_attributeList != null)
            {
                _attributeList._attribute = null;
                _attributeList = null;
            }

            _attributeList = abl;
        }

        _drop = false;
        _expIsAdd = false;

        // Base stats come from the list; equipment is added on top, then endless mode adjusts
        // them.
        System.Array.Copy(_attributeList._attribute, _hit_params, _hit_params.Length);
        EquitWeaponAndArmorData();

        GameManager.Instance.GetCurrentEndlessInfo(Hit_Params);

        ResetData();
        _id = id;

        // Stops any state loop from the previous life before the new state starts.
        StopAllCoroutines();

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN);
        if (AniViewer != null)
        {
            AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, this.PlayParticleEffect);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            AniViewer.ConnectFuntion(ref AniViewer.RotateToTarget, RotateToTarget);
            AniViewer.ConnectFuntion(ref AniViewer.FireBullet, FireBullet);

        }

        // CANNOT_HURT follows _noHurtAction on every spawn.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT);
        }
        else
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT);
        }

        if (_AI)
        {
            _AI.InitThreadManager();
            _targetTransform = _AI.TargetTransform;
            _currentAttackIdx = 0;
            _AI._owner = this;
            _AI.InitAttackModule(ref _allAttack);
            _AI.InitSkillModule(null, _dashBase);
            _AI.RestMinAttackAndSkillID();
            ResetAttackCombo();
            // AI key and stick events feed ButtonAction and StickAction, the same path player
            // input takes.
            _AI.ConnectFuntion(ref _AI.KeyPress, this.ButtonAction);
            _AI.ConnectFuntion(ref _AI.StickPress, this.StickAction);
        }

        for (int i = 0; i < _dotID.Length; i++)
        {
            _dotID[i] = -1;
        }

        // ChangeState runs the first state's entry code immediately, before the material setup
        // below.
        if (_needBorn)
        {
            ChangeState(EW_STATE_LIST.STATE_BORN);
        }
        else
        {
            ChangeState(EW_STATE_LIST.STATE_IDLE);
        }

        MaterialManager materialManager = MaterialManager.Instance;

        MaterialAnimUtil.RegisterActor(materialManager, this);

        GameObject playerObj = CombatController.Instance.Player;
        Transform lightProvider = null;
        if (playerObj != null)
        {
            lightProvider = playerObj.transform.FindChild("Terrain Light");
        }
        // Elite units get rim lighting; units that are not elite but use the normal texture skip
        // actor material setup here.
        if (_isElite)
        {
            MaterialAnimUtil.EnableActorWithRimLight(materialManager, thisObject, lightProvider, SceneSettings.g_lightInfo, _isUseNormalTex, _rimColor, _customColor);
        }
        else if (!_isUseNormalTex)
        {
            MaterialAnimUtil.EnableActor(materialManager, thisObject, lightProvider, SceneSettings.g_lightInfo);
        }

        // Each weapon's base value is read from the stat that its base damage type names, after
        // equipment and endless adjustments.
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = _currentWeapon[i] as Attacker;
            attacker.BaseValue = Hit_Params[(int)attacker._baseDamageType];
        }
        _isSpawned = true;
    }


    #endregion

    #region state

    /// <summary>
    /// Plays the hit reaction and knockback until the animation and any dizzy or down timer have
    /// ended and the unit is grounded and stopped. It then picks destroy, die, stand, an AI choice,
    /// or a state from held input. Motion has three modes: grounded slide, airborne fall without
    /// knock-up, and a knock-up arc.
    /// </summary>
    protected virtual IEnumerator STATE_HURT()
    {
        _currentState = EW_STATE_LIST.STATE_HURT;

        // Remote units regain gravity while reacting, so knockback falls locally; it is removed
        // again on exit.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE))
        {
            _gravity = Physics.gravity;
        }


        int rr = (int)_currentState;
        ResetAttackCombo();
        float speedUp = 0;
        bool isOnGround = false;
        float speedBack = 0;
        _hurtAniOver = false;

        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);

        Vector3 speedDirection = Vector3.zero;
        if (_hurtBase != null)
        {
            // The hurt module fills the push direction, launch and back speeds, the animation
            // column and the updated poise.
            _hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref speedBack, ref _currentAniCodeIdx, ref _threshold);
            
            // 特殊处理
            if (CombatController.Instance.IsDragonLevel() && !CombatController.Instance.DragonNomalEnemy && 
                ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER && _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
            {
                // 强制击退
                speedBack = 12;
            }
            
            // Points the unit along the push direction and then turns it 180 degrees, even when
            // yaw is locked.
            UpdateRotation(180.0f, true,ref speedDirection);
            AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
        }
        else
        {
            // Without a hurt module no animation is started and idle follows.
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }

        bool isKnockUp = false;
        float orgY = this.thisTransform.position.y;

        Vector3 speedUpDirection = new Vector3(0, speedUp, 0);
        // A positive launch speed lifts the unit 0.1 first so the controller stops reporting
        // ground, and a launch that is not a parry makes it uncountable.
        if (speedUp > 0.0f)
        {
            isKnockUp = true;
            _charController.Move(new Vector3(0, 0.1f, 0));
            if (_beHitType != EW_HIT_TYPE.PARRYATT)
            {
                SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
            }
        }

        float timeLast = -1.0f;//force dizzy
        int dizzyPid = -1;
        // Forced down keeps the unit uncountable and holds it for the module's down time.
        if (this._beHitType == EW_HIT_TYPE.FORCE_DOWN)
        {
            this.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
            timeLast = this._hurtBase._downTime;

            
        }
        else if (this._beHitType == EW_HIT_TYPE.FORCE_UP)
        {
            // FORCE_UP jumps the unit up by 0.8 immediately.
            this.thisTransform.position += new Vector3(0, 0.8f, 0);
        }
        else if (this._beHitType == EW_HIT_TYPE.FORCE_DIZZY)
        {
            // Dizzy holds for the module's dizzy time, which CountHurt copied from the hit's
            // effect time, and plays the dizzy particle at the hurt module.
            timeLast = this._hurtBase._dizzyTime;
            Vector3 dizzyPosition = this._hurtBase.transform.position;
            ParticleManager.Instance.InitPlayer(this._hurtBase._dizzyEffect, -1.0f, ref dizzyPosition, out dizzyPid);
            ParticleManager.Instance.PlayDirectly(dizzyPid);
        }

        // Forced hurt and knock turn back into NORMAL once the reaction has begun, so any later
        // hit can replace this reaction under CountNewHitType's rank rule.
        if (this._beHitType == EW_HIT_TYPE.FORCE_HURT || this._beHitType == EW_HIT_TYPE.FORCE_KNOCK)
        {
            this._beHitType = EW_HIT_TYPE.NORMAL;
        }

        while (_inState)
        {
            if (timeLast > 0)
            {
                timeLast -= Time.deltaTime;
            }
            if (_charController.isGrounded())
            {
                // First landing after a launch: uncountable ends and the landing animation (column
                // phase 2) is chosen as dead or knock-fly.
                if (speedUp > 0.0f && isOnGround == false)
                {
                    ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
                    isOnGround = true;

                    if (!IsAlive)
                    {
                        _hurtBase.GetDeadAni(ref _currentAniCodeIdx, 2);
                        AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
                    }
                    else
                    {
                        _hurtBase.GetKnockFlyAni(ref _currentAniCodeIdx, 2);
                        AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
                    }
                }

                // On the ground the push slows by 5 per second, more when slow: at speedBack 3 it
                // loses 5 + 2 = 7 per second and stops in under half a second. A launched unit
                // stops sliding on landing.
                if (speedBack > 0.0f)
                {
                    if (isKnockUp)
                    {
                        speedBack = 0;
                    }
                    speedUpDirection.y = -1;
                    // SimpleMove treats the vector as speed and applies its own gravity, on top of
                    // the explicit gravity step.
                    _charController.SimpleMove(speedDirection * speedBack + speedUpDirection + _gravity);

                    float reduceSpeed = 5.0f;
                    if (speedBack < 5.0f)
                    {
                        reduceSpeed += 5.0f - speedBack;
                    }
					speedBack -= reduceSpeed * Time.deltaTime;
				}
            }
            else if (isKnockUp == false)
            {
                // Airborne without a launch: moves by the push and sinks 1 unit per second, with
                // the same slow-down as on the ground.
                if (speedBack > 0.0f)
                {
                    speedUpDirection.y = -1;
                    _charController.Move(speedDirection * speedBack * Time.deltaTime + speedUpDirection * Time.deltaTime);
                
                    
                    float reduceSpeed = 5.0f;
                    if (speedBack < 5.0f)
                    {
                        reduceSpeed += 5.0f - speedBack;
                    }
					speedBack -= reduceSpeed * Time.deltaTime;
				}
                else
                {
                    // Without push the unit falls by the gravity step each frame until grounded.
                    _charController.Move(_gravity);
                }
            }
            else
            {
                // During a launch arc, when the current animation ends, the in-air animation
                // (phase 1) takes over.
                if (AniViewer.AllOver())
                {
                    if (!IsAlive)
                    {
                        _hurtBase.GetDeadAni(ref _currentAniCodeIdx, 1);
                        AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
                    }
                    else
                    {
                        _hurtBase.GetKnockFlyAni(ref _currentAniCodeIdx, 1);
                        AniViewer.OnChangeState(_stateCode[rr].code[_currentAniCodeIdx]);
                    }
                    _hurtAniOver = false;
                }

                // In the air the push decays slowly, by 1 per second.
                float reduceSpeed = 1.0f;
                speedBack -= reduceSpeed * Time.deltaTime;
                if (speedBack < 0)
                {
                    speedBack = 0;
                }

                // Vertical speed falls by gravity, twice as fast on the way down, and faster again
                // for FORCE_UP. With _gravity.y at -9.81 a normal launch loses 9.81 per second
                // rising and 19.62 falling.
                if (speedUpDirection.y > 0)
                {
                    if (this._beHitType == global::EW_HIT_TYPE.FORCE_UP)
                    {
                        speedUpDirection.y += _gravity.y * Time.deltaTime * 3;
                    }
                    else
                    {
                        speedUpDirection.y += _gravity.y * Time.deltaTime;
                    }
                }
                else
                {
                    if (this._beHitType == global::EW_HIT_TYPE.FORCE_UP)
                    {
                        speedUpDirection.y += _gravity.y * Time.deltaTime * 4.0f;
                    }
                    else
                    {
                        speedUpDirection.y += _gravity.y * Time.deltaTime * 2.0f;
                    }
                }

                _charController.Move(speedUpDirection * Time.deltaTime + speedDirection * speedBack * Time.deltaTime);
            }



            // AllOver also counts as the hurt animation having ended, in case no event arrives.
            if (AniViewer.AllOver())
            {
                _hurtAniOver = true;
            }

            // Leaves when the animation has ended with no timer left, or when a dizzy timer runs
            // out, and in either case only once push speed is spent and the controller is
            // grounded.
            if (_hurtAniOver && timeLast <= 0 || (this._beHitType == EW_HIT_TYPE.FORCE_DIZZY && timeLast <= 0))
            {
                if (speedBack <= 0 && _charController.isGrounded())
                {
                    // Dead units that were launched go straight to destroy; others play the die
                    // state.
                    if (!IsAlive)
                    {
                        if (isKnockUp)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DESTORY);
                        }
                        else
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    else if (isKnockUp || this._beHitType == EW_HIT_TYPE.FORCE_DOWN)
                    {
                        // Launched or downed units get up through the stand state first.
                        SetNextState(EW_STATE_LIST.STATE_STAND);
                    }
                    else if (_AI)
                    {
                        if (SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer)))
                        {
                        }
                    }
                    else
                    {
                        ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                    }
                }
            }

            // A fall of more than 50 units below the starting height ends in destroy.
            if (orgY - this.thisTransform.position.y > 50.0f)
            {
                SetNextState(EW_STATE_LIST.STATE_DESTORY);
            }

            yield return null;
        }

        // Stops the dizzy particle; the id stays -1 when no dizzy effect was started.
        ParticleManager.Instance.StopParticle(dizzyPid, 0.2f);

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE);

        // Hurt immunity is reapplied from the inspector setting.
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT);
        }
        else
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT);
        }

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);

        // The move direction is kept only when heading into run or stand.
        if ((_nextState != EW_STATE_LIST.STATE_RUN) && (_nextState != EW_STATE_LIST.STATE_STAND))
        {
            _moveSpeed = Vector3.zero;
        }

        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE))
        {
            _gravity = Vector3.zero;
        }

        ChangeState(_nextState);
    }

    /// <summary>
    /// Picks the next state from held input using the usual priority, then the stick, and only when
    /// condition is true falls back to defaultState.
    /// </summary>
    public virtual void ConsiderNextState(EW_STATE_LIST defaultState, bool condition)
    {
        if (_specialIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_RUN_SPECIAL);
        }
        else if (_defenseIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_DEFENCE);
        }
        else if (_skillIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_SKILL);
        }
        else if (_chargeIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_CHARGE);
        }
        else if (_attackIsPress)
        {
            SetNextState(EW_STATE_LIST.STATE_ATTACK);
        }
        else if (_directionKeyIsPress)
        {
            if (SetNextState(EW_STATE_LIST.STATE_RUN))
            {
                _directionKeyIsPress = true;
            }
        }
        else if (condition)
        {
            SetNextState(defaultState);
        }
    }

    /// <summary>
    /// Stand animation over: held input decides the next state, otherwise idle.
    /// </summary>
    protected void StandAniOver(int param)
    {
        ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
    }

    /// <summary>
    /// Get-up state after a launch or knock-down; its animation-end event decides what follows.
    /// </summary>
    protected virtual IEnumerator STATE_STAND()
    {
        _currentState = EW_STATE_LIST.STATE_STAND;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, StandAniOver);

        while (_inState)
        {
            yield return null;
        }
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, StandAniOver);
        ChangeState(_nextState);
    }

    /// <summary>
    /// Taunt animation; once it has finished the unit starts running.
    /// </summary>
    protected virtual IEnumerator STATE_PROVOCATE()
    {
        _currentState = EW_STATE_LIST.STATE_PROVOCATE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_RUN);
            }

            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Marks the spawn as finished and requests a run.
    /// </summary>
    public virtual void BornAniOver(int param)
    {
        SetNextState(EW_STATE_LIST.STATE_RUN);
        _isBornOver = true;
    }

    /// <summary>
    /// Each call turns 20 percent of the remaining angle toward the target on the ground plane, so
    /// 90 degrees off becomes 72, then 57.6. A target at the same flat position is skipped.
    /// </summary>
    public void FaceToTargetSmooth()
    {
        if (_targetTransform != null)
        {
            Vector3 forward = _targetTransform.position - thisTransform.position;
            forward.y = 0;
            forward.Normalize();
            if (forward.sqrMagnitude > 0.9f)
            {
                Quaternion rotationNewHeight = Quaternion.FromToRotation(Vector3.forward, forward);

                rotationNewHeight = Quaternion.Slerp(thisTransform.rotation, rotationNewHeight, 0.2f);

                thisTransform.rotation = rotationNewHeight;
            }
        }
    }

    /// <summary>
    /// Faces the target directly, including any height difference.
    /// </summary>
    public void FaceToTarget()
    {
        if (_targetTransform != null)
        {
            thisTransform.forward = _targetTransform.position - thisTransform.position;
        }
    }

    /// <summary>
    /// Empty virtual hook called once when the born unit first touches ground.
    /// </summary>
    public virtual void HandleBorn()
    {

    }

    /// <summary>
    /// Spawn animation with the unit uncountable. On the first grounded frame it plays the born
    /// effect, faces the target and calls HandleBorn. It leaves for run when the animation ends and
    /// restores time scale on exit.
    /// </summary>
    protected virtual IEnumerator STATE_BORN()
    {
        _currentState = EW_STATE_LIST.STATE_BORN;

        // Remote units need gravity to land during their entrance.
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE))
        {
            _gravity = Physics.gravity;
        }

        int rr = (int)_currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1.0f);

        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW);
        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        bool showBornEffect = false;
        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, BornAniOver);
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        int pid = -1;
        while (_inState)
        {
            // The born effect waits for ground, so units dropped from above show it on landing.
            if (_charController.isGrounded() && !showBornEffect)
            {
                Vector3 bornPosition = thisTransform.position;
                ParticleManager.Instance.InitPlayer(_bornEffect, -1.0f, ref bornPosition, out pid);
                ParticleManager.Instance.PlayDirectly(pid);
                showBornEffect = true;
                FaceToTarget();
                HandleBorn();
            }
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_RUN);
            }

            yield return null;
        }
        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, BornAniOver);
        ChangeGameSpeed(100);
        ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);

        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE))
        {
            _gravity = Vector3.zero;
        }

        ChangeState(_nextState);
    }

    protected virtual IEnumerator STATE_REVIVE()
    {
        return null;
    }

    /// <summary>
    /// Tells the combat controller of the kill, switches to the death pose through HandleDie, then
    /// waits for the animation to end before forcing destroy.
    /// </summary>
    protected virtual IEnumerator STATE_DIE()
    {
        CombatController.Instance.onReceiveEnemyKilled();

        _beHitType = EW_HIT_TYPE.NORMAL;

        HandleDie();

        _inState = true;
        while (_inState)
        {
            if (AniViewer == null || AniViewer.AllOver())
            {
                // The forced overload is needed because the die request has already locked state
                // changes.
                SetNextState(EW_STATE_LIST.STATE_DESTORY, true);
            }

            yield return null;
        }

        ChangeState(_nextState);
    }

    /// <summary>
    /// Moves the unit to the dead layer, plays the die animation, resets combos, removes all DOTs
    /// and informs the blood bar. Bosses show a kill message, and so do special units in endless
    /// levels that are not dragon levels.
    /// </summary>
    protected virtual void HandleDie()
    {
        _currentState = EW_STATE_LIST.STATE_DIE;
        thisObject.layer = EW_CONST.LAYER_DIE;
        int rr = (int)_currentState;
        ResetAttackAndSkillCombo();
        _moveSpeed = Vector3.zero;
        CurrentAniCodeIdx = 0;

        if (AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1.0f);
        }

        _inState = true;
        _moveSpeed = Vector3.zero;
        // Forcing removal keeps damage-over-time ticks from reaching a dead unit.
        for (int i = 0; i < _dotID.Length; i++)
        {
            DotManager.Instance.ForceRemove(_dotID[i]);
            _dotID[i] = -1;
        }

        if (_bloodBar != null)
        {
            _bloodBar.OwnerDie();
        }


        string showString = string.Empty;
        if (_type.Equals("chest"))
        {
            //do nothing
        }
        else if (_type.Equals("boss"))
        {
            showString = "IDS_KILL_BOSS";
        }
        else if (_type.Equals("special"))
        {
            if (GameManager.Instance.IsEndlessLevel() && ! CombatController.Instance.IsDragonLevel())
                showString = "IDS_KILL_BOSS";
        }
		if (showString.Length>0)
		{
			MessageController.Instance.ShowMessageNoName(MessageController.Instance.SHOW_INTERVAL, true, showString, null);
		}
	
    }

    /// <summary>
    /// Only the skill state has a cost: the skill's current rage cost, or 0 under the rage-free or
    /// sun flags. Any other state returns false with a cost of 0.
    /// </summary>
    public bool HasEnoughPower(EW_STATE_LIST esl, out float pCost)
    {
        if (esl == EW_STATE_LIST.STATE_SKILL)
        {
            pCost = CurrentAttackSkill.CurrentRageCost;
            if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_RAGE_COST_FREE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
            {
                pCost = 0;
            }
            if (PowerPoint >= pCost)
            {
                return true;
            }
        }
        pCost = 0;
        return false;
    }


    /// <summary>
    /// Animation event spawning the effect for the state passed in. Attacks use the step's fire
    /// transform if set, else the main weapon's fire point placed just above the feet; skills and
    /// defence go through their modules.
    /// </summary>
    protected void PlayParticleEffect(int esl)
    {
        switch ((EW_STATE_LIST)esl)
        {
            case EW_STATE_LIST.STATE_DEFENCE:
                {
                    Attacker attacker = _currentWeapon[0] as Attacker;
                    _defenseBase.PlayEffect(attacker);
                }
                break;

            case EW_STATE_LIST.STATE_SKILL:
                {
                    Attacker attacker = _currentWeapon[0] as Attacker;
                    Vector3 firePosition = attacker._skillFireTransform.position;
                    // Lowers the effect to 0.01 above the unit's feet so ground effects sit on the
                    // floor.
                    firePosition.y = thisTransform.position.y + 0.01f;
                    _allSkill[0].PlayHitEffect(0, firePosition);
                }
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                {
                    Attacker attacker = _currentWeapon[0] as Attacker;
                    Vector3 firePosition = attacker._skillFireTransform.position;
                    if (_allAttack[_currentAttackIdx]._fireTransform != null)
                    {
                        firePosition = _allAttack[_currentAttackIdx]._fireTransform.position;
                    }
                    else
                    {
                        firePosition.y = thisTransform.position.y + 0.01f;
                    }

                    if (_allAttack[_currentAttackIdx].CurrentParticleEffect != null)
                    {
                        Transform parent = null;
                        if (_allAttack[_currentAttackIdx].CurrentParticleAnchor)
                        {
                            parent = _allAttack[_currentAttackIdx].CurrentParticleAnchor;
                        }
                        bool isFollowTransform = _allAttack[_currentAttackIdx].CurrentParticleIsFollowTransform;
                        int pidX = -1;
                        ParticleManager.Instance.PlayDirectly(_allAttack[_currentAttackIdx].CurrentParticleEffect, -1.0f, ref firePosition, out pidX, parent);
                        if (isFollowTransform)
                        {
                            ParticleManager.Instance.SetFollowTransform(pidX, true);
                        }
                    }
                }
                break;

            case EW_STATE_LIST.STATE_BORN:
                {
                    Vector3 firePosition = thisTransform.position;
                    ParticleManager.Instance.PlayDirectly(_bornEffect, -1.0f, ref firePosition);
                }
                break;
        }
    }

    /// <summary>
    /// Public form of the offset-driven move; with sameToFace false the unit steps backward by the
    /// same amount.
    /// </summary>
    public void CharMoveByAni(bool sameToFace)
    {
        Vector3 move = this.thisTransform.forward;
        move.y = 0;
        move.Normalize();
        float len = Mathf.Abs(_attackNodeTransform.localPosition.z) - _attackOffset;
        if (len < 0)
        {
            len = 0;
        }
        if (!sameToFace)
        {
            len = -len;
        }
        move *= len;
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);
        move.y = _gravity.y;
        _charController.Move(move);
    }

    /// <summary>
    /// Moves by speed times frame time and, if asked, faces the flat part of the speed. A purely
    /// vertical speed leaves the facing as it is.
    /// </summary>
    public void CharMoveDirectly(bool sameToFace, Vector3 speed)
    {
        _charController.Move(speed * Time.deltaTime);
        if (sameToFace)
        {
            speed.y = 0;
            if (speed.sqrMagnitude > 0)
            {
                thisTransform.forward = speed;
            }
        }
    }

    /// <summary>
    /// Defence state driven by the defence module's UpdateLogic. The offset sample is zeroed on
    /// entry, and on exit the module is disabled, hurt immunity follows the inspector setting and
    /// weapons close.
    /// </summary>
    protected virtual IEnumerator STATE_DEFENCE()
    {
        AttackEnd(6);

        _beHitType = EW_HIT_TYPE.NORMAL;
        _currentState = EW_STATE_LIST.STATE_DEFENCE;

        ResetAttackAndSkillCombo();
        _defenseBase.ChangeStep(EW_DEFENCE_ACTION.PREPARE);

        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        _attackOffset = 0;

        _inState = true;
        while (_inState)
        {
            _defenseBase.UpdateLogic();
            yield return null;
        }

        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);
        _defenseBase.ChangeStep(EW_DEFENCE_ACTION.DISABLE);
        if (!_noHurtAction)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT);
        }
        ChangeGameSpeed(100);
        AttackEnd(6);

        ChangeState(_nextState);
    }

    /// <summary>
    /// Waiting state with no behaviour; any accepted SetNextState moves on from it.
    /// </summary>
    protected IEnumerator STATE_THREADHOLD()
    {
        _currentState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        while (_inState)
        {
            yield return null;
        }

        ChangeState(_nextState);
    }

    /// <summary>
    /// Death cleanup: dead layer, DOT removal and fade-out for units that are not mechanisms, then
    /// DestroySelf after 2 seconds; chests are destroyed at once. The loop runs until DestoryObject
    /// clears _inState.
    /// </summary>
    protected IEnumerator STATE_DESTORY()
    {
        thisObject.layer = EW_CONST.LAYER_DIE;
        _moveSpeed = Vector3.zero;

        _inState = true;
        _currentState = EW_STATE_LIST.STATE_DESTORY;

        float destroyTime = 2.0f;

        for (int i = 0; i < _dotID.Length; i++)
        {
            DotManager.Instance.ForceRemove(_dotID[i]);
            _dotID[i] = -1;
        }

        // Mechanisms keep their materials and do not fade.
        if (ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)
        {
            MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_Dead);
            MaterialAnimUtil.FadeoutEffect(MaterialManager.Instance, thisObject, 0.0f, 2.5f);
        }

        if (_type.Equals("chest"))
        {
            DestroySelf();
            yield return null;
        }
        while (_inState)
        {
            if (destroyTime > 0)
            {
                destroyTime -= Time.deltaTime;
                if (destroyTime <= 0)
                {

                    DestroySelf();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Dismisses the attached blood bar, name and arrow, and returns the network controller's
    /// object to the pool.
    /// </summary>
    protected void DestroyBindComponents()
    {
        if (_bloodBar != null)
        {
            _bloodBar.Dismiss();
        }
        if (_monsterName != null)
        {
            _monsterName.Dismiss();
        }
        if (_arrow != null)
        {
            _arrow.Dismiss();
        }
        if(this._networkcontroller!=null)
        {
            if(GameObjectPool.Instance!=null)
            {
                GameObjectPool.Instance.Release(this._networkcontroller.gameObject);
            }
            this._networkcontroller=null;
        }
    }

    /// <summary>
    /// In symmetric network play only the host sends a destroy RPC to all peers, clients wait for
    /// it, and offline play destroys directly.
    /// </summary>
    protected void DestroySelf()
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYMMETRIC))
        {
            if (NetworkManager.Instance._isServer)
            {

                this.SendRPC("OnRPCDestroyObject", RPCMode.All);
            }

		}
		else
		{
			OnDestroyObject();
		}
    }

    /// <summary>
    /// Notifies the dead listeners once, clears them, then tears down bindings.
    /// </summary>
    public void OnDestroyObject()
    {
        if (DeadNotification != null)
        {
            DeadNotification(gameObject);
            DeadNotification = null;
        }
        DestoryObject();
    }

    /// <summary>
    /// Unity destroy callback: stops state loops, tears down bindings, removes DOTs and materials,
    /// and drops the attribute list.
    /// </summary>
    public virtual void OnDestroy()
    {
        StopAllCoroutines();
        DestoryObject();
        if (DotManager.Instance != null)
        {
            for (int i = 0; i < _dotID.Length; i++)
            {
                DotManager.Instance.ForceRemove(_dotID[i]);
                _dotID[i] = -1;
            }
        }

        if (MaterialManager.Instance != null)
        {
            MaterialManager.Instance.UnregisterMaterial(thisObject);
        }

        // Units that are not players or mechanisms also drop the attribute array itself.
        if (_attributeList != null)
        {
            if (ObjectType != EW_OBJECT_TYPE.OBJ_PLAYER && ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)
            {
                _attributeList._attribute = null;
                _attributeList = null;
            }
            else
            {
                _attributeList = null;
            }
        }

        DeadNotification = null;
    }

    /// <summary>
    /// Disconnects the animation events Spawn connected, resets the AI, disables actor materials,
    /// dismisses UI and marks the unit unspawned. The GameObject itself is not destroyed here.
    /// </summary>
    public virtual void DestoryObject()
    {
        if (AniViewer != null)
        {
            AniViewer.ResetAllInterface();
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            AniViewer.DisconnectFuntion(ref AniViewer.RotateToTarget, RotateToTarget);
            AniViewer.DisconnectFuntion(ref AniViewer.PlayParticleEffect, this.PlayParticleEffect);
            AniViewer.DisconnectFuntion(ref AniViewer.FireBullet, FireBullet);
        }

        if (_AI)
        {
            _AI.Reset();
        }

        MaterialManager materialManager = MaterialManager.Instance;
        if (materialManager != null)
        {
            MaterialAnimUtil.DisableActor(materialManager, thisObject);
        }

        DestroyBindComponents();
        _isSpawned = false;
        _inState = false;
    }

    /// <summary>
    /// Every frame unless frozen: moves by direction times P_SPEED, frame time and run scale plus
    /// the gravity step, unless CANNOT_MOVE is set. With P_SPEED 5, scale 1 and a frame of 0.02 it
    /// moves 0.1.
    /// </summary>
    private void UpdateMoveAndRotation()
    {
        if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
        {
            if (_hit_params != null && !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE))
            {
                _charController.Move(_moveSpeed * (Time.deltaTime * _hit_params[(int)EW_HIT_PARAM.P_SPEED] * _runSpeedScale) + _gravity);
            }

            // Turns toward the flat move direction at up to 540 degrees per second while yaw is
            // free. Frames under about 1.85 ms, whose step would be 1 degree or less, skip
            // turning.
            if (_moveSpeed.normalized.sqrMagnitude > 0.9f && !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW))
            {
                Vector3 temp = _moveSpeed;
                temp.y = 0;
                temp.Normalize();
                if (temp.sqrMagnitude > 0.9f)
                {
                    Quaternion rotationNewHeight = Quaternion.LookRotation(temp, Vector3.up);

                    float maxDelta = 540 * Time.deltaTime;
                    if (maxDelta > 1)
                    {
                        thisTransform.rotation = (Quaternion.RotateTowards(thisTransform.rotation, rotationNewHeight, maxDelta));
                    }
                }
            }
        }
    }

    protected void UpdateRotation()
    {
        UpdateRotation(ref _moveSpeed);
    }

    /// <summary>
    /// Snaps facing to a non-zero direction unless yaw is locked.
    /// </summary>
    protected void UpdateRotation(ref Vector3 direction)
    {
        if (direction.sqrMagnitude > 0.0f && !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW))
        {
            thisTransform.forward = direction;
        }
    }

    /// <summary>
    /// Snaps facing and then adds a yaw of angle degrees; beForce ignores the yaw lock.
    /// </summary>
    protected void UpdateRotation(float angle, bool beForce, ref Vector3 direction)
    {
        if (direction.sqrMagnitude > 0.0f)
        {
            if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW) || beForce)
            {
                thisTransform.forward = direction;
                thisTransform.Rotate(0, angle, 0);
            }
        }
    }

    /// <summary>
    /// Per-frame upkeep while not paused: movement, revive timer, shadow placement, one-time loot
    /// and experience on death, and the button interval.
    /// </summary>
    protected virtual void Update()
    {
        if (CombatController._inPause)
        {
            return;
        }

        // A y of -1 first serves as the downward raycast direction and later becomes the 0.1 lift
        // above ground.
        Vector3 shadow_Position = new Vector3(0.0f, 100.0f, 0.0f);
        shadow_Position.y = -1;

        UpdateMoveAndRotation();

        if (_reviveTime > 0.0f)
        {
            _reviveTime -= Time.deltaTime;
        }

        if (_shadow != null)
        {
            if (_charController.isGrounded())
            {
                shadow_Position.y = 0.1f;
                _shadow.position = thisTransform.position + shadow_Position;
            }
            else
            {
                if (NetworkManager.Instance.IsMultiplayerEnabled && IsNetworkSyncEnabled && !IsMine && _currentState != EW_STATE_LIST.STATE_HURT)
                {
                    // for other player, we should raycast them directly to ground, because some network may delay.
                    shadow_Position.y = 0.1f;
                    _shadow.position = thisTransform.position + shadow_Position;
                }
                else if (_useRayCastShadow)
                {
                    // Raycasts straight down up to 30 units against the ground plane layers.
                    RaycastHit hit;
                    if (Physics.Raycast(thisTransform.position, shadow_Position, out hit, 30.0f, EW_CONST.LAYER_PLANE_MASK))
                    {
                        shadow_Position.y = 0.1f;
                        _shadow.position = hit.point + shadow_Position;
                    }
                }
                else
                {
                    _shadow.position = _shadowPosition;
                }
            }
        }

        // Loot and experience are granted from Update once per life, whichever path ended the
        // unit.
        if (!IsAlive)
        {
            if (null != _lootTrigger)
            {
                if (!_drop && null != _attributeList && null != _attributeList.Data)
                {
                    //loot 
                    float lootRate = _attributeList.Data._monsterLootRate;
                    int lootTime = _attributeList.Data._monsterLootTime;
                    int world_loottype = _attributeList.Data._lootType;
                    _lootTrigger.Loot(this._id, world_loottype, lootRate, lootTime);
                    _drop = true;
                }
            }

            //kill monster. add xp after it's dead
            if (!_expIsAdd)
            {
                // Only enemies with attribute data award experience, taken from P_EXP.
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && null != _attributeList && null != _attributeList.Data && null != CombatController.Instance)
                    CombatController.Instance.EnemyDeadAddXp((int)_hit_params[(int)EW_HIT_PARAM.P_EXP]);

                _expIsAdd = true;
            }
        }

        // Counts down toward zero; values may end slightly negative.
        if (_buttonInterval > 0)
        {
            _buttonInterval -= Time.deltaTime;
        }
    }

    /// <summary>
    /// DotManager callback when a DOT starts. A freeze whose total value is 1 or less fully freezes
    /// the unit, stopping animation and flashing it; a larger value only slows. Fire also changes
    /// the shader on the local player's unit.
    /// </summary>
    private void StartDot(EW_HIT_DOT_TYPE_SET dotType, int idx, bool needPlayEffect)
    {
        switch (dotType)
        {
            case EW_HIT_DOT_TYPE_SET.FREEZE:
                {
                    ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE);
                    ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW);
                    if (DotManager.Instance.DotArray[idx].ValueTotal <= 1.0f)
                    {
                        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE);
                        MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotFreezeColor, DotManager.Instance.DotArray[idx].LifeTime);
                        AniViewer.SetAniSpeed(0.0f);
                        _charController.Move(Vector3.zero);
                    }
                    else
                    {
                        SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW);
                    }

                    if (needPlayEffect)
                    {
                        ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                    }                
                }
                break;

            case EW_HIT_DOT_TYPE_SET.FIRE:
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }
                if (IsPlayerSelf)
                {
                    MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_OnFire);
                }
                break;

            case EW_HIT_DOT_TYPE_SET.BLOOD:
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }
                break;

            case EW_HIT_DOT_TYPE_SET.POISON:
                if (needPlayEffect)
                {
                    ParticleManager.Instance.PlayDirectly(DotManager.Instance.DotArray[idx].ParticleID);
                }

                break;
        }

    }

    /// <summary>
    /// DotManager tick: poison, fire and blood deal param1 through ReduceHp unless the unit is
    /// uncountable, fake-dead, idle-locked or sun-buffed, and a lethal tick requests die.
    /// </summary>
    private void UpdateDot(EW_HIT_DOT_TYPE_SET dotType, float param1)
    {
        switch (dotType)
        {
            case EW_HIT_DOT_TYPE_SET.FREEZE:
                break;

            case EW_HIT_DOT_TYPE_SET.POISON:
            case EW_HIT_DOT_TYPE_SET.FIRE:
            case EW_HIT_DOT_TYPE_SET.BLOOD:
                if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) &&
                    !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD) &&
                    !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) &&
                    !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
                {
                    ReduceHp(param1, "dot", false, dotType);
                    if (!CheatManager._disableHitInfo)
                    {
                        Debug.Log("----------------------------------------------------------------------- ");
                        Debug.Log(dotType.ToString() + " dot damage = " + param1);
                        Debug.Log("Dot target = " + this.thisObject.name);
                        Debug.Log("----------------------------------------------------------------------- ");
                    }
                    if (!IsAlive)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DIE);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// DotManager callback when a DOT ends. A full freeze ending sends a living unit to idle, slow
    /// and freeze clear, fire restores the default shader, and the manager slot is freed.
    /// </summary>
    private void EndDot(EW_HIT_DOT_TYPE_SET dotType, int idx)
    {
        if (ParticleManager.Instance != null)
        {
            ParticleManager.Instance.StopParticle(DotManager.Instance.DotArray[idx].ParticleID, 0.3f);
        }
        
        if (DotManager.Instance != null)
        {
            switch (dotType)
            {
                case EW_HIT_DOT_TYPE_SET.FREEZE:
                    if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE) && IsAlive)
                    {
                        _moveSpeed = Vector3.zero;
                        SetNextState(EW_STATE_LIST.STATE_IDLE);
                    }
                    ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW);
                    ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE);

                    if (DotManager.Instance.DotArray[idx].ValueTotal <= 1.0f)
                    {
                        AniViewer.SetAniSpeed(1.0f);
                    }
                    else
                    {
                        AniViewer.SetAniSpeed(1.0f);
                    }
                    break;

                case EW_HIT_DOT_TYPE_SET.FIRE:
                    if (IsPlayerSelf)
                    {
                        if (MaterialManager.Instance != null)
                        {
                            MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_Default);
                        }
                    }
                    break;

                case EW_HIT_DOT_TYPE_SET.POISON:
                    break;

                case EW_HIT_DOT_TYPE_SET.BLOOD:
                    break;
            }
            DotManager.Instance.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Adds a DOT unless idle-lock, sun, uncountable, fake-dead or DOT-immune flags are set, or the
    /// unit is dead. It uses the first free slot, either empty or holding an UNVALID entry, and
    /// refuses when that type is already active.
    /// </summary>
    public void AddDot(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_DOT_IMMUNE))
        {
            return;
        }

        if (IsAlive)
        {
            int emptyID = -1;
            int emptyIdx = 0;
            bool canAdd = true;
            bool findEmptyIndex = false;
            for (int i = 0; i < _dotID.Length; i++)
            {
                if (!findEmptyIndex)
                {
                    if (_dotID[i] < 0 || DotManager.Instance.DotArray[_dotID[i]].DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
                    {
                        emptyIdx = i;
                        emptyID = _dotID[i];
                        findEmptyIndex = true;
                    }
                }

                if (_dotID[i] >= 0 && DotManager.Instance.DotArray[_dotID[i]].DotType == dotType)
                {
                    canAdd = false;
                }
            }

            if (canAdd)
            {
                // p2 and a truncated p1 are handed to the manager, and the slot receives the new
                // manager index.
                DotManager.Instance.AddDot(dotType, p2, (int)p1, this, StartDot, UpdateDot, EndDot, emptyID, out _dotID[emptyIdx]);
            }
        }
    }

    /// <summary>
    /// When this type is already active, it extends the life by the manager's refresh time if still
    /// under p1 and raises the per-time value to p2 divided by p1 if higher; p1 of 4 and p2 of 20
    /// gives 5. Otherwise a new DOT is added.
    /// </summary>
    public void AddAndLengthenDot(EW_HIT_DOT_TYPE_SET dotType, float p1, float p2)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_DOT_IMMUNE))
        {
            return;
        }

        if (IsAlive)
        {
            bool relenth = false;
            for (int i = 0; i < _dotID.Length; i++)
            {
                if (_dotID[i] >= 0 && DotManager.Instance.DotArray[_dotID[i]].DotType == dotType)
                {
                    if (DotManager.Instance.DotArray[_dotID[i]].LifeTime < p1)
                    {
                        DotManager.Instance.DotArray[_dotID[i]].LifeTime += DotManager.Instance.DotRefreshTime;
                    }
                    if (DotManager.Instance.DotArray[_dotID[i]].ValuePerTimes < p2 / p1)
                    {
                        DotManager.Instance.DotArray[_dotID[i]].ValuePerTimes = p2 / p1;
                    }

                    relenth = true;
                    break;
                }
            }

            if (!relenth)
            {
                AddDot(dotType, p1, p2);
            }
        }
    }

    #endregion

    #region hurt and hit

    public void OnHurt(BulletBase bullet, Vector3 pos)
    {
        OnHurt(bullet, pos, bullet._hitType);
    }

    /// <summary>
    /// Credits damage per player, only on the owning side and only from player attackers, by
    /// casting to PlayerWarrior for its _NID.
    /// </summary>
    public virtual void DamageFromWho(float damage, ActionController ac)
    {
        if (IsMine && ac.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            PlayerWarrior playerWarrior = ac as PlayerWarrior;
            _damageFromPlayer[playerWarrior._NID] += damage;
        }
    }

    /// <summary>
    /// HP changes only on the owning side, while every peer flashes the unit. God mode zeroes
    /// damage, and the local player's unit in a tutorial never drops below 2 HP. The flash color is
    /// chosen by critical, DOT type or normal; mechanisms never flash.
    /// </summary>
    public virtual void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_GOD))
        {
            changeValue = 0;
        }

        if (IsMine)
        {
            HitPoint -= changeValue;
        }

        if(TutorialManager.Instance.IsTutorialLevel && 
            IsPlayerSelf)
        {
            if(HitPoint<2)
            {
                HitPoint = 2;
            }
        }

        _killer = killer;
        if (IsPlayerSelf)
        {
            GameManager.Instance.DamageTotal += 1;
        }


        if (ObjectType != EW_OBJECT_TYPE.OBJ_MECHANISM)
        {
            if (isCriticalHit)
            {
                MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtCriticalFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
            }
            else
            {
                if (killer == "dot")
                {
                    switch (ehdt)
                    {
                        case EW_HIT_DOT_TYPE_SET.FREEZE:
                            //do nothing cause freeze has a flash function
                            break;

                        case EW_HIT_DOT_TYPE_SET.POISON:
                            MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotPoisonColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                            break;

                        case EW_HIT_DOT_TYPE_SET.FIRE:
                            MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotFireColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                            break;

                        case EW_HIT_DOT_TYPE_SET.BLOOD:
                            MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtDotBloodColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                            break;

                        default:
                            MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                            break;
                    }
                }
                else
                {
                    MaterialAnimUtil.FlashActor(MaterialManager.Instance, thisObject, GameManager.Instance.LateGameConst.HurtFlashColor, GameManager.Instance.LateGameConst.HurtFlashTime);
                }
            }
        }
    }

    /// <summary>
    /// Bullet hit: ignored under idle-lock, sun, uncountable or fake-dead flags, when dead, or
    /// during revive time.
    /// </summary>
    private void OnHurt(BulletBase bullet, Vector3 pos, EW_HIT_TYPE eht)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD))
        {
            return;
        }

        if (!IsAlive || _reviveTime > 0)
        {
            return;
        }

        // Web and DOT bullets deal no direct damage here; trigger handlers apply their effects.
        if (bullet._isOnWebEffect == false && bullet._isOnDotEffect == false)
        {
            float damage = 0.0f;
            if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) &&
                !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD) &&
                _hurtID != bullet._attackID &&
                bullet.CanHit)
            {
                // Blockable units compute damage only when the block fails, and the bullet is told
                // of a block either way. The block direction points at the bullet's owner while
                // alive, else at the fire point.
                if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CAN_BE_BLOCK))
                {
                    Vector3 bulletDir = bullet.FirePoint - thisTransform.position;
                    if (bullet._owner != null && bullet._owner.IsAlive)
                    {
                        bulletDir = bullet._owner.thisTransform.position - this.thisTransform.position;
                    }
                    if (!Onblock(bullet._attackID, bulletDir, true))
                    {
                        bullet.CountHit(this, AddDot, out damage);
                        ReduceHp(damage, "bullet", false, EW_HIT_DOT_TYPE_SET.UNVALID);
                        if (bullet._owner != null)
                        {
                            DamageFromWho(damage, bullet._owner);
                        }
                        if (!IsAlive)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    bullet.OnBlock();
                }
                else
                {                    
                    // Unblockable bullets go through full hurt handling without the attacker
                    // slow-down.
                    bullet.CountHit(this, AddDot, out damage);                  
                    bullet.HitTimesCurrentFrame = 0;                    
                    CountHurt(damage, bullet._owner, bullet._attackID, bullet._hitEffectTime, eht, false,bullet, false);

                    if (_beHitType != EW_HIT_TYPE.PARRYATT)
                    {
                        BulletBase.PlayHitEffect(bullet, ObjectType, ref pos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Melee hit: computes damage and, if the hit counts, applies it through the full handler.
    /// </summary>
    public void OnHurt(Attacker attacker, Vector3 pos)
    {
        bool canBlock;
        bool isBlock;
        bool isCriticalHit;
        float damage;
        EW_HIT_DAMAGE_TYPE damageType;
        if (CountDamage(attacker, attacker.HitType, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType))
        {
            OnHurt(attacker, pos, attacker.HitType, canBlock, isBlock, isCriticalHit, damage, damageType);
        }
    }

    /// <summary>
    /// Decides whether a hit starts a new reaction. It keeps the current type with no reaction when
    /// immune to NORMAL hits, super-armored, hit by a lower rank (unless current is FORCE_BACK),
    /// hit by a repeated dizzy, down or up, or frozen. Otherwise the new type is used.
    /// </summary>
    private void CountNewHitType(EW_HIT_TYPE eht, out EW_HIT_TYPE newHitType, out bool inHit, EW_HIT_TYPE srcType)
    {
        // mainter the force knock and force flp way
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT) && eht == EW_HIT_TYPE.NORMAL ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR) ||
            eht < _beHitType && srcType != EW_HIT_TYPE.FORCE_BACK ||
            eht == EW_HIT_TYPE.FORCE_DIZZY && srcType == EW_HIT_TYPE.FORCE_DIZZY ||
            eht == EW_HIT_TYPE.FORCE_DOWN && srcType == EW_HIT_TYPE.FORCE_DOWN ||
            eht == EW_HIT_TYPE.FORCE_UP && srcType == EW_HIT_TYPE.FORCE_UP ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
        {
            newHitType = srcType;
            inHit = false;
        }
        else
        {
            // A dead unit's reaction becomes NORMAL unless the hit is FORCE_KNOCK.
            if (!IsAlive)
            {
                if (eht != EW_HIT_TYPE.FORCE_KNOCK || eht == EW_HIT_TYPE.FORCE_UP)
                {
                    eht = EW_HIT_TYPE.NORMAL;
                }
            }
            newHitType = eht;
            inHit = true;
        }
    }

    /// <summary>
    /// Appends to the first empty slot unless the unit is already listed; with all ten taken it is
    /// not added.
    /// </summary>
    private void AddHitBackList(ActionController ac)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] == null)
            {
                _hitBackList[i] = ac;
                break;
            }
            else if (_hitBackList[i] == ac)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes the unit and shifts later entries left, so [A,B,C] without A becomes [B,C].
    /// </summary>
    private void RemoveHitBackList(ActionController ac)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] == ac)
            {
                _hitBackList[i] = null;
                for (int j = i; j < _hitBackList.Length - 1; j++)
                {
                    _hitBackList[j] = _hitBackList[j + 1];
                }
                _hitBackList[_hitBackList.Length - 1] = null;
                break;
            }
        }
    }

    /// <summary>
    /// Moves each living victim by the same displacement and turns it to face against this unit's
    /// facing.
    /// </summary>
    private void UpdateHitBackList(Vector3 movement)
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            if (_hitBackList[i] != null && _hitBackList[i].IsAlive)
            {
                _hitBackList[i]._charController.Move(movement);
                _hitBackList[i].thisTransform.forward = -thisTransform.forward;
            }
        }
    }

    /// <summary>
    /// Skill bump into a blocker stops skill drift. A running enemy that bumps an enemy closer to
    /// the shared target sidesteps: their offset with x and z swapped, so (1,0,0) becomes (0,0,1),
    /// is sent to its AI as a stick press.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (_currentState == EW_STATE_LIST.STATE_SKILL)
        {
            ActionController ac = (ActionController)hit.collider.gameObject.GetComponent(typeof(ActionController));
            if (ac != null && ac._canBlockHitBack)
            {
                _canMoveInskill = false;
            }
        }
        else if (_currentState == EW_STATE_LIST.STATE_RUN && ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
        {
            ActionController ac = (ActionController)hit.collider.gameObject.GetComponent(typeof(ActionController));
            if (ac != null && ac.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && _targetTransform != null)
            {
                Vector3 temp = ac.thisTransform.position - _targetTransform.position;
                temp.y = 0;
                Vector3 tempMe = this.thisTransform.position - _targetTransform.position;
                tempMe.y = 0;

                if (temp.sqrMagnitude < tempMe.sqrMagnitude)
                {
                    tempMe = this.thisTransform.position - ac.thisTransform.position;
                    tempMe.y = 0;
                    float tempZ = tempMe.z;
                    tempMe.z = tempMe.x;
                    tempMe.x = tempZ;
                    tempMe.Normalize();
                    if (_AI)
                    {
                        _AI.CommandEvent(COMMAND_TYPE.STICK_PRESS, tempMe);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Empties every hit-back slot.
    /// </summary>
    public void ClearHitBackList()
    {
        for (int i = 0; i < _hitBackList.Length; i++)
        {
            _hitBackList[i] = null;
        }
    }

    /// <summary>
    /// Records the attack id, so a blocked attack cannot land again, and asks the defence module
    /// whether the block succeeds.
    /// </summary>
    private bool Onblock(int id, Vector3 direction, bool isBullet)
    {
        _hurtID = id;

        return _defenseBase.Onblock(ref direction, isBullet);
    }

    /// <summary>
    /// Applies a landed hit: defence buffers adjust damage, it is credited and subtracted, both
    /// sides gain rage, and the AI gains threat. Poise then decides the reaction: with 100 poise a
    /// NORMAL 30 leaves 70 and no reaction, and a following 80 exceeds 70 and causes hurt at -10.
    /// </summary>
    private void CountHurt(float damage, ActionController ac, int hurtID, float effectTime, EW_HIT_TYPE eht, bool isCriticalHit, object orgObj, bool needDumping)
    {
        BufferEffect.GetBufferNewValue(this, damage, EW_BUFFER_TYPE.DEFENSE, ref damage);
        ConsoleManager.Instance.OutputToConsole((ac != null ? ac.thisObject.name : "bullet") + " damage to " + thisObject.name + " = " + damage, EW_OUTPUT_TYPE.DAMAGE);
        if (ac != null)
        {
            DamageFromWho(damage, ac);
        }
        ReduceHp(damage, ac != null ? ac._id : "bullet", isCriticalHit, EW_HIT_DOT_TYPE_SET.UNVALID);

        if (ac != null)
        {
            ac.EventHitTarget();
        }

        PowerPoint += GameManager.Instance.LateGameConst.MPGetWhenHurt;
        _hurtID = hurtID;

        if (_AI != null && ac != null)
        {
            _AI.SetThreat(damage, ac);
        }
        if (IsAlive && ac != null)
        {
            ac._isHitPlayer = true;
        }

        bool isHit = true;
        // The reaction type is written straight into _beHitType, compared against its own current
        // value.
        CountNewHitType(eht, out _beHitType, out isHit, _beHitType);
        if (isHit)
        {
            // A hit stronger than NORMAL on the local player's unit resets the combo counter.
            if (_beHitType > EW_HIT_TYPE.NORMAL && IsPlayerSelf)
            {
                ComboCounter.Instance.CurrentCount = 0;
            }
            if (_beHitType == EW_HIT_TYPE.FORCE_BACK)
            {
                if ((this.thisObject.tag != "dragon") && (this.thisObject.tag != "crystal"))
                {
                    // Only objects whose runtime type is exactly BulletBase keep the victim on the
                    // bullet's own list; other sources use the attacker's list.
                    if (orgObj.GetType().ToString() == "BulletBase")
                    {
                        BulletBase tempBullet = (BulletBase)orgObj;
                        tempBullet.AddHitBackList(this);
                    }
                    else if (ac != null)
                    {
                        ac.AddHitBackList(this);
                    }
                }
            }

            if (damage < _threshold && eht == EW_HIT_TYPE.NORMAL)
            {
                _threshold -= damage;

                if (!IsAlive && IsMine)
                {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                }
            }
            else
            {
                _threshold -= damage;

                if (_hurtBase != null)
                {
                    if (ac != null)
                    {
                        _hurtBase._hitInfo.AttackTransform = ac.thisTransform;
                    }
                    _hurtBase._hitInfo.SelfHitpoint = HitPoint;
                    _hurtBase._hitInfo.Damage = damage;
                    _hurtBase._hitInfo.ThresHold = _threshold;
                    _hurtBase._hitInfo.BeHitType = _beHitType;
                    if (_beHitType == EW_HIT_TYPE.FORCE_DIZZY)
                    {
                        _hurtBase._dizzyTime = effectTime;
                    }
				}

                // Both branches request hurt on the owning side. Hits at or above _thresholdMax
                // with a launch speed also move a dead unit to the dead layer before launching.
                if (damage < _thresholdMax || _hurtBase == null || _hurtBase._hitInfo.FlySpeedUp <= 0.0f || _beHitType == EW_HIT_TYPE.FORCE_DIZZY || _beHitType == EW_HIT_TYPE.FORCE_DOWN || _beHitType == EW_HIT_TYPE.FORCE_HURT)
                {
                    if (!IsAlive)
                    {
                        if (IsMine)
                        {
                            SetNextState(EW_STATE_LIST.STATE_DIE);
                        }
                    }
                    else
                    {
                        if (IsMine)
                        {
                            SetNextState(EW_STATE_LIST.STATE_HURT);
                        }
                    }
                }
                else
                {
                    if (!IsAlive && IsMine)
                    {
                        thisObject.layer = EW_CONST.LAYER_DIE;
                    }
                    if (IsMine)
                    {
                        SetNextState(EW_STATE_LIST.STATE_HURT);
                    }
                }
            }
        }
        else if (!IsAlive && IsMine)
        {
            SetNextState(EW_STATE_LIST.STATE_DIE);
        }


        // Only melee hits pass needDumping, which slows the attacker's animation for impact feel.
        if (needDumping)
        {
            if (ac.AniViewer && !ac._inGameTimeScale && ac._useDual)
            {
                ac.AniViewer.SlowDownAnimation(GameManager.Instance.LateGameConst.DualDumpingSUp, GameManager.Instance.LateGameConst.DualDumpingSDown, GameManager.Instance.LateGameConst.DualDumpingSMin, GameManager.Instance.LateGameConst.DualDumpingSMinTime);
            }
            else if (ac.AniViewer && !ac._inGameTimeScale && !ac._useDual)
            {
                ac.AniViewer.SlowDownAnimation(GameManager.Instance.LateGameConst.HeavyDumpingSUp, GameManager.Instance.LateGameConst.HeavyDumpingSDown, GameManager.Instance.LateGameConst.HeavyDumpingSMin, GameManager.Instance.LateGameConst.HeavyDumpingSMinTime);
            }
        }

    }

    /// <summary>
    /// Filters hits and computes damage. It refuses when dead, reviving, unspawned, uncountable,
    /// fake-dead or already hit by this attack id. A parry hit strips uncountable and super armor
    /// first, and damage comes from the attacker with its owner's damage set.
    /// </summary>
    private bool CountDamage(Attacker attacker, EW_HIT_TYPE eht, out bool canBlock, out bool isBlock, out bool isCriticalHit, out float damage, out EW_HIT_DAMAGE_TYPE damageType)
    {
        isCriticalHit = false;
        canBlock = false;
        isBlock = false;
        damage = 0;
        damageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
        if (!IsAlive || _reviveTime > 0.0f)
        {
            return false;
        }

        if (!_isSpawned)
        {
            return false;
        }
        
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD) ||
            _hurtID == attacker._attackID)
        {
            return false;
        }

        if (eht == EW_HIT_TYPE.PARRYATT)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR);
        }

        attacker.CountHit(this, attacker.Owner._damageSet, out damage, out isCriticalHit, out damageType);

        return true;
    }

    /// <summary>
    /// Applies a computed melee hit. A ready defence may block it, and a failed block still deals
    /// damage but skips the hurt reaction, while an unblockable hit goes through full hurt handling
    /// and hit effects. An unspawned unit (an enemy a peer's hit reaches before its bind) takes none,
    /// as CountDamage refuses it.
    /// </summary>
    public void OnHurt(Attacker attacker, Vector3 pos, EW_HIT_TYPE eht, bool canBlock, bool isBlock, bool isCriticalHit, float damage, EW_HIT_DAMAGE_TYPE damageType)
    {
        if (!_isSpawned)
        {
            return;
        }
        if (_defenseBase != null && _defenseBase.CanBlock())
        {
            canBlock = true;
            isBlock = Onblock(attacker._attackID, (attacker.Owner.thisTransform.position - thisTransform.position), false);
        }

        if (canBlock)
        {
            if (!isBlock)
            {
                attacker.HitPlayer(this, AddDot);
                ReduceHp(damage, attacker.Owner._id, isCriticalHit,EW_HIT_DOT_TYPE_SET.UNVALID);
                DamageFromWho(damage, attacker.Owner);

                if (!IsAlive)
                {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                }
            }
            else
            {
                _defenseBase.BlockTarget(attacker, eht);
            }
        }
        else
        {
            attacker.HitPlayer(this, AddDot);

            CountHurt(damage, attacker.Owner, attacker._attackID, attacker._hitEffectTime, eht, isCriticalHit, attacker.Owner, true);

            // we move playhit effect to hit reply,because, the atktime is a new bone effect indicate the attack time.When hit happen ,the hit def will appear
            if (_beHitType != EW_HIT_TYPE.PARRYATT)
            {
                // Ids containing Dragon_crystal play only the hit sound, not the visual effect.
                if (_id.Contains("Dragon_crystal"))
                {
                    attacker.PlayHitSFX(isCriticalHit);
                }
                else
                {
                    attacker.PlayHitEffect(this.ObjectType, ref pos, isCriticalHit,damageType);
                }
            }
        }
    }

    public virtual void OnMechanismCure(float curePoint)
    {
        OnCure(curePoint);
    }

    /// <summary>
    /// Adds HP without a cap; the HitPoint setter updates the bar.
    /// </summary>
    public virtual void OnCure(float curePoint)
    {
        HitPoint += curePoint;
    }

    public virtual void OnPowerFull(float point)
    {
        PowerPoint += point;
    }

    /// <summary>
    /// Gives the attacker rage on landing a hit, plus the combo bonus, except in skill, defence and
    /// charge; a dash hit also marks the dash module.
    /// </summary>
    public void EventHitTarget()
    {
        if (_currentState != EW_STATE_LIST.STATE_SKILL &&
            _currentState != EW_STATE_LIST.STATE_DEFENCE &&
            _currentState != EW_STATE_LIST.STATE_CHARGE)
        {
            PowerPoint += GameManager.Instance.LateGameConst.MPGetWhenAttack + ComboCounter.Instance.CurrentPowerPointIncrease;
        }


        if (_currentState == EW_STATE_LIST.STATE_DASH)
        {
            _dashBase._isHitTarget = true;
        }
    }

    /// <summary>
    /// Area hit entry. In synced play with a locally owned attacker, damage is computed here and
    /// sent to all peers as an RPC naming the attacker's view and weapon index, without applying it
    /// directly; otherwise it is applied locally.
    /// </summary>
    public void OnHurtRegion(Attacker attacker, EW_HIT_TYPE eht)
    {
        if (eht == EW_HIT_TYPE.PARRYATT)
        {
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE);
        }


        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE) ||
            HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD))
        {
            return;
        }

        bool canBlock;
        bool isBlock;
        bool isCriticalHit;
        float damage;
        EW_HIT_DAMAGE_TYPE damageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;

        bool canSendHitMsg = false;
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYNC_ARROW) && attacker.Owner.IsNetworkSyncEnabled && IsNetworkSyncEnabled && attacker.Owner.IsMine)
        {
            int weaponIndex = 0;
            // The weapon index lets peers find the same attacker; an unknown weapon falls back to
            // 0.
            for (int i = 0; i < attacker.Owner._currentWeapon.Count; i++)
            {
                if (attacker == attacker.Owner._currentWeapon[i])
                {
                    weaponIndex = i;
                    break;
                }
            }

            canSendHitMsg = CountDamage(attacker, eht, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType);
            if (!canSendHitMsg)
            {
                return;
            }

            // we tell only the _mine player's network controller
            if (NetworkManager.Instance.IsPhotonEnabled)
            {
                PhotonViewID viewId = attacker.Owner.Networkcontroller._thisPhotonViewRPC.viewID;
                this.SendRPC("OnRPCHurtPhoton", RPCMode.All, viewId, thisTransform.position, damage, (int)eht, weaponIndex,isCriticalHit,(int)damageType);
            }
            else
            {
                NetworkViewID viewId = attacker.Owner.Networkcontroller._thisNetworkViewRPC.viewID;
                this.SendRPC("OnRPCHurtUnity", RPCMode.All, viewId, thisTransform.position, damage, (int)eht, weaponIndex, isCriticalHit, (int)damageType);
            }
            return;
        }

        //static solution
        canSendHitMsg = CountDamage(attacker, eht, out canBlock, out isBlock, out isCriticalHit, out damage, out damageType);
        // Local path: compute, then apply at this unit's own position.
        if (canSendHitMsg)
            OnHurt(attacker, this.thisTransform.position, eht, canBlock, isBlock, isCriticalHit, damage, damageType);
    }

    public void OnHurtRegion(Attacker attacker)
    {
        OnHurtRegion(attacker, EW_HIT_TYPE.NORMAL);
    }

    public void OnHurtRegion(BulletBase bullet, EW_HIT_TYPE eht)
    {
        OnHurt(bullet, thisTransform.position, eht);
    }

    public void OnHurtRegion(BulletBase bullet)
    {
        OnHurtRegion(bullet, EW_HIT_TYPE.NORMAL);
    }

    /// <summary>
    /// Leaving a web while running starts the web slowdown timer. Leaving a FORCE_BACK attacker or
    /// bullet releases the unit from its hit-back list, and leaving a web bullet ends the slowdown
    /// unless slowed or frozen.
    /// </summary>
    private void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject.layer == EW_CONST.LAYER_WEB && _currentState == EW_STATE_LIST.STATE_RUN)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
        }
        else
        {
            MessageReciever tempMR = (MessageReciever)collision.gameObject.GetComponent(typeof(MessageReciever));
            if (tempMR == null)
            {
                return;
            }
            if (tempMR.parent != null && tempMR.parent.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
            {
                if (this._currentState == EW_STATE_LIST.STATE_HURT && this._beHitType == EW_HIT_TYPE.FORCE_BACK)
                {
                    Attacker attacker = tempMR.parent;
                    if (attacker.HitType == EW_HIT_TYPE.FORCE_BACK)
                    {
                        attacker.Owner.RemoveHitBackList(this);
                    }
                }

            }
            else if (tempMR._bParent != null && tempMR._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
            {
                BulletBase bullet = tempMR._bParent;
                if (bullet._hitType == EW_HIT_TYPE.FORCE_BACK)
                {
                    bullet.RemoveHitBackList(this);
                }
                if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
                {
                    if (!HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SLOW) && !HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_FREEZE))
                    {
                        _runSpeedScale = 1;
                    }
                    _inWebTime = 0;

                }
            }
        }
    }



    /// <summary>
    /// Staying in a web renews the slowdown, and DOT bullets keep adding or lengthening their DOT
    /// while overlapping.
    /// </summary>
    private void OnTriggerStay(Collider collision)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
        {
            return;
        }

        if (collision.gameObject.layer == EW_CONST.LAYER_WEB && _currentState == EW_STATE_LIST.STATE_RUN)
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
        }
        else
        {
            MessageReciever tempMR = (MessageReciever)collision.gameObject.GetComponent(typeof(MessageReciever));
            if (tempMR == null)
            {
                return;
            }
            if (tempMR._bParent != null && tempMR._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
            {
                BulletBase bullet = tempMR._bParent;
                if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
                {
                    _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
                    _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
                }
                if (bullet._isOnDotEffect)
                {
                    AddAndLengthenDot(bullet._dotType, bullet._dotTime, bullet._dotValueTotal);
                }
            }
        }
    }

    /// <summary>
    /// Contact entry for weapons and bullets. Synced weapon hits from a local owner are computed
    /// and broadcast as RPCs; other weapon hits and bullets are applied here. Web bullets only
    /// slow.
    /// </summary>
    private void OnTriggerEnter(Collider collision)
    {
        if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE) || HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IS_SPEED_PLUS_SUN))
        {
            return;
        }

        if ((collision.gameObject.layer == EW_CONST.LAYER_WEB) && (_currentState == EW_STATE_LIST.STATE_RUN))
        {
            _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
            _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
        }
        else
        {
            MessageReciever tempMR = (MessageReciever)collision.gameObject.GetComponent(typeof(MessageReciever));
            if (tempMR == null)
            {
                return;
            }
            if (tempMR.parent != null && tempMR.parent.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
            {
                Attacker attacker = tempMR.parent;
                Vector3 hitPos = this.thisTransform.position;
                //static solution/dynamic solution
                if (HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYNC_ARROW) && attacker.Owner.IsNetworkSyncEnabled)
                {
                    // Only the attacker's owner computes the hit, so every peer applies each hit
                    // once through the RPC.
                    if (IsNetworkSyncEnabled && attacker.Owner.IsMine)
                    {

                        int weaponIndex = 0;
                        for (int i = 0; i < attacker.Owner._currentWeapon.Count; i++)
                        {
                            if (attacker == attacker.Owner._currentWeapon[i])
                            {
                                weaponIndex = i;
                                break;
                            }
                        }

                        EW_HIT_TYPE temp = attacker.HitType;
                        bool canBlock;
                        bool isBlock;
                        bool isCriticalHit;
                        float damage;
                        EW_HIT_DAMAGE_TYPE tempDamageType = EW_HIT_DAMAGE_TYPE.PHYSICAL;
                        bool canHurt = false;

                        canHurt =  CountDamage(attacker, temp, out canBlock, out isBlock, out isCriticalHit, out damage, out tempDamageType);

                        // we tell only the _mine player's network controller
                        if (canHurt)
                        {
                            if (NetworkManager.Instance.IsPhotonEnabled)
                            {
                                PhotonViewID viewId = attacker.Owner.Networkcontroller._thisPhotonViewRPC.viewID;
                                this.SendRPC("OnRPCHurtPhoton", RPCMode.All, viewId, hitPos, damage, (int)temp, weaponIndex, isCriticalHit, (int)tempDamageType);
                            }
                            else
                            {
                                NetworkViewID viewId = attacker.Owner.Networkcontroller._thisNetworkViewRPC.viewID;
                                this.SendRPC("OnRPCHurtUnity", RPCMode.All, viewId, hitPos, damage, (int)temp, weaponIndex, isCriticalHit, (int)tempDamageType);
                            }
                        }
                    }


                }
                else
                {

                    //maponly
                    if (ObjectType == EW_OBJECT_TYPE.OBJ_MECHANISM)
                    {
                        // A mechanism being hit resets the attacker owner's damage scale to 1
                        // before damage is computed.
                        attacker.Owner.Hit_Params[(int)EW_HIT_PARAM.P_DAMAGE_SCALE] = 1;

                    }
                    OnHurt(attacker, hitPos);
                }

            }
            else if (tempMR._bParent != null && tempMR._bParent.ObjectType == EW_OBJECT_TYPE.OBJ_BULLET)
            {
                BulletBase bullet = tempMR._bParent;
                if (bullet._isOnWebEffect && _currentState == EW_STATE_LIST.STATE_RUN)
                {
                    _runSpeedScale = GameManager.Instance.LateGameConst.InWebSpeed;
                    _inWebTime = GameManager.Instance.LateGameConst.InWebTime;
                }
                else
                {
                    Vector3 hitPos = this.thisTransform.position;
                    OnHurt(bullet, hitPos);
                }
            }
        }
    }

    #endregion

    #region equipt

    /// <summary>
    /// Sets the render queue on every material of every renderer below the model.
    /// </summary>
    protected void SetRenderQueue(Transform model, int renderQueue)
    {
        Transform[] trans = model.GetComponentsInChildren<Transform>();
        for (int j = 0; j < trans.Length; j++)
        {
            if (trans[j].gameObject.renderer != null)
            {
                for (int i = 0; i < trans[j].gameObject.renderer.materials.Length; i++)
                {
                    trans[j].gameObject.renderer.materials[i].renderQueue = renderQueue;
                }
            }
        }
    }

    /// <summary>
    /// Clones a prefab into its slot, or empties the slot when the prefab is null.
    /// </summary>
    protected virtual void InitEquip(GameObject prototype, EW_EQUIP_TYPE equipPart)
    {
        if (prototype != null)
        {
            _equiptInstance[(int)equipPart] = GameObject.Instantiate(prototype) as GameObject;
        }
        else
        {
            _equiptInstance[(int)equipPart] = null;
        }
    }

    /// <summary>
    /// Needs exactly one id per equipment slot, otherwise nothing is equipped; instances come from
    /// the player profile at the given weapon level.
    /// </summary>
    public void EquipAllIds(string[] equipmentIds, int weaponLv)
    {
        int equipNum = (int)EW_EQUIP_TYPE.EW_EQUIP_MAX;
        if (equipmentIds == null || equipmentIds.Length != equipNum)
        {
            return;
        }
        GameObject[] equipments = new GameObject[equipNum];
        GameManager.Instance.PlayerProfile.GetEquipmentInstanceWithIds(equipments, equipmentIds, weaponLv);
        EquipAllIntance(equipments);
    }

    /// <summary>
    /// Uses the given instances as they are, without cloning, and equips weapon set 0.
    /// </summary>
    public void EquipAllIntance(GameObject[] equipments)
    {
        for (int i = 0; i < (int)EW_EQUIP_TYPE.EW_EQUIP_MAX; i++)
        {

            InitEquipInstance(equipments[i], (EW_EQUIP_TYPE)i);

        }

        GetEquipLogic(ref _equiptInstance, 0);
        EquitWeaponAndArmorModule();
    }



    protected void InitEquipInstance(GameObject prototype, EW_EQUIP_TYPE equipPart)
    {
        if (prototype != null)
        {
            _equiptInstance[(int)equipPart] = prototype;
        }
        else
        {
            _equiptInstance[(int)equipPart] = null;
        }
    }

    protected virtual void DestoryEquips(GameObject[] equipList)
    {

    }

    protected virtual void ForecUpdateAllEquipsAndData(GameObject[] equipments)
    {

    }

    /// <summary>
    /// Instantiates the inspector equipment for units that are not players and attaches it with
    /// weapon set 0 active.
    /// </summary>
    protected virtual void InitEquips()
    {
        InitEquip(_helm, EW_EQUIP_TYPE.HELM);
        InitEquip(_breast, EW_EQUIP_TYPE.BREAST);
        InitEquip(_shoulder, EW_EQUIP_TYPE.SHOUDER);
        InitEquip(_arm, EW_EQUIP_TYPE.ARM);
        InitEquip(_leg, EW_EQUIP_TYPE.LEG);

        InitEquip(_weapon11, EW_EQUIP_TYPE.WEAPON_1_1);
        InitEquip(_weapon12, EW_EQUIP_TYPE.WEAPON_1_2);
        InitEquip(_weapon21, EW_EQUIP_TYPE.WEAPON_2_1);
        InitEquip(_weapon22, EW_EQUIP_TYPE.WEAPON_2_2);
        InitEquip(_weaponSp, EW_EQUIP_TYPE.WEAPON_SP);

        GetEquipLogic(ref _equiptInstance, 0);
        EquitWeaponAndArmorModule();
    }

    public void LevelUpTo(int level)
    {
    }

    /// <summary>
    /// Activates equipment for weapon set 0 or 1, deactivating the other set's two weapon slots,
    /// and caches the IObjectEW of each active piece. Skipped slots keep their earlier _equip
    /// entry.
    /// </summary>
    protected void GetEquipLogic(ref GameObject[] equipInstances, int currentWeaponSet)
    {
        if (!IsMine)
        {
            Debug.Log("GetEquipLogic.......");
        }
        for (int i = 0; i < _equip.Length; i++)
        {
            if (equipInstances[i] != null)
            {
                if (currentWeaponSet == 1)
                {
                    if (i == (int)EW_EQUIP_TYPE.WEAPON_1_1 || i == (int)EW_EQUIP_TYPE.WEAPON_1_2)
                    {
                        equipInstances[i].active = false;
                        continue;
                    }
                }
                if (currentWeaponSet == 0)
                {
                    if (i == (int)EW_EQUIP_TYPE.WEAPON_2_1 || i == (int)EW_EQUIP_TYPE.WEAPON_2_2)
                    {
                        equipInstances[i].active = false;
                        continue;
                    }
                }
                equipInstances[i].active = true;
                _equip[i] = equipInstances[i].GetComponent<IObjectEW>();
            }
        }
    }

    /// <summary>
    /// Attaches every active equipment instance. Weapons become owned Attackers added to
    /// _currentWeapon with collision off; the first main weapon mounts on node_left_weapon and a
    /// second is demoted to secondary on node_right_weapon. Other models go to the nodes named in
    /// their EquipList, and trail arrays are then built in parallel.
    /// </summary>
    protected virtual void EquitWeaponAndArmorModule()
    {
        bool equipMainWeapon = false;
        for (int i = 0; i < (int)EW_EQUIP_TYPE.EW_EQUIP_MAX; i++)
        {
            if (_equiptInstance[i] != null && _equiptInstance[i].active == true)
            {
                _equip[i] = _equiptInstance[i].GetComponent<IObjectEW>();
                if (_equip[i] != null && _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                {
                    string nodeName = string.Empty;
                    Attacker attacker = _equip[i] as Attacker;
                    attacker.Owner = this;
                    _currentWeapon.Add(attacker);
                    attacker._hitObject.layer = _attackNoneLayer;
                    switch (attacker.WeaponType)
                    {
                        case EW_WEAPON_TYPE.WEAPON_MAIN:
                            if (!equipMainWeapon)
                            {
                                equipMainWeapon = true;
                                nodeName = "node_left_weapon";
                            }
                            else
                            {
                                nodeName = "node_right_weapon";
                                attacker.WeaponType = EW_WEAPON_TYPE.WEAPON_SECONDARY;
                            }
                            break;

                        case EW_WEAPON_TYPE.WEAPON_SECONDARY:
                            break;

                        case EW_WEAPON_TYPE.HEAD:
                            break;

                        case EW_WEAPON_TYPE.SHOULDER_LEFT:
                            break;

                        case EW_WEAPON_TYPE.SHOULDER_RIGHT:
                            break;

                    }

                    EquipList tempEL = _equiptInstance[i].GetComponent<EquipList>();
                    if (tempEL != null && tempEL._modelList != null)
                    {
                        attacker.ModelList = tempEL._modelList;
                        for (int j = 0; j < tempEL._modelList.Length; j++)
                        {
                            if (tempEL._modelList[j]._name.Length > 0 && tempEL._modelList[j]._model != null)
                            {
                                if (nodeName.Length != 0)
                                {
                                    //avoid the secondary has no node in weapon.
                                    tempEL._modelList[j]._model.transform.parent = Utils.GetNode(nodeName, thisObject).transform;

                                }
                                else
                                {
                                    tempEL._modelList[j]._model.transform.parent = Utils.GetNode(tempEL._modelList[j]._name, thisObject).transform;
                                }
                                tempEL._modelList[j]._model.transform.localPosition = Vector3.zero;
                                tempEL._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                // Each model takes its new parent's local scale.
                                tempEL._modelList[j]._model.transform.localScale = tempEL._modelList[j]._model.transform.parent.localScale;
                            }
                        }

                    }
                }
                else
                {
                    EquipList tempEL = _equiptInstance[i].GetComponent<EquipList>();
                    if (tempEL != null && tempEL._modelList != null)
                    {
                        for (int j = 0; j < tempEL._modelList.Length; j++)
                        {
                            if (tempEL._modelList[j]._name.Length > 0 && tempEL._modelList[j]._model != null)
                            {
                                tempEL._modelList[j]._model.transform.parent = Utils.GetNode(tempEL._modelList[j]._name, thisObject).transform;
                                tempEL._modelList[j]._model.transform.localPosition = Vector3.zero;
                                tempEL._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                tempEL._modelList[j]._model.transform.localScale = tempEL._modelList[j]._model.transform.parent.localScale;
                            }
                        }
                    }
                }
                // The equipment root itself sits at the unit's origin, and its materials use
                // render queue 2000.
                _equiptInstance[i].transform.parent = thisTransform;
                _equiptInstance[i].transform.localPosition = Vector3.zero;
                SetRenderQueue(_equiptInstance[i].transform, 2000);
            }
            else if (_equiptInstance[i] != null && _equiptInstance[i].active == false)
            {
                // Inactive pieces are still parented to the unit so they move and get destroyed
                // with it.
                _equiptInstance[i].transform.parent = thisTransform;
            }
        }

        // With trail effects off, both trail arrays stay null-filled and any BladeSlide under a
        // weapon's hit object is destroyed.
        if (BladeSlide.isEffectOn)
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            _pawTrail = new PawSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                _weaponTrail[i] = (_currentWeapon[i] as Attacker)._weaponTrail;
                _pawTrail[i] = (_currentWeapon[i] as Attacker)._pawTrail;
            }
        }
        else
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            _pawTrail = new PawSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {

                _weaponTrail[i] = null;
                _pawTrail[i] = null;
            }
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                Attacker attacker = _currentWeapon[i] as Attacker;
                attacker._weaponTrail = null;
                BladeSlide weaponTrailTemp = attacker._hitObject.GetComponentInChildren<BladeSlide>();
                if (weaponTrailTemp != null)
                {
                    Destroy(weaponTrailTemp);
                }
            }

        }
    }

    /// <summary>
    /// Adds each active piece's stats into _hit_params, with weapons and armor going through
    /// AddToTarget. Weapons other than head and secondary get a quarter of the main weapon's base
    /// value. Then rage is set to the player maximum and _charInfo is rebuilt.
    /// </summary>
    protected virtual void EquitWeaponAndArmorData()
    {
        for (int i = 0; i < (int)EW_EQUIP_TYPE.EW_EQUIP_MAX; i++)
        {
            if (_equip[i] != null && _equiptInstance[i] != null && _equiptInstance[i].active == true)
            {
                if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                {
                    float temp = 0;
                    Attacker attack = _equip[i] as Attacker;
                    attack._hitObject.layer = _attackNoneLayer;
                    attack.AddToTarget(ref _hit_params, ref temp);
                    if (attack.WeaponType != EW_WEAPON_TYPE.HEAD && attack.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
                    {
                        attack.BaseValue = ((Attacker)_currentWeapon[0]).BaseValue / 4.0f;
                    }
                }
                else if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ARMOR)
                {
                    Defender defend = _equip[i] as Defender;
                    defend.AddToTarget(ref _hit_params, ref _baseDefence);
                }
            }
        }

        _hit_params[(int)EW_HIT_PARAM.P_RAGE] = GameManager.Instance.LateGameConst.MPMaxForPlayer;
        //add dynamic param
        _charInfo._totalHp = _hit_params[(int)EW_HIT_PARAM.P_HP];
        _charInfo._totalRage = _hit_params[(int)EW_HIT_PARAM.P_RAGE];
        _charInfo._damagePerHit = 0;
        _charInfo._armor = 0;
        // Damage and defence are summed over matching index pairs from the two constant sets.
        for (int i = 0; i < EW_CONST.EW_HIT_DAMAGE_SET.Length; i++)
        {
            int damageIdx = (int)(EW_CONST.EW_HIT_DAMAGE_SET[i]);
            int defenceIdx = (int)(EW_CONST.EW_HIT_DEFENCE_SET[i]);

            _charInfo._damagePerHit += Hit_Params[damageIdx];
            _charInfo._armor += Hit_Params[defenceIdx];
        }
        // Critical values are stored as fractions, so 0.15 shows as 15 percent.
        _charInfo._criticalChance = _hit_params[(int)EW_HIT_PARAM.P_CRITICAL] * 100.0f;
        _charInfo._criticalDamage = _hit_params[(int)EW_HIT_PARAM.P_CRITICAL_DAMAGE] * 100.0f;

        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("total hp = " + _charInfo._totalHp.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total rage = " + _charInfo._totalRage.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total damage = " + _charInfo._damagePerHit.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total armor = " + _charInfo._armor.ToString(), EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total critical chance = " + _charInfo._criticalChance.ToString() + "%", EW_OUTPUT_TYPE.DAMAGE);
            ConsoleManager.Instance.OutputToConsole("total critical damage = " + _charInfo._criticalDamage.ToString() + "%", EW_OUTPUT_TYPE.DAMAGE);
        }
    }

    #endregion

    #region fire bullet related

    /// <summary>
    /// Animation event for bullets. Defence and charge fire through their modules; a FIRE_BULLET
    /// event with a non-negative index fires that entry from the first attack's bullet array.
    /// Emitter entries fire the emitter's bullet with the emitter's interval copied onto the entry.
    /// </summary>
    protected void FireBullet(int param, EW_ANI_EVENT_TYPE eventType, int eventParam)
    {
        if (_currentState == EW_STATE_LIST.STATE_DEFENCE)
        {
            _defenseBase.FireBullet();
        }

        if (_currentState == EW_STATE_LIST.STATE_CHARGE)
        {
            _chargeBase.FireBullet();
        }
        else if ((eventType == EW_ANI_EVENT_TYPE.FIRE_BULLET) && (eventParam > -1))
        {
            BulletArray bulletArray = _allAttack[0]._bulletArray;
            BulletInfo currentBulletInfo = bulletArray._bulletInfo[eventParam];
            bool currentBulletIsEmitter = currentBulletInfo._isEmitter;
            if (currentBulletIsEmitter)
            {
                BulletEmitterInfo currentBulletEmitterInfo = bulletArray._emitterInfo[currentBulletInfo._emitterIndex];
                int currentBulletIndex = currentBulletEmitterInfo._bulletIdx;
                BulletInfo currentBulletForEmitter = bulletArray._bulletInfo[currentBulletIndex];
                currentBulletInfo._fireIntervalMS = currentBulletEmitterInfo._fireIntervalMS;

                BulletBase.FireBullet(this, currentBulletForEmitter, currentBulletInfo);
            }
            else
            {
                BulletBase.FireBullet(this, currentBulletInfo, null);
            }
        }
    }

    #endregion

    #region found nice effect

    /// <summary>
    /// Removes the unit at once, without death animation, unless state changes are already locked,
    /// and returns false in that case.
    /// </summary>
    public bool KillSelf()
    {
        if (!_lockStateChange)
        {
            this.StopAllCoroutines();
            AniViewer.ResetAllInterface();
            if (_AI)
            {
                _AI.Reset();
            }
            DestroySelf();
            _lockStateChange = true;
            _currentState = EW_STATE_LIST.STATE_DESTORY;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts combo hits for the local player's unit and keeps the game's highest combo.
    /// </summary>
    public void AddComboCount()
    {
        if (IsPlayerSelf)
        {
            ComboCounter.Instance.CurrentCount++;
            if (ComboCounter.Instance.CurrentCount > GameManager.Instance.MaxComboHit)
            {
                GameManager.Instance.MaxComboHit = ComboCounter.Instance.CurrentCount;
            }
        }
    }

    #endregion
    /// <summary>
    /// Moves the models of the weapon with type ewt onto the cached node at nodeIdx and returns the
    /// models' previous parent. Node transforms are looked up by name on the first call.
    /// </summary>
    public Transform ActiveWeapon(EW_WEAPON_TYPE ewt, int nodeIdx)
    {
        Transform retTransform = null;

        if (_nodeArrayName != null && _nodeArrayName.Length > 0 && _nodeArray == null)
        {
            _nodeArray = new Transform[_nodeArrayName.Length];

            for (int i = 0; i < _nodeArrayName.Length; i++) // search node by string name first time invoke.
            {
                _nodeArray[i] = Utils.GetNode(_nodeArrayName[i], thisObject).transform;
            }
        }


        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = (_currentWeapon[i] as Attacker);
            if (attacker.WeaponType == ewt)
            {
                EquipList el = attacker.thisObject.GetComponent<EquipList>();

                if (nodeIdx < _nodeArray.Length)
                {
                    retTransform = SetWeaponNode(el, _nodeArray[nodeIdx]);
                    break;
                }
            }
        }


        if (_orgTransform == null)
        {
            _orgTransform = retTransform;
            _changeWeaponType = ewt;
        }

        return retTransform;
    }

    public Transform SetWeaponNode(EW_WEAPON_TYPE ewt, Transform node)
    {
        Transform retTransform = null;
        for (int i = 0; i < _currentWeapon.Count; i++)
        {
            Attacker attacker = (_currentWeapon[i] as Attacker);
            if (attacker.WeaponType == ewt)
            {
                EquipList el = attacker.thisObject.GetComponent<EquipList>();
                retTransform = SetWeaponNode(el, node);
                break;
            }
        }
        return retTransform;
    }

    /// <summary>
    /// Moves every named model of the equipment to node, resetting position and rotation and
    /// copying the node's scale, and returns the first model's previous parent so it can be put
    /// back later.
    /// </summary>
    public Transform SetWeaponNode(EquipList el, Transform node)
    {
        Transform retTransform = null;
        for (int j = 0; j < el._modelList.Length; j++)//for some weapon has 2 models.
        {
            if (el._modelList[j]._name.Length > 0 && el._modelList[j]._model != null)
            {
                if (retTransform == null)
                {
                    retTransform = el._modelList[j]._model.transform.parent;
                }
                el._modelList[j]._model.transform.parent = node;

                el._modelList[j]._model.transform.localPosition = Vector3.zero;
                el._modelList[j]._model.transform.localRotation = Quaternion.identity;
                el._modelList[j]._model.transform.localScale = node.localScale;

            }
        }
        return retTransform;
    }

    /// <summary>
    /// Camera animations never run for units owned by another peer in multiplayer; during charge
    /// the charge module decides.
    /// </summary>
    public bool IsSetCameraAniEnabled(int param)
    {
        if ((GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay) && (IsNetworkSyncEnabled) && 
            (!IsMine))
        {
            return false;
        }
        else
        {
            if ((CurrentState == (int)EW_STATE_LIST.STATE_CHARGE)&&
                (_chargeBase!=null))
            {
                return _chargeBase.IsSetCameraAniEnabled(param);
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rolls the shared random pool with this unit's seed; a chance of 0.3 succeeds when the drawn
    /// value is below 0.3. A chance of 0 or a missing pool gives false.
    /// </summary>
    public bool CanHaveDotEffect(float dotChance)
    {
        if (dotChance > 0 && CombatController.Instance._bulletRndPool != null && dotChance > CombatController.Instance._bulletRndPool.Next(ref _bulletRandSeed))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Plays a named particle locally, and an owned synced unit also tells other peers through an
    /// RPC.
    /// </summary>
    public void PlayEffect(string effectName)
    {
        if (this.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_SYNC_ARROW))
        {
            if (this.IsMine)
            {
                this.SendRPC("OnRPCPlayEffect", RPCMode.Others, effectName);
            }
        }
        this.AniViewer._particleListArray.PlayParticle(effectName);
    }

    /// <summary>
    /// Units this peer does not own are marked remote before Initialize, which then zeroes their
    /// gravity.
    /// </summary>
    public override void OnNetworkInstance()
    {
        if (!IsMine)
        {
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE);
        }

        Initialize();
    }
}
