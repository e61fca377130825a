/*
 * Kind of a store offer as the store cards show it: one weapon, armour, drug or element, a pack
 * of several items, or a bank (in-app purchase) offer.
 */
public enum EW_STORE_ITEM_TYPE
{
    STORE_ITEM_NONE = 0,
    STORE_ITEM_WEAPON,
    STORE_ITEM_ARMOR,
    STORE_ITEM_DRUG,
    STORE_ITEM_ELEMENT,
    STORE_ITEM_PACK,
    STORE_ITEM_BANK,
}
