/*
 * Stages of the dragon boss in the order it goes through them (UpdateBossStage adds one): the
 * first fight, a flight, the crystal stage, a tired stage, the golden rage, a second flight, the
 * second crystal and tired stages, and the last stand. The value also indexes the per-stage AI
 * tuning table.
 */
public enum EW_ENEMY_STATE_STAGE
{
    STAGE_1 = 0,
    FLY_1,
    STAGE_2,
    STAGE_3,
    STAGE_4,
    FLY_2,
    STAGE_5,
    STAGE_6,
    STAGE_7,
}
