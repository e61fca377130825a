/*
 * Enemy brain that drives its unit the way a player would: it sends stick and button commands
 * (CommandEvent, through the KeyPress and StickPress delegates the unit connects to ButtonAction
 * and StickAction). The unit's state loops call it: in idle it waits a hold time and then heads
 * for its target; in run it chases until GetRightDistance finds an attack for the distance, then
 * stops and presses attack (or skill 1 for the skill) when AiManager grants an attack ticket; in
 * attack it turns toward the target while asked to; after an attack or a hurt GetNextState picks
 * what follows. The target is the unit with most threat in its THREAT_ACTOR table, seeded with
 * the players on spawn. ArcherAI and DragonAI override the steps.
 */
using System;
using UnityEngine;

public class AI : MonoBehaviour
{
    [HideInInspector]
    public ActionController _owner;

    // Attacks without a ticket; AiManager lets such modules through.
    public bool _ignoreTicket;

    public float _holdTimeInIdleMin = 1.0f;
    public float _holdTimeInIdleMax = 2.0f;
    public float _holdTimeInRun = 1.0f;
    public float _holdTimeInRunRandomMin = 1.0f;
    public float _holdTimeInRunRandomMax = 2.0f;
    // Seconds an attack keeps turning toward the target after BeginToRotateToTarget.
    public float _rotateTime = 0.3f;
    // Turning speed in degrees per second.
    public float _angleSpeed = 360.0f;
    public float _runInnerRaduis = 2.0f;
    public float _runOuterRaduis = 4.0f;
    public float _attackSafeDistance;
    // Whether GetNextState may choose special follow-ups (taunt, circling, tired).
    public bool _hasSpecialAction;
    // Cumulative weights of the special follow-ups.
    public int[] _specialActionWeight;

    protected float _holdTimeInIdle;
    protected float _holdTimeInRunRandom;
    protected float _attackSafeDistanceSqrt;
    protected bool _inAttackPre;
    protected bool _inRotate;

    protected THREAT_ACTOR _threadManager;
    // Chance weight of each attack module, index for index with the unit's attacks.
    protected int[] _attackWeightArray;
    protected AttackBase[] _attackModules;
    protected SkillBase _skillModule;
    // Attack used when the target stands closer than every attack's range.
    protected int _minAttackID = -1;
    protected float _minAttackDistance;

    private Transform _thisTransform;
    private bool _seekEveryFrame;

    public Action<bool, ButtonInput.BUTTONID> KeyPress;
    public Action<bool, Vector3> StickPress;

    public Transform ThisTransform
    {
        get { return _thisTransform; }
        set { _thisTransform = value; }
    }

    public ActionController TargetActor
    {
        get { return _threadManager != null ? _threadManager.TargetActor : null; }
    }

    public Transform TargetTransform
    {
        get
        {
            ActionController target = TargetActor;
            return target != null ? target.thisTransform : null;
        }
    }

    public bool SeekEveryFrame
    {
        get { return _seekEveryFrame; }
        set { _seekEveryFrame = value; }
    }

    public virtual void Awake()
    {
        // The AI sits on a child of the unit it drives.
        ThisTransform = transform.parent != null ? transform.parent : transform;
        _threadManager = new THREAT_ACTOR();
        _attackSafeDistanceSqrt = _attackSafeDistance * _attackSafeDistance;
    }

    public void ConnectFuntion<T>(ref T target, T func) where T : Delegate
    {
        target = (T)Delegate.Combine(Delegate.Remove(target, func), func);
    }

    public void CommandEvent(COMMAND_TYPE type, Vector3 direction)
    {
        if (StickPress == null)
        {
            return;
        }
        if (type == COMMAND_TYPE.STICK_PRESS)
        {
            StickPress(true, direction);
        }
        else if (type == COMMAND_TYPE.STICK_RELEASE)
        {
            StickPress(false, direction);
        }
    }

    public void CommandEvent(COMMAND_TYPE type, ButtonInput.BUTTONID button)
    {
        if (type == COMMAND_TYPE.KEY_PRESS && KeyPress != null)
        {
            KeyPress(true, button);
        }
    }

    #region threat

    /// <summary>
    /// Starts a fresh table holding every living player, so a new unit has a target at once.
    /// </summary>
    public void InitThreadManager()
    {
        if (_threadManager == null)
        {
            _threadManager = new THREAT_ACTOR();
        }
        _threadManager.Reset();
        if (CombatController.Instance != null && CombatController.Instance.PlayerControllers != null)
        {
            foreach (ActionController player in CombatController.Instance.PlayerControllers)
            {
                if (player != null && player.IsAlive)
                {
                    _threadManager.SetThreat(0.0f, player);
                }
            }
        }
    }

