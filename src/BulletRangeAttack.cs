/*
 * An area blast a bullet lets off when it bursts: every unit of the other side within _range
 * takes a hit of _hitType.
 */
[System.Serializable]
public class BulletRangeAttack
{
    public float _range = 2.0f;
    public EW_HIT_TYPE _hitType = EW_HIT_TYPE.NORMAL;
}
