/*
 * Summary of a unit's stats for display and debugging, rebuilt on every spawn: total HP and rage,
 * summed damage and armour over the elements, and critical chance and damage in percent.
 */
[System.Serializable]
public class CharInfo
{
    public float _totalHp;
    public float _totalRage;
    public float _damagePerHit;
    public float _armor;
    public float _criticalChance;
    public float _criticalDamage;
}