    public void SetThreat(float threat, ActionController actor)
    {
        _threadManager.SetThreat(threat, actor);
    }

    public virtual void RemoveThreatTarget(ActionController targ)
    {
        _threadManager.RemoveThreatTarget(targ);
    }

    public void Reset()
    {
        if (_threadManager != null)
        {
            _threadManager.Reset();
        }
        _inRotate = false;
        _seekEveryFrame = false;
        _inAttackPre = false;
    }

    #endregion

    #region attack choice

    public void InitAttackModule(ref AttackBase[] attacks)
    {
        _attackModules = attacks;
        int count = attacks != null ? attacks.Length : 0;
        _attackWeightArray = new int[count];
        for (int i = 0; i < count; i++)
        {
            _attackWeightArray[i] = attacks[i]._attackWeight;
        }
    }

    public void InitSkillModule(SkillBase skill, DashBase dash)
    {
        _skillModule = skill;
        if (_skillModule == null && _owner != null)
        {
            _skillModule = _owner.GetComponentInChildren<SkillBase>();
        }
    }

    /// <summary>
    /// Finds the weighted attack that reaches the least far, used when the target is too close
    /// for every attack.
    /// </summary>
    public void RestMinAttackAndSkillID()
    {
        _minAttackID = -1;
        _minAttackDistance = 0.0f;
        if (_attackModules == null)
        {
            return;
        }
        for (int i = 0; i < _attackModules.Length; i++)
        {
            if (_attackWeightArray[i] <= 0)
            {
                continue;
            }
            if (_minAttackID < 0 || _attackModules[i]._attackDistanceMin < _minAttackDistance)
            {
                _minAttackID = i;
                _minAttackDistance = _attackModules[i]._attackDistanceMin;
            }
        }
    }

    /// <summary>
    /// Picks by weight among the attacks whose range holds the squared distance, and the skill when
    /// its range holds it and the unit can afford it (index -1). A target closer than every range
    /// gets the shortest attack. Returns false, with index -1, when nothing fits.
    /// </summary>
    public bool GetRightDistance(float sqrDistance, out int idx, out int rand)
    {
        idx = -1;
        rand = 0;
        int total = 0;
        int count = _attackModules != null ? _attackModules.Length : 0;
        for (int i = 0; i < count; i++)
        {
            if (_attackWeightArray[i] > 0 && InRange(sqrDistance, _attackModules[i]._attackDistanceMin, _attackModules[i]._attackDistanceMax))
            {
                total += _attackWeightArray[i];
            }
        }
        int skillWeight = 0;
        if (_skillModule != null && _skillModule._owner != null && _skillModule._attackWeight > 0 && _skillModule.AnimSeqCount > 0
            && InRange(sqrDistance, _skillModule._attackDistanceMin, _skillModule._attackDistanceMax) && _skillModule.IsEnabled())
        {
            skillWeight = _skillModule._attackWeight;
        }

        if (total + skillWeight > 0)
        {
            rand = UnityEngine.Random.Range(0, total + skillWeight);
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                if (_attackWeightArray[i] > 0 && InRange(sqrDistance, _attackModules[i]._attackDistanceMin, _attackModules[i]._attackDistanceMax))
                {
                    sum += _attackWeightArray[i];
                    if (rand < sum)
                    {
                        idx = i;
                        return true;
                    }
                }
            }
            return true;
        }

