/*
 * Drives the boss dragon. In run it turns in place until the target lies within _viewRangleAngle
 * of its facing, then picks an attack by distance and presses attack if AiManager grants a ticket,
 * or skill 1 when GetRightDistance gives index -1. Per-stage tuning from
 * _enemyAIStageOverrideData, indexed by BossState, replaces idle timings and attack weights and
 * can clamp HP to a stage threshold to advance the stage. After enough hurts in a row in stages 1
 * or 4 it starts a _godAttackIDS attack that sets action flag 2 until it leaves attack.
 */
using UnityEngine;

public class DragonAI : AI
{
    private NavMeshAgent _navAgent;
    private EW_FLY_STATE _flyState;

    public float _viewRangleAngle;

    public int ContinuousHurtCount { get; set; }
    protected Shield _shield;
    private bool _isGodAttacking = false;

    public int[] _godAttackIDS;
    public int _continuousHurtThreshold;

    public EnemyAIStageOverrideData _enemyAIStageOverrideData;

    public override void Awake()
    {
        ThisTransform = transform.parent.transform;
        _threadManager = new THREAT_ACTOR();
      
        ContinuousHurtCount = 0;
    }

    public override void EnterRun(ref float timeCount)
    {
        timeCount = _holdTimeInRun;
        _inAttackPre = false;
    }

    public override void EnterIdle(ref float timeCount)
    {
        base.EnterIdle(ref timeCount);

        _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
    }

    public override void UpdateIdle(ref float timeCount)
    {
        if (timeCount >= _holdTimeInIdle)
        {
            timeCount -= _holdTimeInIdle;
            if (TargetTransform)
            {
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
            }
        }
    }

    private bool ConsiderUpdateRotation(ref EW_RUN_STATE run_state)
    {
        bool bUpdateRotation = false;

        if (TargetTransform == null)
            return bUpdateRotation;

        Vector3 target_dir = TargetTransform.position - ThisTransform.position;
        Vector3 self_dir = ThisTransform.forward;

        target_dir.Normalize();

        float face_angle = Vector3.Angle(self_dir, target_dir);
        // The y part of the cross product of facing and target direction; facing (0,0,1) and
        // target (1,0,0) give 1, so the target is to the right.
        float _dot_ = self_dir.z * target_dir.x - self_dir.x * target_dir.z;

        // This only reports the turn side; it does not rotate.
        if (face_angle > _viewRangleAngle)
        {
            if (_dot_ > 0)
            {
                run_state = EW_RUN_STATE.RIGHT;
            }
            else
            {
                run_state = EW_RUN_STATE.LEFT;
            }
            bUpdateRotation = true;
        }

        return bUpdateRotation;
    }

