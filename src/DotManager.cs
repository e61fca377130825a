/*
 * Runs every damage-over-time effect of the combat scene in one slot table. AddDot fills a slot
 * (reusing the unit's old one when given), spawns the kind's particle on the unit and calls the
 * unit's start callback. Each second a slot calls its update callback with ValuePerTimes, and when
 * its LifeTime has run out it calls the end callback, which frees the slot through RemoveAt.
 * ForceRemove drops a slot without callbacks, for units that go away.
 */
using UnityEngine;

public class DotManager : MonoBehaviour
{
    /// <summary>
    /// One running effect. ValueTotal is the whole amount handed to AddDot, and ValuePerTimes the
    /// share dealt each second.
    /// </summary>
    public class Dot
    {
        public EW_HIT_DOT_TYPE_SET DotType = EW_HIT_DOT_TYPE_SET.UNVALID;
        public float ValueTotal;
        public float ValuePerTimes;
        public float LifeTime;
        public int ParticleID = -1;
        public ActionController Owner;
        public System.Action<EW_HIT_DOT_TYPE_SET, int, bool> OnStart;
        public System.Action<EW_HIT_DOT_TYPE_SET, float> OnUpdate;
        public System.Action<EW_HIT_DOT_TYPE_SET, int> OnEnd;
        public float TickTime;
    }

    public const float DOT_INTERVAL = 1.0f;

    /// <summary>
    /// Particle prefab per kind, indexed by EW_HIT_DOT_TYPE_SET; a missing one shows nothing.
    /// </summary>
    public GameObject[] _dotEffects = new GameObject[0];
    /// <summary>
    /// Seconds added to a running effect's life when the same kind lands again.
    /// </summary>
    public float _dotRefreshTime = 2.0f;

    private static DotManager _instance = null;
    private Dot[] _dotArray = new Dot[0];

    public static DotManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DotManager)) as DotManager;
            }
            return _instance;
        }
    }

    public Dot[] DotArray
    {
        get { return _dotArray; }
    }

    public float DotRefreshTime
    {
        get { return _dotRefreshTime; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// times is the life in seconds; 20 over 4 seconds deals 5 a second. id receives the slot.
    /// </summary>
    public void AddDot(EW_HIT_DOT_TYPE_SET dotType, float valueTotal, int times, ActionController owner,
        System.Action<EW_HIT_DOT_TYPE_SET, int, bool> onStart, System.Action<EW_HIT_DOT_TYPE_SET, float> onUpdate,
        System.Action<EW_HIT_DOT_TYPE_SET, int> onEnd, int reuseId, out int id)
    {
        id = (reuseId >= 0 && reuseId < _dotArray.Length && _dotArray[reuseId].DotType == EW_HIT_DOT_TYPE_SET.UNVALID) ? reuseId : FreeSlot();
        Dot dot = _dotArray[id];
        dot.DotType = dotType;
        dot.ValueTotal = valueTotal;
        dot.ValuePerTimes = times > 0 ? valueTotal / times : valueTotal;
        dot.LifeTime = times;
        dot.Owner = owner;
        dot.OnStart = onStart;
        dot.OnUpdate = onUpdate;
        dot.OnEnd = onEnd;
        dot.TickTime = 0f;
        dot.ParticleID = -1;

        int kind = (int)dotType;
        if (ParticleManager.Instance != null && kind < _dotEffects.Length && _dotEffects[kind] != null)
        {
            Vector3 pos = owner.thisTransform.position;
            // A life of 0 keeps the particle until the effect ends and stops it.
            ParticleManager.Instance.InitPlayer(_dotEffects[kind], 0f, ref pos, out dot.ParticleID);
            ParticlePlayer player = ParticleManager.Instance.GetPlayer(dot.ParticleID);
            if (player != null)
            {
                player.transform.parent = owner.thisTransform;
            }
        }

        if (onStart != null)
        {
            onStart(dotType, id, dot.ParticleID >= 0);
        }
    }

    public void RemoveAt(int idx)
    {
        if (idx < 0 || idx >= _dotArray.Length)
        {
            return;
        }
        Dot dot = _dotArray[idx];
        dot.DotType = EW_HIT_DOT_TYPE_SET.UNVALID;
        dot.Owner = null;
        dot.OnStart = null;
        dot.OnUpdate = null;
        dot.OnEnd = null;
        dot.ParticleID = -1;
    }

    public void ForceRemove(int idx)
    {
        if (idx < 0 || idx >= _dotArray.Length || _dotArray[idx].DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
        {
            return;
        }
        if (ParticleManager.Instance != null)
        {
            ParticleManager.Instance.StopParticle(_dotArray[idx].ParticleID, 0f);
        }
        RemoveAt(idx);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        for (int i = 0; i < _dotArray.Length; i++)
        {
            Dot dot = _dotArray[i];
            if (dot.DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
            {
                continue;
            }
            if (dot.Owner == null)
            {
                ForceRemove(i);
                continue;
            }
            EW_HIT_DOT_TYPE_SET type = dot.DotType;
            dot.TickTime += dt;
            while (dot.TickTime >= DOT_INTERVAL && dot.DotType != EW_HIT_DOT_TYPE_SET.UNVALID)
            {
                dot.TickTime -= DOT_INTERVAL;
                if (dot.OnUpdate != null)
                {
                    dot.OnUpdate(type, dot.ValuePerTimes);
                }
            }
            if (dot.DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
            {
                continue;
            }
            dot.LifeTime -= dt;
            if (dot.LifeTime <= 0f)
            {
                if (dot.OnEnd != null)
                {
                    dot.OnEnd(type, i);
                }
                RemoveAt(i);
            }
        }
    }

    private int FreeSlot()
    {
        for (int i = 0; i < _dotArray.Length; i++)
        {
            if (_dotArray[i].DotType == EW_HIT_DOT_TYPE_SET.UNVALID)
            {
                return i;
            }
        }
        int old = _dotArray.Length;
        System.Array.Resize(ref _dotArray, old + 16);
        for (int i = old; i < _dotArray.Length; i++)
        {
            _dotArray[i] = new Dot();
        }
        return old;
    }
}
