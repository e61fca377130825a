/*
 * A boss's AI tuning per stage, indexed by EW_ENEMY_STATE_STAGE.
 */
using UnityEngine;

public class EnemyAIStageOverrideData : ScriptableObject
{
    public AIStageOverrideData[] _enemyAIStageOverrideDataArr = new AIStageOverrideData[0];
}
