/*
 * Counts the local player's combo. Hits raise CurrentCount; a strong hit taken resets it, and it
 * also drops back to zero once COMBO_KEEP_TIME seconds pass without a hit. Every HITS_PER_LEVEL
 * hits the combo reaches a higher critical level, up to MAX_CRI_LEVEL: the critical bar shows it
 * and each level adds rage to every landed attack.
 */
using UnityEngine;

public class ComboCounter
{
    public const float COMBO_KEEP_TIME = 3.0f;
    public const int HITS_PER_LEVEL = 10;
    public const int MAX_CRI_LEVEL = 3;
    public const float POWER_POINT_PER_LEVEL = 1.0f;

    private static ComboCounter _instance = null;

    private int _currentCount = 0;
    private int _criLevel = 0;
    private float _lastHitTime = 0f;

    public static ComboCounter Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ComboCounter();
            }
            return _instance;
        }
    }

    public int CurrentCount
    {
        get
        {
            if (_currentCount > 0 && Time.time - _lastHitTime > COMBO_KEEP_TIME)
            {
                SetCount(0);
            }
            return _currentCount;
        }
        set
        {
            SetCount(value);
        }
    }

    /// <summary>
    /// Index of the critical bar animation for the level reached: 0 for the first level.
    /// </summary>
    public int CurrentCriLevel
    {
        get { return Mathf.Max(_criLevel - 1, 0); }
    }

    /// <summary>
    /// Extra rage per landed attack: 1 per level reached, so 25 hits give 2.
    /// </summary>
    public float CurrentPowerPointIncrease
    {
        get { return _criLevel * POWER_POINT_PER_LEVEL; }
    }

    private void SetCount(int count)
    {
        _currentCount = count < 0 ? 0 : count;
        _lastHitTime = Time.time;
        int level = Mathf.Min(_currentCount / HITS_PER_LEVEL, MAX_CRI_LEVEL);
        bool levelUp = level > _criLevel;
        _criLevel = level;
        if (levelUp && EZCriticalBar.Instance != null)
        {
            EZCriticalBar.Instance.Show(true);
        }
    }
}
