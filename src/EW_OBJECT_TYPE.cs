/*
 * What an IObjectEW is: a character (player, enemy, mechanism), a piece of equipment (weapon or
 * armour), a state module (attack, skill) or a bullet.
 */
public enum EW_OBJECT_TYPE
{
    OBJ_CHARACTER = 0,
    OBJ_PLAYER,
    OBJ_ENEMY,
    OBJ_MECHANISM,
    OBJ_ATTACK,
    OBJ_ARMOR,
    OBJ_SKILL,
    OBJ_BULLET,
}
