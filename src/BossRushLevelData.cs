/*
 * One boss-challenge level: id, currency rewards, completion limit, index and boss time steps.
 */
using UnityEngine;
using System;

[Serializable]
public class BossRushLevelData
{
    public string _levelId;
    public int _rewardSc;
    public int _rewardHc;
    public int _maxFinishTime;
    public int _index;
    public int[] _bossTimeStep;
}
