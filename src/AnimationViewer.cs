/*
 * Plays a unit's animation clips by code and turns their timed events into callbacks. Clip codes
 * are indices into the clip table that RefreshAniInfo loads from an AniClip (a name asked for
 * that no AniClip lists gets a one-second clip of its own). Each frame the current clip advances
 * by frame time times the play speed (SetAniSpeed, and the hit slow-down of SlowDownAnimation);
 * every event whose time is passed calls the delegate it names, and a clip that does not loop
 * sends AnimationOver when it ends, unless it lists that event itself or is not initiative.
 * States wire their handlers with ConnectFuntion and unwire them with DisconnectFuntion.
 * OnChangeState also tells the other peers of an owned, synced unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationViewer : MonoBehaviour
{
    public ActionController _owner;
    public ParticleListArray _particleListArray;

    // Animation events, each with the event's int parameter.
    public Action<int> AnimationOver;
    public Action<int> AttackIsStart;
    public Action<int> AttackIsEnd;
    public Action<int> AttackIsOver;
    public Action<int> FireRangeDamage;
    public Action<int> ChangeGameSpeed;
    public Action<int> PlayParticleEffect;
    public Action<int> RotateToTarget;
    // The parameter, then the extra event and its parameter handed over by OnChangeState.
    public Action<int, EW_ANI_EVENT_TYPE, int> FireBullet;

    [HideInInspector]
    public int _currentAni = -1;
    [HideInInspector]
    public EW_ANI_EVENT_TYPE _currentEventType = EW_ANI_EVENT_TYPE.NONE;
    [HideInInspector]
    public int _currentEventParam = -1;

    private List<AniClip.ClipData> _clips = new List<AniClip.ClipData>();
    private float _time;
    private float _lastTime;
    private bool _overSent;
    // Bumped by every clip start, so event dispatch stops when a callback starts another clip.
    private int _playSerial;

    private float _aniSpeed = 1.0f;

    // Hit slow-down: speed factor, phase (0 none, 1 slowing, 2 holding, 3 recovering) and rates.
    private float _slowFactor = 1.0f;
    private int _slowPhase;
    private float _slowUp;
    private float _slowDown;
    private float _slowMin;
    private float _slowHold;

    public void ConnectFuntion<T>(ref T target, T func) where T : Delegate
    {
        target = (T)Delegate.Combine(Delegate.Remove(target, func), func);
    }

    public void DisconnectFuntion<T>(ref T target, T func) where T : Delegate
    {
        target = (T)Delegate.Remove(target, func);
    }

    public void ResetAllInterface()
    {
        AnimationOver = null;
        AttackIsStart = null;
        AttackIsEnd = null;
        AttackIsOver = null;
        FireRangeDamage = null;
        ChangeGameSpeed = null;
        PlayParticleEffect = null;
        RotateToTarget = null;
        FireBullet = null;
    }

    /// <summary>
    /// Loads the clip table from the given AniClip, or from one on this object or under the owner.
    /// Clips already known keep their codes and take the new data.
    /// </summary>
    public void RefreshAniInfo(AniClip aniClip)
    {
        if (aniClip == null)
        {
            aniClip = GetComponent<AniClip>();
        }
        if (aniClip == null && _owner != null)
        {
            aniClip = _owner.GetComponentInChildren<AniClip>();
        }
        if (aniClip == null || aniClip._clips == null)
        {
            return;
        }
        for (int i = 0; i < aniClip._clips.Length; i++)
        {
            AniClip.ClipData data = aniClip._clips[i];
            if (data == null)
            {
                continue;
            }
            int code = FindClip(data.name);
            if (code < 0)
            {
                _clips.Add(data);
            }
            else
            {
                _clips[code] = data;
            }
        }
    }

    private int FindClip(string name)
    {
        for (int i = 0; i < _clips.Count; i++)
        {
            if (_clips[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetAniCode(string name)
    {
        int code = FindClip(name);
        if (code < 0)
        {
            AniClip.ClipData data = new AniClip.ClipData();
            data.name = name;
            _clips.Add(data);
            code = _clips.Count - 1;
        }
        return code;
    }

    private AniClip.ClipData GetClip(int code)
    {
        if (code < 0 || code >= _clips.Count)
        {
            return null;
        }
        return _clips[code];
    }

    public void SetAniLoop(int code, WrapMode wrapMode)
    {
        AniClip.ClipData data = GetClip(code);
        if (data != null)
        {
            data.loop = (wrapMode == WrapMode.Loop);
        }
    }

    public void SetAniInitiative(int code, bool initiative)
    {
        AniClip.ClipData data = GetClip(code);
        if (data != null)
        {
            data._initiative = initiative;
        }
    }

    public AniClip.ClipData ClipInfo
    {
        get { return GetClip(_currentAni); }
    }

    public float GetCurrentAniLength()
    {
        AniClip.ClipData data = GetClip(_currentAni);
        return data != null ? data.length : 0.0f;
    }

    public void OnChangeState(int code)
    {
        OnChangeState(code, false);
    }

    public void OnChangeState(int code, bool force)
    {
        _currentEventType = EW_ANI_EVENT_TYPE.NONE;
        _currentEventParam = -1;
        SendChangeState(code, force);
        OnChangeStateInteral(code, force, -1.0f);
    }

    /// <summary>
    /// Forced change that also sets the play speed.
    /// </summary>
    public void OnChangeState(int code, bool force, float speed)
    {
        _currentEventType = EW_ANI_EVENT_TYPE.NONE;
        _currentEventParam = -1;
        SendChangeState(code, force);
        OnChangeStateInteral(code, force, speed);
    }

    /// <summary>
    /// Change that carries an extra event for the clip's FireBullet callback.
    /// </summary>
    public void OnChangeState(int code, EW_ANI_EVENT_TYPE eventType, int eventParam)
    {
        _currentEventType = eventType;
        _currentEventParam = eventParam;
        SendChangeState(code, false);
        OnChangeStateInteral(code, false, -1.0f);
    }

    private void SendChangeState(int code, bool force)
    {
        if (_owner != null && _owner.IsNetworkSyncEnabled && _owner.IsMine)
        {
            _owner.SendRPC("OnRPCChangeState", RPCMode.Others, code, force, (int)_currentEventType, _currentEventParam);
        }
    }

    /// <summary>
    /// Starts the clip from its beginning. A looping clip already playing is left running unless
    /// forced. A speed of zero or more replaces the play speed.
    /// </summary>
    public void OnChangeStateInteral(int code, bool force, float speed)
    {
        if (speed >= 0.0f)
        {
            _aniSpeed = speed;
        }
        AniClip.ClipData data = GetClip(code);
        if (!force && code == _currentAni && data != null && data.loop)
        {
            return;
        }
        _currentAni = code;
        _time = 0.0f;
        _lastTime = -1.0f;
        _overSent = false;
        _playSerial++;
    }

    /// <summary>
    /// True once a clip that does not loop has played to its end (or when no clip plays).
    /// </summary>
    public bool AllOver()
    {
        AniClip.ClipData data = GetClip(_currentAni);
        if (data == null)
        {
            return true;
        }
        return !data.loop && _time >= data.length;
    }

    public void SetAniSpeed(float speed)
    {
        _aniSpeed = speed;
    }

    /// <summary>
    /// Hit feel: the speed factor falls toward min at down per second, stays there minTime
    /// seconds, then climbs back to 1 at up per second.
    /// </summary>
    public void SlowDownAnimation(float up, float down, float min, float minTime)
    {
        _slowUp = up;
        _slowDown = down;
        _slowMin = min;
        _slowHold = minTime;
        _slowPhase = 1;
    }

    public void RecoverToNormalSpeed()
    {
        _slowFactor = 1.0f;
        _slowPhase = 0;
    }

    private void UpdateSlowDown(float deltaTime)
    {
        switch (_slowPhase)
        {
            case 1:
                _slowFactor -= _slowDown * deltaTime;
                if (_slowDown <= 0.0f || _slowFactor <= _slowMin)
                {
                    _slowFactor = _slowMin;
                    _slowPhase = 2;
                }
                break;
            case 2:
                _slowHold -= deltaTime;
                if (_slowHold <= 0.0f)
                {
                    _slowPhase = 3;
                }
                break;
            case 3:
                _slowFactor += _slowUp * deltaTime;
                if (_slowUp <= 0.0f || _slowFactor >= 1.0f)
                {
                    RecoverToNormalSpeed();
                }
                break;
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        UpdateSlowDown(deltaTime);

        AniClip.ClipData data = GetClip(_currentAni);
        if (data == null)
        {
            return;
        }

        int serial = _playSerial;
        _time += deltaTime * _aniSpeed * _slowFactor;

        // A looping clip fires the events up to its end, then starts its next round.
        while (data.loop && data.length > 0.0f && _time >= data.length)
        {
            if (!FireEvents(data, _lastTime, data.length, serial))
            {
                return;
            }
            _time -= data.length;
            _lastTime = -1.0f;
        }

        if (!FireEvents(data, _lastTime, _time, serial))
        {
            return;
        }
        _lastTime = _time;

        if (!data.loop && _time >= data.length && !_overSent)
        {
            _overSent = true;
            if (data._initiative && !HasEvent(data, "AnimationOver") && AnimationOver != null)
            {
                AnimationOver(0);
            }
        }
    }

    private static bool HasEvent(AniClip.ClipData data, string function)
    {
        if (data._events != null)
        {
            for (int i = 0; i < data._events.Length; i++)
            {
                if (data._events[i] != null && data._events[i]._function == function)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Fires the events in (from, to]; false when a callback started another clip.
    private bool FireEvents(AniClip.ClipData data, float from, float to, int serial)
    {
        if (data._events == null)
        {
            return true;
        }
        for (int i = 0; i < data._events.Length; i++)
        {
            AniClip.ClipEvent e = data._events[i];
            if (e == null || e._time <= from || e._time > to)
            {
                continue;
            }
            SendEvent(e._function, e._param);
            if (serial != _playSerial)
            {
                return false;
            }
        }
        return true;
    }

    private void SendEvent(string function, int param)
    {
        Action<int> callback = null;
        switch (function)
        {
            case "AnimationOver": callback = AnimationOver; break;
            case "AttackIsStart": callback = AttackIsStart; break;
            case "AttackIsEnd": callback = AttackIsEnd; break;
            case "AttackIsOver": callback = AttackIsOver; break;
            case "FireRangeDamage": callback = FireRangeDamage; break;
            case "ChangeGameSpeed": callback = ChangeGameSpeed; break;
            case "PlayParticleEffect": callback = PlayParticleEffect; break;
            case "RotateToTarget": callback = RotateToTarget; break;
            case "FireBullet":
                if (FireBullet != null)
                {
                    FireBullet(param, _currentEventType, _currentEventParam);
                }
                return;
        }
        if (callback != null)
        {
            callback(param);
        }
    }
}
