/*
 * What a mission counts: kills, coins, combos, floors, towers, player levels, multiplayer games
 * and skill or weapon upgrades.
 */
public enum MissionType
{
    KillEnemy = 0,
    CollectCoins,
    Combo,
    FloorClear,
    FinishTower,
    Levelup,
    MultiPlay,
    SkillUpgrade,
    UpgradeWeapon,
}
