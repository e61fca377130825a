/*
 * Action-switch bits as the warrior player code names them. Invincible is CANNOT_HURT, invisible
 * (dying or reviving) ignores hits like IS_FAKE_DEAD, a network mirror is NETWORK_REMOTE; the
 * player-only marks live in the spare bits. Dying and airborne are only cleared, and share the
 * dead and flying bits.
 */
public static class ActionSwitch
{
    public const int ACTION_SWITCH_INVINCIBLE = (int)EW_ACTION_SWITCH_FLAG.CANNOT_HURT;
    public const int ACTION_SWITCH_INVISIBLE = (int)EW_ACTION_SWITCH_FLAG.IS_FAKE_DEAD;
    public const int ACTION_SWITCH_NETWORK_INVISIBLE = (int)EW_ACTION_SWITCH_FLAG.NETWORK_ASYMMETRIC;
    public const int ACTION_SWITCH_NETWORK_MIRROR = (int)EW_ACTION_SWITCH_FLAG.NETWORK_REMOTE;
    public const int ACTION_SWITCH_DEAD = 24;
    public const int ACTION_SWITCH_DYING = ACTION_SWITCH_DEAD;
    public const int ACTION_SWITCH_FLYING = 25;
    public const int ACTION_SWITCH_AIRBORNE = ACTION_SWITCH_FLYING;
    public const int ACTION_SWITCH_LIMITED_BUFF = 26;
    public const int ACTION_SWITCH_PLAYER_COPY = 27;
    public const int ACTION_SWITCH_IS_NOT_PLAYER_SELF = 28;
    public const int ACTION_SWITCH_ATTACK_BUFF = 29;
    public const int ACTION_SWITCH_DEFEND_BUFF = 30;
    public const int ACTION_SWITCH_SPECIAL_WARRIOR = 31;
}
