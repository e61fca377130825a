/*
 * Drives a ranged enemy by steering a NavMeshAgent and issuing stick and button commands to its
 * owner. In run it heads for the target until GetRightDistance reports an attack for the current
 * distance, then releases the stick and presses attack if AiManager has a free ticket. After an
 * attack it idles when beyond _attackSafeDistance, or circles to random points around the target
 * when inside it. Entering attack takes a ticket; leaving attack returns it and preselects the
 * attack index for the current distance.
 */
using UnityEngine;

public class ArcherAI : AI
{
    private NavMeshAgent _navAgent;

    public override void Awake()
    {
        // The AI sits on a child object, and the character it moves is the parent.
        ThisTransform = transform.parent.transform;
        _threadManager = new THREAT_ACTOR();

        _navAgent = ThisTransform.GetComponent<NavMeshAgent>();
        // The agent is stopped at once; later code only sets its destination and hands it to
        // GetNavWay, and movement goes out as stick commands.
        _navAgent.Stop(true);

        // Stored squared so later checks compare directly with sqrMagnitude; a safe distance of 5
        // gives 25.
        _attackSafeDistanceSqrt = _attackSafeDistance * _attackSafeDistance;
    }

    //进入奔跑状态

    public override void EnterRun(ref float timeCount)
    {
        timeCount = _holdTimeInRun;
        _inAttackPre = false;

        // The direction is flattened to the ground and falls back to the enemy's own facing when
        // there is no target.
        Vector3 stickDieretion;
        if (TargetTransform != null)
            stickDieretion = TargetTransform.position - ThisTransform.position;
        else
            stickDieretion = ThisTransform.forward;
        stickDieretion.y = 0;
        stickDieretion.Normalize();
        CommandEvent(COMMAND_TYPE.STICK_PRESS, stickDieretion);

        if (TargetTransform != null)
            _navAgent.destination = TargetTransform.position;
    }

    //进入随机奔跑状态

    public override void EnterRunRandom(ref float timeCount)
    {
        // UpdateRandomRun counts this duration down on its own, apart from timeCount.
        _holdTimeInRunRandom = Random.Range(_holdTimeInRunRandomMin, _holdTimeInRunRandomMax);
        timeCount = _holdTimeInRunRandom;
    }

    public override void EnterIdle(ref float timeCount)
    {
        base.EnterIdle(ref timeCount);
        _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
    }

    //待机状态逻辑

    public override void UpdateIdle(ref float timeCount)
    {
        if (timeCount >= _holdTimeInIdle)
        {
            // Subtracting rather than zeroing keeps the overshoot, so the next idle period starts
            // slightly ahead.
            timeCount -= _holdTimeInIdle;
            if (TargetTransform)
            {
                _navAgent.destination = TargetTransform.position;
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
            }
        }
    }

    //奔跑逻辑
    
    public override EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE RState = EW_RUN_STATE.NORMAL;
        if (TargetTransform)
        {
            float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
            int idx;
            int rand;
            // The branch below runs when no attack fits the current squared distance, so the enemy
            // keeps closing in.
            if (!GetRightDistance(dis, out idx, out rand))
            {
                if (timeCount > 0.2f)
                    timeCount -= 0.2f;
                Vector3 stickDirection = TargetTransform.position - ThisTransform.position;
                stickDirection.y = 0;
                stickDirection.Normalize();

                // TargetTransform.forward has unit length, so the agent aims one unit in front of
                // the target.
                _navAgent.destination = TargetTransform.position + TargetTransform.forward;
                // stickDirection is passed by ref, so GetNavWay can replace the straight-line
                // direction with one from the agent.
                GetNavWay(ref stickDirection, _navAgent);
                CommandEvent(COMMAND_TYPE.STICK_PRESS, stickDirection);
            }
            else
            {
                _owner.CurrentAttackIdx = idx;

                Vector3 releaseDirection = TargetTransform.position - ThisTransform.position;
                releaseDirection.y = 0f;
                releaseDirection.Normalize();
                CommandEvent(COMMAND_TYPE.STICK_RELEASE, releaseDirection);

                // This only checks the pool; the ticket itself is taken in OnEnterState once the
                // attack state begins.
                if (AiManager.Instance.ApplyAttackTicket(this))
                {
                    CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                }
            }            
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        return RState;
    }

