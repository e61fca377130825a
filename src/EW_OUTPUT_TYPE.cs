/*
 * Categories of the debug console's output.
 */
public enum EW_OUTPUT_TYPE
{
    DAMAGE = 0,
    NETWORK,
    SCORE,
    SAVE,
}
