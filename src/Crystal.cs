/*
 * Runs a crystal enemy tied to the boss dragon. On spawn it finds the object tagged "dragon", its
 * EnemyBossDragon and its node_breast node. After the birth animation it enables a line drawn each
 * frame from that node to its own center and loops an idle sound. Its idle and hurt coroutines
 * defer to the AI each frame and then call ChangeState with the chosen next state. Damage it takes
 * adds threat to the dragon's AI before the normal HP loss.
 */
using UnityEngine;
using System.Collections;

public class Crystal : ActionController {
    LineRenderer _lineEffect;
    Transform _centerNode;
    Transform _lineToTargetTransfrom;
    EnemyBossDragon bossDragon;
    AudioSource audioSource;

    protected override void Start() {
        base.Start();
        _lineEffect = GetComponent<LineRenderer>();
    }

    public override void Spawn(AttributeList abl, string id) {
        base.Spawn(abl, id);
        SetActionSwitchFlag(9);
        _dotTransform = thisTransform;

        GameObject goDragon = GameObject.FindGameObjectWithTag("dragon");
        bossDragon = goDragon.GetComponentInChildren<EnemyBossDragon>();
        _lineToTargetTransfrom = Utils.GetNode("node_breast", goDragon).transform;
        _centerNode = Utils.GetNode("Dragon_crystal_center", thisObject).transform;
        // The tether stays hidden until BornAniOver enables it.
        _lineEffect.enabled = false;

    }

    public override void BornAniOver(int param) {
        SetNextState(EW_STATE_LIST.STATE_IDLE);
        _isBornOver = true;
        _lineEffect.enabled = true;
        audioSource = SoundManager.Instance.PlaySoundEffect("crystal_idle", true);
    }

    void LateUpdate() {
        // Runs in LateUpdate so both line ends use positions from after this frame's movement.
        if (_lineEffect && _lineToTargetTransfrom) {
            _lineEffect.SetPosition(0, _lineToTargetTransfrom.position);
            _lineEffect.SetPosition(1, _centerNode.position);
        }
    }

    protected override void HandleDie() {
        base.HandleDie();
        // The looping sound is stopped and its reference dropped so the die handling does not stop
        // it again.
        if (audioSource) {
            audioSource.Stop();
            audioSource.clip = null;
            audioSource = null;
        }
    }

    protected override IEnumerator STATE_IDLE() {
        ////待机前系统调用其他大招后此标识没有清除
        ClearActionSwitchFlag(1);
        _currentState = EW_STATE_LIST.STATE_IDLE;
        _beHitType = EW_HIT_TYPE.NORMAL;

        int state = (int)_currentState;
        CurrentAniCodeIdx = 0;
        if (AniViewer) {
            //防止body.earth_crystal.ef_1（or bodyB.earth_crystal.ef_1）的待机动作被clip拼接时被其他动作影响，造成待机时看不到animation
            if (!(ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag(20) && !NetworkManager.Instance._isServer)) {
                AniViewer.OnChangeState(_stateCode[state].code[CurrentAniCodeIdx], true);
            }
        }   
        _moveSpeed = Vector3.zero;
        // STATE_THREADHOLD stands in as next state until a real one is chosen during the loop.
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        // Run speed scale is zero for the whole idle and goes back to 1 after the loop.
        _runSpeedScale = 0.0f;
        float timeCount = 0f;
        if (_AI) {
            _AI.EnterIdle(ref timeCount);
            ButtonAction(false, ButtonInput.BUTTONID.MAX);
        }
        while (_inState) {
            if (_AI) {
                _AI.UpdateIdle(ref timeCount);
                // UpdateIdle sees the time before this frame is added, so the first call gets
                // zero.
                timeCount += Time.deltaTime;
            }
            yield return null;
        }
        _runSpeedScale = 1f;
        ChangeState(_nextState);
    }

    protected override IEnumerator STATE_HURT() {
        _currentState = EW_STATE_LIST.STATE_HURT;

        int state = (int)_currentState;
        ResetAttackCombo();
        float speedUp = 0f;
        float speedBack = 0f;
        _hurtAniOver = false;
        SetActionSwitchFlag(17);
        SetActionSwitchFlag(16);

       
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);

        Vector3 speedDirection = Vector3.zero;
        if (_hurtBase != null) {
           
            // Any hit type other than NORMAL or FORCE_HURT is turned into FORCE_HURT, so the
            // crystal only plays a hurt reaction.
            if (_hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.NORMAL
                && _hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.FORCE_HURT) {
                _hurtBase.AttackHitInfo.BeHitType = EW_HIT_TYPE.FORCE_HURT;
            }
            
            // CountHit fills direction, speeds, animation index and threshold through its ref
            // arguments, and the animation then plays for that index.
            _hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref  speedBack, ref _currentAniCodeIdx, ref _threshold);
            AniViewer.OnChangeState(_stateCode[state].code[_currentAniCodeIdx]);
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
        } else {
            // Without a hit source the next state is idle and _inState is not set here.
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }

        if (_beHitType == EW_HIT_TYPE.FORCE_HURT || _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
        {
            _beHitType = EW_HIT_TYPE.NORMAL;
        }

        float orgY = thisTransform.position.y;
        while (_inState) {      
            if (AniViewer.AllOver()) {
                _hurtAniOver = true;
                speedBack = 0f;
            }

            // The state is left only after the animation ends, with no back speed left and the
            // character grounded.
            if (_hurtAniOver && speedBack <= 0f && _charController.isGrounded()) {
                if (!IsAlive) {
                    SetNextState(EW_STATE_LIST.STATE_DIE);
                } else if (_AI) {
                    if (SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer)))
                    {
                    }
                } else {
                    ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                }
            }
            //死亡摔出地面，需要制销毁该对象
            if (orgY - thisTransform.position.y > 50f) {
                SetNextState(EW_STATE_LIST.STATE_DESTORY);
            }
            yield return null;
        }
        ClearActionSwitchFlag(1);
        ClearActionSwitchFlag(17);
        ClearActionSwitchFlag(16);

        ClearActionSwitchFlag(8);
        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, HurtAniOver);
        // Movement speed carries into run or stand and is cleared for every other next state.
        if (_nextState != EW_STATE_LIST.STATE_RUN && _nextState != EW_STATE_LIST.STATE_STAND) {
            _moveSpeed = Vector3.zero;
        }
        ChangeState(_nextState);
    }

    public override void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt) {
        //水晶被攻击，自动锁定玩家
        if (_AI && bossDragon.AI_NPC && _AI.TargetActor) {
            // The damage amount is passed as the threat value.
            bossDragon.AI_NPC.SetThreat(changeValue, _AI.TargetActor);
        }

        base.ReduceHp(changeValue, killer, isCriticalHit, ehdt);
    }

}
