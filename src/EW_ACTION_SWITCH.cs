/*
 * Action-switch bits as the dragon boss names them, on the shared bits where the boss does what
 * the unit's own states do (a hurt locks yaw and movement and ends with the uncountable and
 * no-hurt bits cleared; "cannot be taunted" is the synced bit that makes the owner tell the other
 * peers; "cannot be knocked", which the flight and the crystal stage hold, is the bit on which a
 * unit takes no hit at all). The boss's other marks live in the spare bits.
 */
public enum EW_ACTION_SWITCH
{
    SWITCH_CANNOT_BE_KILLED = EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE,
    SWITCH_SUPER_BODY = EW_ACTION_SWITCH_FLAG.IS_SUPER_ARMOR,
    SWITCH_IS_HURTING = EW_ACTION_SWITCH_FLAG.CANNOT_HURT,
    SWITCH_CANNOT_ATTACK = EW_ACTION_SWITCH_FLAG.CANNOT_MOVE,
    SWITCH_CANNOT_MOVE = EW_ACTION_SWITCH_FLAG.CAN_NOT_CHANGE_YAW,
    SWITCH_CANNOT_BE_TAUNTED = EW_ACTION_SWITCH_FLAG.NETWORK_SYNC_ARROW,
    SWITCH_CANNOT_BE_KNOCK = EW_ACTION_SWITCH_FLAG.IS_ALWAYS_IDLE,
    SWITCH_SUPER_HIT = 27,
}
