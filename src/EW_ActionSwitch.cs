/*
 * Action-switch bits the warrior defence sets while guarding. CanParry is the bit that makes a
 * unit block (CAN_BE_BLOCK); the other marks are only set and cleared, in spare bits.
 */
public static class EW_ActionSwitch
{
    public const int CanParry = (int)EW_ACTION_SWITCH_FLAG.CAN_BE_BLOCK;
    public const int CanSkillCancel = 24;
    public const int CanDodge = 25;
    public const int RecoverHPWithWeak = 26;
    public const int CanAttackCancel = 31;
    public const int StartDamageDown = 31;
}