        if (_minAttackID >= 0 && sqrDistance < _minAttackDistance * _minAttackDistance)
        {
            idx = _minAttackID;
            return true;
        }
        return false;
    }

    private static bool InRange(float sqrDistance, float min, float max)
    {
        return sqrDistance >= min * min && sqrDistance <= max * max;
    }

    /// <summary>
    /// Without a navigation mesh the way is the straight line to the agent's destination on the
    /// ground; false when already there.
    /// </summary>
    public bool GetNavWay(ref Vector3 direction, NavMeshAgent agent)
    {
        Vector3 way = agent.destination - ThisTransform.position;
        way.y = 0.0f;
        if (way.sqrMagnitude < 0.0001f)
        {
            return false;
        }
        way.Normalize();
        direction = way;
        return true;
    }

    #endregion

    #region rotation

    public void BeginToRotateToTarget()
    {
        _inRotate = true;
    }

    public void EndToRotateToTarget()
    {
        _inRotate = false;
    }

    /// <summary>
    /// Turns the unit toward the target on the ground plane by at most _angleSpeed degrees a
    /// second.
    /// </summary>
    public void RotateToTarget(float deltaTime)
    {
        Transform target = TargetTransform;
        if (target == null)
        {
            return;
        }
        Vector3 direction = target.position - ThisTransform.position;
        direction.y = 0.0f;
        if (direction.sqrMagnitude < 0.0001f)
        {
            return;
        }
        Quaternion wanted = Quaternion.LookRotation(direction.normalized, Vector3.up);
        ThisTransform.rotation = Quaternion.RotateTowards(ThisTransform.rotation, wanted, _angleSpeed * deltaTime);
    }

    #endregion

    #region state steps

    private Vector3 FlatDirectionToTarget()
    {
        Vector3 direction = TargetTransform.position - ThisTransform.position;
        direction.y = 0.0f;
        direction.Normalize();
        return direction;
    }

    public virtual void EnterIdle(ref float timeCount)
    {
        timeCount = 0.0f;
        _holdTimeInIdle = UnityEngine.Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
    }

    public virtual void UpdateIdle(ref float timeCount)
    {
        if (timeCount >= _holdTimeInIdle)
        {
            timeCount -= _holdTimeInIdle;
            if (TargetTransform != null)
            {
                CommandEvent(COMMAND_TYPE.STICK_PRESS, FlatDirectionToTarget());
            }
        }
    }

    public virtual void EnterRun(ref float timeCount)
    {
        timeCount = _holdTimeInRun;
        _inAttackPre = false;
    }

    public virtual EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        if (TargetTransform == null)
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
            return EW_RUN_STATE.NORMAL;
        }

        Vector3 direction = FlatDirectionToTarget();
        float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
        int idx;
        int rand;
        if (!GetRightDistance(dis, out idx, out rand))
        {
            CommandEvent(COMMAND_TYPE.STICK_PRESS, direction);
        }
        else
        {
            if (idx != -1)
            {
                _owner.CurrentAttackIdx = idx;
            }
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, direction);
            if (AiManager.Instance == null || AiManager.Instance.ApplyAttackTicket(this))
            {
                CommandEvent(COMMAND_TYPE.KEY_PRESS, idx != -1 ? ButtonInput.BUTTONID.ATTACK : ButtonInput.BUTTONID.SKILL1);
            }
        }
        return EW_RUN_STATE.NORMAL;
    }

    public virtual void EnterRunRandom(ref float timeCount)
    {
        _holdTimeInRunRandom = UnityEngine.Random.Range(_holdTimeInRunRandomMin, _holdTimeInRunRandomMax);
        timeCount = _holdTimeInRunRandom;
    }

    /// <summary>
    /// Circles the target sideways until the random-run time is spent, then releases the stick
    /// toward it.
    /// </summary>
    public virtual EW_RUN_STATE UpdateRandomRun(ref float timeCount)
    {
        if (TargetTransform == null)
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
            return EW_RUN_STATE.NORMAL;
        }
        Vector3 direction = FlatDirectionToTarget();
        _holdTimeInRunRandom -= Time.deltaTime;
        if (_holdTimeInRunRandom > 0.0f)
        {
            ThisTransform.forward = direction;
            CommandEvent(COMMAND_TYPE.STICK_PRESS, Vector3.Cross(Vector3.up, direction));
            return EW_RUN_STATE.LEFT;
        }
        CommandEvent(COMMAND_TYPE.STICK_RELEASE, direction);
        return EW_RUN_STATE.FORWARD;
    }

    public virtual void UpdateAttack(ref float timeCount, float deltaTime)
    {
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0.0f;
                EndToRotateToTarget();
            }
        }
    }

    public virtual void OnEnterState(EW_STATE_LIST esl)
    {
        if (esl == EW_STATE_LIST.STATE_ATTACK && AiManager.Instance != null)
        {
            AiManager.Instance.AddAttackTicket(this);
        }
    }

    public virtual void OnLeaveState(EW_STATE_LIST esl)
    {
        if (esl == EW_STATE_LIST.STATE_ATTACK)
        {
            SeekEveryFrame = false;
            EndToRotateToTarget();
            if (AiManager.Instance != null)
            {
                AiManager.Instance.RemoveAttackTicket(this);
            }
        }
    }

    /// <summary>
    /// After a hurt the unit goes back to the chase while it has a target; otherwise it idles.
    /// </summary>
    public virtual EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        if (currentState == EW_STATE_LIST.STATE_HURT && TargetActor != null)
        {
            return EW_STATE_LIST.STATE_RUN;
        }
        return EW_STATE_LIST.STATE_IDLE;
    }

    #endregion
}
