/*
 * Steps of a charged attack: gathering power, holding it, and the release (step 2, after which
 * the charging effects stop).
 */
public enum EW_CHARGE_ACTION
{
    PREPARE = 0,
    CHARGING,
    RELEASE,
}
