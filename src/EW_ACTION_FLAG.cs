/*
 * Action-switch bits as the mechanism and simple player code names them. An attack sets the same
 * three bits as ActionController's attack state (animation running, yaw locked, cannot move);
 * CAN_CHANGE_BEHIT is the no-hurt bit.
 */
public static class EW_ACTION_FLAG
{
    public const int ACTION_ATTACK = (int)EW_ACTION_SWITCH_FLAG.IS_ANIAMTION_RUN;
    public const int CAN_CHANGE_ATTACK = (int)EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW;
    public const int ACTION_ATTACK1 = (int)EW_ACTION_SWITCH_FLAG.CANNOT_MOVE;
    public const int CAN_CHANGE_BEHIT = (int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT;
}
