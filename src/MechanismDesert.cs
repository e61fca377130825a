/*
 * Runs a mechanism whose attack state plays two reusable particle effects. Awake spawns both
 * particle players once at their anchors and keeps them alive after they finish, so every entry
 * into STATE_ATTACK can restart them with RePlay, and OnDestroy removes them along with the
 * mechanism. STATE_ATTACK sets up the attack animation and callbacks. It plays the idle particle
 * at once and the attack particle after _timeToShowAttackPP seconds, lets the AI start attacks
 * again for as long as the state lasts, then unhooks its callbacks and hands over to the next
 * state.
 */
using UnityEngine;
using System.Collections;

public class MechanismDesert : Mechanism
{
    public GameObject _idleParticle;
    public GameObject _attackParticle;
    public Transform _idleParticleAnchor;
    public Transform _attackParticleAnchor;
    private ParticlePlayer _idleParticlePP;
    private ParticlePlayer _attackParticlePP;
    /// <summary>
    /// Delay in seconds, counted from entry into the attack state, before the attack particle
    /// replays.
    /// </summary>
    public float _timeToShowAttackPP = 1.5f;

    protected override void Awake()
    {
        base.Awake();
        GameObject particle = Instantiate(_idleParticle, _idleParticleAnchor.position, Quaternion.identity) as GameObject;
        _idleParticlePP = particle.GetComponent<ParticlePlayer>();
        _idleParticlePP.Init(-1, null, -1, null, _idleParticleAnchor);
        // The player is kept alive after the effect finishes, so the same instance can be
        // restarted with RePlay in every attack.
        _idleParticlePP._dontDestroyWhenDone = true;

        particle = Instantiate(_attackParticle, _attackParticleAnchor.position, Quaternion.identity) as GameObject;
        _attackParticlePP = particle.GetComponent<ParticlePlayer>();
        _attackParticlePP.Init(-1, null, -1, null, _attackParticleAnchor);
        _attackParticlePP._dontDestroyWhenDone = true;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Both particle objects are destroyed with the mechanism and the fields are nulled, so a
        // repeated call does nothing more.
        if (_attackParticlePP != null)
        {
            DestroyObject(_attackParticlePP.gameObject);
            _attackParticlePP = null;
        }
        if (_idleParticlePP != null)
        {
            DestroyObject(_idleParticlePP.gameObject);
            _idleParticlePP = null;
        }
    }

    protected override IEnumerator STATE_ATTACK()
    {
        _hit_params[(int)EW_MONSTER_PARAM.DOUBLE_DAMAGE_RATE] = 1.0f;
        // Every object in MightUnseenObjects has its renderer enabled, so anything hidden is
        // visible from the first attack frame.
        foreach (GameObject oi in MightUnseenObjects)
        {
            oi.renderer.enabled = true;
        }
        _currentState = EW_STATE_LIST.STATE_ATTACK;
        int np = (int)_currentState;
        // The chosen attack's animation index and state codes must be loaded before the animation
        // change below reads _stateCode[np].code[CurrentAniCodeIdx].
        CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
        _allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);
        _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);


        if (AniViewer)
        {
            AniViewer.OnChangeState(_stateCode[np].code[CurrentAniCodeIdx], true);
            AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
        }

        SetActionSwitchFlag(EW_ACTION_FLAG.CAN_CHANGE_ATTACK);
        SetActionSwitchFlag(EW_ACTION_FLAG.ACTION_ATTACK);
        SetActionSwitchFlag(EW_ACTION_FLAG.ACTION_ATTACK1);
        _moveSpeed = Vector3.zero;
        // THREADHOLD is a placeholder. The loop runs until _inState is cleared, and ChangeState
        // then uses whatever _nextState holds at that moment.
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        AttackStart(0);

        // The idle particle replays as soon as the state is entered, while the attack particle
        // waits for the countdown below.
        _idleParticlePP.RePlay();

        float timer = 0;

        float tToAPP = _timeToShowAttackPP;

        while (_inState)
        {
            // The countdown runs only while positive, so the attack particle replays once per
            // state entry. With 1.5 s at 60 frames per second it fires on about frame 90, and a
            // delay of zero or less never replays it.
            if (tToAPP > 0)
            {
                tToAPP -= Time.deltaTime;
                if (tToAPP <= 0)
                {
                    _attackParticlePP.RePlay();
                }
            }

            if (_AI)
            {
                // When no attack is in progress, the mechanism starts another one, so attacks
                // repeat for as long as the state lasts.
                if (!InAttack)
                {
                    AttackStart(0);
                }
                // timer grows only while an AI exists, and it is passed by reference, so
                // UpdateAttack can read it and reset it.
                timer += Time.deltaTime;
                _AI.UpdateAttack(ref timer, Time.deltaTime);
            }
            yield return null;
        }
        _attackIsPress = false;

        ClearActionSwitchFlag(EW_ACTION_FLAG.CAN_CHANGE_ATTACK);
        ClearActionSwitchFlag(EW_ACTION_FLAG.ACTION_ATTACK);



        if (AniViewer)
        {
            AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
            AniViewer.DisconnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
        }
        // AttackEnd(0) closes any attack the loop left running before the next state starts.
        AttackEnd(0);
        ChangeState(_nextState);
    }


}
