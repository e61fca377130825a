/*
 * The jump buttons of the inventory list; each value is the slot of InventoryController's
 * filter array that holds the first list index of that category.
 */
public enum InventoryFilterType
{
    EW_INVENTORY_FILTER_SINGLE_WEAPON = 0,
    EW_INVENTORY_FILTER_DOUBLE_WEAPON,
    EW_INVENTORY_FILTER_HELM,
    EW_INVENTORY_FILTER_SHOULDER,
    EW_INVENTORY_FILTER_BREAST,
    EW_INVENTORY_FILTER_ARM,
    EW_INVENTORY_FILTER_LEG,
    EW_INVENTORY_FILTER_ELEMENT,
    EW_INVENTORY_FILTER_DRUG,
}
