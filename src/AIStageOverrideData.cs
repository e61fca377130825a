/*
 * AI tuning for one boss stage: the idle time range, the weight of each attack, and the share of
 * full HP below which the boss moves on to its next stage.
 */
[System.Serializable]
public class AIStageOverrideData
{
    public float IdleMin;
    public float IdleMax;
    public int[] AttackWeightArr = new int[0];
    public float HpPercent;
}
