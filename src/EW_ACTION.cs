/*
 * Action-switch bits as the network sync code names them: invincible, god, no damage, charging,
 * and the synced attack and defence buffs.
 */
public static class EW_ACTION
{
    public const int SWITCH_INVINCIBLE = ActionSwitch.ACTION_SWITCH_INVINCIBLE;
    public const int SWITCH_GOD = (int)EW_ACTION_SWITCH_FLAG.IS_GOD;
    public const int SWITCH_NODAMAGE = (int)EW_ACTION_SWITCH_FLAG.IS_UNCOUNTABLE;
    public const int SWITCH_CHARGING = (int)EW_ACTION_SWITCH_FLAG.HAS_STORE_ATTACK;
    public const int SWITCH_ATTACK_GROGGY = ActionSwitch.ACTION_SWITCH_ATTACK_BUFF;
    public const int SWITCH_DEFENCE_MAX = ActionSwitch.ACTION_SWITCH_DEFEND_BUFF;
}
