/*
 * The states of a combat unit. The value is also the row of the unit's animation-code table
 * (ActionController._stateCode has 24 rows, STATE_ATTACK is row 4), and the order is the priority
 * SetNextState uses: a request must rank above a pending one, except that pending states up to
 * STATE_BORN (idle, run, the empty STATE_THREADHOLD) can always be replaced. STATE_SKILL1 is the
 * row the skill module fills, which is the skill state's own row. The last three are only
 * compared by network sync and have no row.
 */
public enum EW_STATE_LIST
{
    STATE_IDLE = 0,
    STATE_RUN,
    STATE_THREADHOLD,
    STATE_BORN,
    STATE_ATTACK,
    STATE_SKILL,
    STATE_SKILL1 = STATE_SKILL,
    STATE_DEFENCE,
    STATE_CHARGE,
    STATE_DASH,
    STATE_PROVOCATE,
    STATE_RUNRANDOM,
    STATE_RUN_SPECIAL,
    STATE_IDLE_SPECIAL,
    STATE_IDLE_1,
    STATE_IDLE_DUAL1,
    STATE_TURN,
    STATE_TIRED,
    STATE_FLY,
    STATE_CUTSCENE,
    STATE_REVIVE,
    STATE_STAND,
    STATE_HURT,
    STATE_DIE,
    STATE_DESTORY,
    STATE_INACTIVE,
    STATE_KNOCKBACK,
    STATE_DOWN,
}
