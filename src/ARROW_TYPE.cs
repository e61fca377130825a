/*
 * What an off-screen arrow points at: an enemy, the local player, or the other player's avatar.
 */
public enum ARROW_TYPE
{
    ENEMY_INDICATOR = 0,
    PLAYER_INDICATOR,
    AVATAR_INDICATOR,
}
