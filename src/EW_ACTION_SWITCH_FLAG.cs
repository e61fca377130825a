/*
 * Bit positions of ActionController's action-switch bitfield (32 bits). The bits gate movement,
 * yaw, damage, input and network behaviour; ActionSwitch, EW_ACTION, EW_ACTION_FLAG,
 * EW_ActionSwitch and EW_ACTION_SWITCH name the same bits for other callers, and use the spare
 * bits 24 to 31 for marks only their own code reads.
 */
public enum EW_ACTION_SWITCH_FLAG
{
    IS_ANIAMTION_RUN = 0,
    IS_UNCOUNTABLE = 1,
    IS_GOD = 2,
    IS_SUPER_ARMOR = 3,
    IS_SPEED_PLUS_SUN = 4,
    IS_FREEZE = 5,
    IS_SLOW = 6,
    IS_FAKE_DEAD = 7,
    CANNOT_HURT = 8,
    IS_DOT_IMMUNE = 9,
    IS_ALWAYS_IDLE = 10,
    IS_SPEED_PLUS_LV1 = 11,
    IS_SPEED_PLUS_LV2 = 12,
    CAN_BE_BLOCK = 13,
    IS_RAGE_COST_FREE = 14,
    HAS_STORE_ATTACK = 15,
    CANNOT_MOVE = 16,
    CAN_NOT_CHANGE_YAW = 17,
    NOT_ACCEPT_INPUT = 18,
    REBORN = 19,
    NETWORK_SYMMETRIC = 20,
    NETWORK_SYNC_ARROW = 21,
    NETWORK_ASYMMETRIC = 22,
    NETWORK_REMOTE = 23,
}