    public override EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE RState = EW_RUN_STATE.NORMAL;
        //走动状态
        if (TargetTransform)
        {
            Vector3 target_dir = TargetTransform.position - ThisTransform.position;
            Vector3 self_dir = ThisTransform.forward;

            target_dir.Normalize();

            float face_angle = Vector3.Angle(target_dir, self_dir);
            float _dot_ = self_dir.z * target_dir.x - self_dir.x * target_dir.z;

            // Outside the view cone the dragon turns by _angleSpeed degrees per second, scaled by
            // RunSpeedScale, and attacks nothing this frame.
            if (face_angle > _viewRangleAngle)
            {
                if (_dot_ > 0)
                {
                    ThisTransform.Rotate(Vector3.up, _angleSpeed * _owner.RunSpeedScale * Time.deltaTime);
                    RState = EW_RUN_STATE.RIGHT;
                }
                else if (_dot_ < 0)
                {
                    ThisTransform.Rotate(Vector3.up, -_angleSpeed * _owner.RunSpeedScale * Time.deltaTime);
                    RState = EW_RUN_STATE.LEFT;
                }

                // The stick is pressed along the facing after turning, and the early return skips
                // attack selection.
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
                return RState;
            }

            float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
            int idx;
            int rand;
            // Out of attack range nothing is issued, so the previous stick command stays in force.
            if (!GetRightDistance(dis, out idx, out rand))
            {

            }
            else
            {
                // An index of -1 means no attack fits, and the dragon then uses skill 1 without
                // asking for a ticket.
                if (idx != -1)
                {
                    _owner.CurrentAttackIdx = idx;
                }

                CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);

                if (idx != -1)
                {
                    if (AiManager.Instance.ApplyAttackTicket(this))
                    {
                        // A granted attack resets the run of hurts that leads to the god attack.
                        ContinuousHurtCount = 0;
                        CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                    }
                }
                else
                {
                    CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.SKILL1);
                }
            }
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        
        return RState;
    }

    public void UpdateRotation(float deltaTime)
    {
        // A zero direction keeps the stick pressed while RotateToTarget does the turning.
        CommandEvent(COMMAND_TYPE.STICK_PRESS, Vector3.zero);

        RotateToTarget(deltaTime);

    }   

    public override void UpdateAttack(ref float timeCount, float deltaTime)
    {
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0f;
                EndToRotateToTarget();
            }
            // The stick is released along the facing each frame while rotating, so the dragon
            // turns in place.
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        _owner.UpdateRunSpeed();

    }

    public EW_FLY_STATE UpdateFly(ref float deltaTime)
    {
        EnemyBossDragon owner = (EnemyBossDragon)_owner;
        EW_FLY_STATE fs = EW_FLY_STATE.FLY_IDLE;

        // Always returns FLY_IDLE.
        return fs;
    }

    public void OverrideData(EW_ENEMY_STATE_STAGE bossState) {
        AIStageOverrideData[] aiStageOverrideData = _enemyAIStageOverrideData._enemyAIStageOverrideDataArr;
        EnemyBossDragon dragon = (EnemyBossDragon)_owner;
        
        // When the table has no entry for the given stage, the current values are kept.
        if (aiStageOverrideData.Length - 1 < (int)bossState) {
            //怪物后面加新技能会取不到，不改配置表就直接走通用逻辑
            return;
        }
        AIStageOverrideData aiStageOverride = aiStageOverrideData[(int)bossState];
        _holdTimeInIdleMax = aiStageOverride.IdleMax;
        _holdTimeInIdleMin = aiStageOverride.IdleMin;

        // Weights are copied by index, so _attackWeightArray must be at least as long as
        // AttackWeightArr.
        for (int i = 0; i < aiStageOverride.AttackWeightArr.Length; i++) {
            _attackWeightArray[i] = aiStageOverride.AttackWeightArr[i];
        }

        RestMinAttackAndSkillID();
    }

    public void UpdateBossStageState() {
        AIStageOverrideData[] aiStageOverrideData = _enemyAIStageOverrideData._enemyAIStageOverrideDataArr;
        EnemyBossDragon dragon = (EnemyBossDragon)_owner;
        int index = (int)dragon.BossState;
        if (aiStageOverrideData.Length - 1 < (int)dragon.BossState) {
            //怪物后面加新技能会取不到，不改配置表就直接走通用逻辑
            return;
        }
        // HP is clamped to the stage threshold before advancing; with a full HP of 1000, HpPercent
        // 0.6 and HP at 550, it becomes 600.
        if (_owner.GetHpPercent() < aiStageOverrideData[index].HpPercent) {
            _owner.HitPoint = _owner.FullHpValue * aiStageOverrideData[index].HpPercent;
            dragon.UpdateBossStage();
        }
}

    //刷新威胁表

    public override void RemoveThreatTarget(ActionController targ)
    {
        _threadManager.RemoveThreatTarget(targ);
        // With no target left, rotation stops and the stick is released so the dragon does not
        // keep chasing.
        if (TargetTransform == null)
        {
            EndToRotateToTarget();
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
    }

    public override EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        EW_STATE_LIST nextState = EW_STATE_LIST.STATE_IDLE;
        if (_hasSpecialAction && TargetActor != null)
        {
            if (currentState == EW_STATE_LIST.STATE_ATTACK)
            {
                if (hitPlayer)
                {
                    //攻击成功的情况下有几率做出挑衅
                    int rand = Random.Range(0, _specialActionWeight[_specialActionWeight.Length - 1]);
                    int attrIdx = 1;
                    for (int i = 1; i < _specialActionWeight.Length; i++)
                    {
                        if (rand < _specialActionWeight[i])
                        {
                            attrIdx = i;
                            break;
                        }
                    }
                    if (attrIdx == 2)
                    {
                        nextState = EW_STATE_LIST.STATE_PROVOCATE;
                    }
                    else if (attrIdx == 1)
                    {
                        nextState = EW_STATE_LIST.STATE_RUN;
                    }
                }
                else
                {
                    // On a miss the last weight is left out; with {40, 70, 100}, rand from 0 to 69
                    // gives IDLE below 40 and RUN from 40.
                    int rand = Random.Range(0, _specialActionWeight[_specialActionWeight.Length - 2]);
                    int attrIdx = 0;
                    for (int i = 0; i < _specialActionWeight.Length - 1; i++)
                    {
                        if (rand < _specialActionWeight[i])
                        {
                            attrIdx = i;
                            break;
                        }
                    }
                    if (attrIdx == 0)
                    {
                        nextState = EW_STATE_LIST.STATE_IDLE;
                    }
                    else if (attrIdx == 1)
                    {
                        nextState = EW_STATE_LIST.STATE_RUN;
                    }
                }
            }

            if (currentState == EW_STATE_LIST.STATE_HURT)
            {
                EnemyBossDragon owner = (EnemyBossDragon)_owner;

                // Hurt in stage 3 or 6 leads to TIRED, in a fly stage (whose flight the hurt put
                // off) to FLY, otherwise to RUN, unless the god attack below overrides it.
                if (owner.BossState == EW_ENEMY_STATE_STAGE.STAGE_3 || owner.BossState == EW_ENEMY_STATE_STAGE.STAGE_6)
                {
                    nextState = EW_STATE_LIST.STATE_TIRED;
                }
                else if (owner.BossState == EW_ENEMY_STATE_STAGE.FLY_1 || owner.BossState == EW_ENEMY_STATE_STAGE.FLY_2)
                {
                    nextState = EW_STATE_LIST.STATE_FLY;
                }
                else
                {
                    nextState = EW_STATE_LIST.STATE_RUN;
                }

                if (ContinuousHurtCount >= _continuousHurtThreshold) { //<-被击是否在极短时间连续中多次被攻击中
                    //只有重生和黄金狂暴状态进入金身
                    if (owner.BossState == EW_ENEMY_STATE_STAGE.STAGE_1 || owner.BossState == EW_ENEMY_STATE_STAGE.STAGE_4)
                    {
                        //玩家连击的情况下，切换状态
                        ContinuousHurtCount = 0;

                        // The first god attack ID becomes the current attack, and attack is
                        // pressed at once.
                        if (_godAttackIDS.Length > 0)
                        {
                            _owner.CurrentAttackIdx = _godAttackIDS[0];
                        }

                        nextState = EW_STATE_LIST.STATE_ATTACK;
                        CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                    }
                }
            }
        }
        return nextState;
    }

    public override void OnEnterState(EW_STATE_LIST esl)
    {
        switch (esl)
        {
            case EW_STATE_LIST.STATE_IDLE:
                _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                for (int i = 0; i < _godAttackIDS.Length; i++)
                {
                    // Only a god attack index sets flag 2, and other peers are told by RPC only
                    // when flag 21 is set and this side owns the dragon.
                    if (_owner.CurrentAttackIdx == _godAttackIDS[i])
                    {
                        _isGodAttacking = true;
                        _owner.SetActionSwitchFlag(2);

                        if (_owner.HasActionSwitchFlag(21) && _owner.IsMine)
                        {
                            _owner.SendRPC("OnRPCSetBossIsGod", RPCMode.Others, true);
                        }
                        break;
                    }
                }

                // A ticket is taken for every attack, god attacks included.
                AiManager.Instance.AddAttackTicket(this);
                break;
        }
    }

    public override void OnLeaveState(EW_STATE_LIST esl)
    {
        switch (esl)
        {
            case EW_STATE_LIST.STATE_IDLE:
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                SeekEveryFrame = false;
                EndToRotateToTarget();
                AiManager.Instance.RemoveAttackTicket(this);
                int idx = 0;
                int rand = 0;
                if (TargetTransform != null)
                {
                    float dis = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
                    // An index of -1 keeps the previous CurrentAttackIdx.
                    GetRightDistance(dis, out idx, out rand);
                    if (idx != -1)
                    {
                        _owner.CurrentAttackIdx = idx;
                    }
                }

                if (_godAttackIDS.Length > 0)
                {
                    // Ending a god attack clears flag 2, sends the matching RPC and resets the
                    // hurt count, so another god attack needs a fresh run of hurts.
                    if (_isGodAttacking)
                    {
                        _isGodAttacking = false;
                        _owner.ClearActionSwitchFlag(2);
                        if (_owner.HasActionSwitchFlag(21) && _owner.IsMine)
                        {
                            _owner.SendRPC("OnRPCSetBossIsGod", RPCMode.Others, false);
                        }

                        ContinuousHurtCount = 0;
                    }
                }
                break;
        }
    }

}
