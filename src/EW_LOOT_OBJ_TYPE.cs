/*
 * What a dropped loot object holds.
 */
public enum EW_LOOT_OBJ_TYPE
{
    LOOT_NONE = 0,
    LOOT_MONEY,
    LOOT_ELEMENT,
    LOOT_EQUIPMENT,
}
