/*
 * Direction an AI-driven run takes. The value is also the animation column of the run row
 * (normal run, then forward, back, left and right strafes); WORK_DONE marks a finished run.
 */
public enum EW_RUN_STATE
{
    NORMAL = 0,
    FORWARD,
    BACK,
    LEFT,
    RIGHT,
    WORK_DONE,
}