    public override EW_RUN_STATE UpdateRandomRun(ref float timeCount)
    {
        EW_RUN_STATE RState = EW_RUN_STATE.FORWARD;        

        if (TargetTransform)
        {
            // When this reaches zero the enemy stops circling and releases the stick toward the
            // target.
            _holdTimeInRunRandom -= Time.deltaTime;
            if (_holdTimeInRunRandom > 0f)
            {
                Vector3 targetDelta = TargetTransform.position - ThisTransform.position;
                targetDelta.y = 0f;
                // The enemy keeps facing the target every frame while it circles.
                ThisTransform.forward = targetDelta;
                targetDelta.Normalize();

                // A new circling destination is picked at most once per second, and the overshoot
                // carries over.
                if (timeCount > 1f)
                {
                    timeCount -= 1f;

                    // Angle in degrees, from 0 to 180, between the target's backward direction and
                    // the line from this enemy to the target.
                    float headAngle = Vector3.Angle(-TargetTransform.forward, targetDelta);
                    Vector3 stickDirection = Vector3.zero;
                    // GetNavWay is evaluated only inside the safe distance; beyond it, or when no
                    // way is found, the enemy stops and faces the target.
                    if ((TargetTransform.position - ThisTransform.position).sqrMagnitude > _attackSafeDistanceSqrt
                        || !GetNavWay(ref stickDirection, _navAgent))
                    {
                        Vector3 targetDirection = TargetTransform.position - ThisTransform.position;
                        targetDirection.y = 0f;
                        targetDirection.Normalize();
                        CommandEvent(COMMAND_TYPE.STICK_RELEASE, targetDirection);
                    }
                    else
                    {
                        Vector3 runEndPos = TargetTransform.position;
                        runEndPos.y = 0f;
                        // Draws from headAngle + 45 up to headAngle + 314; with headAngle 30 that
                        // is 75 to 344, and values of 360 or more wrap, so 400 becomes 40.
                        int angle = Random.Range((int)headAngle + 45, (int)headAngle + 360 - 45);
                        if (angle >= 360)
                            angle -= 360;
                        // The destination lies between _runInnerRaduis and _runOuterRaduis from
                        // the target's ground position, with y set to zero.
                        float rangleRadius = Random.Range(_runInnerRaduis, _runOuterRaduis);

						runEndPos.x+=rangleRadius*Mathf.Sin(angle * Mathf.Deg2Rad);
						runEndPos.z+=rangleRadius*Mathf.Cos(angle * Mathf.Deg2Rad);
						

                        _navAgent.destination = runEndPos;

                        // headAngle is reused here as the angle between the nav direction and the
                        // direction to the target, which picks the run animation.
                        headAngle = Vector3.Angle(stickDirection, targetDelta);

                        // Below 25 is forward, above 100 back, 25 to 90 left and 90 to 100 right;
                        // 60 gives LEFT. The angle is unsigned, so left and right depend on size
                        // rather than side.
                        if (headAngle < 25f)
                            RState = EW_RUN_STATE.FORWARD;
                        else if (headAngle > 100f)
                            RState = EW_RUN_STATE.BACK;
                        else if (headAngle < 90f)
                            RState = EW_RUN_STATE.LEFT;
                        else
                            RState = EW_RUN_STATE.RIGHT;

                        CommandEvent(COMMAND_TYPE.STICK_PRESS, stickDirection);
                    }
                }
            }
            else
            {
                Vector3 targetDirection = TargetTransform.position - ThisTransform.position;
                targetDirection.y = 0f;
                targetDirection.Normalize();
                CommandEvent(COMMAND_TYPE.STICK_RELEASE, targetDirection);
            }                          
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        return RState;
    }

    public override void UpdateAttack(ref float timeCount, float deltaTime)
    {
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            // Rotation ends after _rotateTime unless SeekEveryFrame keeps the enemy tracking for
            // the whole attack.
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0f;
                EndToRotateToTarget();
            }
        }
    }

    public override void OnEnterState(EW_STATE_LIST esl)
    {        
        switch (esl)
        {            
            case EW_STATE_LIST.STATE_IDLE:
                _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                // The returned flag is not used here; OnLeaveState returns the ticket when the
                // attack ends.
                AiManager.Instance.AddAttackTicket(this);
                break;
        }
    }

    public override EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        // Without _hasSpecialAction or a target, every state leads back to idle.
        EW_STATE_LIST nextState = EW_STATE_LIST.STATE_IDLE;
        if (_hasSpecialAction && TargetActor != null)
        {
            if (currentState == EW_STATE_LIST.STATE_ATTACK)
            {
                if (hitPlayer)
                {
                    // Hit and miss choose alike: with a safe distance of 5 and the target 4 away,
                    // 16 - 25 < 0 gives RUNRANDOM, while 6 away gives IDLE.
                    float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude - _attackSafeDistanceSqrt;
                    if (dis > 0f)
                        nextState = EW_STATE_LIST.STATE_IDLE;                    
                    else
                        nextState = EW_STATE_LIST.STATE_RUNRANDOM;
                }
                else
                {
                    float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude - _attackSafeDistanceSqrt;
                    if (dis > 0)
                        nextState = EW_STATE_LIST.STATE_IDLE;                    
                    else
                        nextState = EW_STATE_LIST.STATE_RUNRANDOM;
                }
            }

            if (currentState == EW_STATE_LIST.STATE_HURT)
            {
                nextState = EW_STATE_LIST.STATE_RUN;
            }
        }
        return nextState;
    }

    public override void OnLeaveState(EW_STATE_LIST esl)
    {
        switch (esl)
        {            
            case EW_STATE_LIST.STATE_IDLE:
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                // Rotation state and the ticket are cleared on every exit from attack, so an
                // interrupted attack does not keep a ticket.
                SeekEveryFrame = false;
                EndToRotateToTarget();
                AiManager.Instance.RemoveAttackTicket(this);
                int idx = 0;
                int rand = 0;
                if (TargetTransform != null)
                {
                    float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
                    GetRightDistance(dis, out idx, out rand);
                    // An index of -1 means no attack fits, and the previous CurrentAttackIdx is
                    // kept.
                    if (idx != -1)
                    {
                        _owner.CurrentAttackIdx = idx;
                    }
                }                
                break;
        }
    }
}
