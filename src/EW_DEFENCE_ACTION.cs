/*
 * Steps of a block. Up to FAIL the value is also the clip index in the defence module's clip list
 * (PREPARE, the looping HOLD, RELEASE, RECOIL, FAIL); the parry clips are chosen by upgrade level,
 * and DISABLE plays nothing.
 */
public enum EW_DEFENCE_ACTION
{
    PREPARE = 0,
    HOLD,
    RELEASE,
    RECOIL,
    FAIL,
    PARRYATT,
    PARRYATT1,
    DISABLE,
}
