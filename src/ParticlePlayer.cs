/*
 * Sits on a particle effect instance and plays it for its life: the given life time, or _duration
 * when that is negative. While playing it can follow a transform. When the life ends it stops and,
 * unless _dontDestroyWhenDone is set, destroys its object and lets its ParticleManager forget it.
 * There is no renderer: playing only keeps the state that callers and tests read.
 */
using UnityEngine;

public class ParticlePlayer : MonoBehaviour
{
    /// <summary>
    /// Life in seconds used when Init gets a negative life time.
    /// </summary>
    public float _duration = 1.0f;
    public bool _dontDestroyWhenDone = false;

    private int _id = -1;
    private ParticleManager _manager;
    private float _lifeTime;
    private Transform _follow;
    private bool _isFollowing;
    private bool _isPlaying;
    private float _time;
    private float _stopTime = -1f;

    public int Id
    {
        get { return _id; }
    }

    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    /// <summary>
    /// The parent, when given, becomes the transform's parent, so the effect moves with it;
    /// followTarget is followed by position while playing.
    /// </summary>
    public void Init(int id, ParticleManager manager, float lifeTime, Transform parent, Transform followTarget)
    {
        _id = id;
        _manager = manager;
        _lifeTime = lifeTime < 0f ? _duration : lifeTime;
        if (parent != null)
        {
            transform.parent = parent;
        }
        _follow = followTarget;
        _isFollowing = followTarget != null;
        _isPlaying = false;
        _stopTime = -1f;
    }

    /// <summary>
    /// An effect parented in Init already moves with its parent, so this only switches following
    /// a followTarget on or off.
    /// </summary>
    public void SetFollow(bool follow)
    {
        _isFollowing = follow && _follow != null;
    }

    public void Play()
    {
        _time = 0f;
        _stopTime = -1f;
        _isPlaying = true;
        gameObject.SetActiveRecursively(true);
    }

    public void RePlay()
    {
        Play();
    }

    /// <summary>
    /// Ends the effect after delay seconds; a delay of 0 ends it on the next update.
    /// </summary>
    public void Stop(float delay)
    {
        if (_isPlaying)
        {
            _stopTime = _time + Mathf.Max(delay, 0f);
        }
    }

    void Update()
    {
        if (!_isPlaying)
        {
            return;
        }
        if (_isFollowing && _follow != null)
        {
            transform.position = _follow.position;
        }
        _time += Time.deltaTime;
        // A life of 0 or less loops until Stop is called.
        bool lifeOver = _lifeTime > 0f && _time >= _lifeTime;
        bool stopped = _stopTime >= 0f && _time >= _stopTime;
        if (lifeOver || stopped)
        {
            Done();
        }
    }

    private void Done()
    {
        _isPlaying = false;
        if (!_dontDestroyWhenDone)
        {
            if (_manager != null)
            {
                _manager.Forget(_id);
            }
            Destroy(gameObject);
        }
    }
}
