/*
 * One entry of an inventory: the item definition, its identity (ItemInfo), its attributes, how
 * many are held (drugs and elements stack) and whether it is new since the player last looked.
 * The score is the attributes' values weighted by CraftManager; forging adds attributes that
 * are not nature attributes, so their number is the forged time.
 */
public class ItemInventory
{
    private ItemData _itemData;
    private ItemInfo _itemInfo;
    private EquipAttList _equipAttList;
    private int _amount;
    private bool _isNew = true;

    public ItemInventory(ItemData itemData, ItemInfo itemInfo, EquipAttList equipAttList, int amount)
    {
        _itemData = itemData;
        _itemInfo = itemInfo;
        _equipAttList = equipAttList;
        _amount = amount;
    }

    public ItemData ItemData
    {
        get { return _itemData; }
    }

    public ItemInfo ItemInfo
    {
        get { return _itemInfo; }
    }

    public EquipAttList EquipAttList
    {
        get { return _equipAttList; }
    }

    public int Amount
    {
        get { return _amount; }
        set { _amount = value; }
    }

    public bool IsNew
    {
        get { return _isNew; }
        set { _isNew = value; }
    }

    public int GetScore()
    {
        if (_equipAttList == null)
        {
            return 0;
        }
        ItemData.ItemType type = ItemData.GetItemType(_itemData);
        float score = 0.0f;
        foreach (EquipAttributes att in _equipAttList._equipAttributes)
        {
            if (type == ItemData.ItemType.Weapon)
            {
                score += att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames, _itemData._level);
            }
            else if (type == ItemData.ItemType.Armor)
            {
                score += att.HitValues * CraftManager.GetArmorAttValue(att.HitParames, _itemData._level);
            }
        }
        return (int)score;
    }

    public int GetForgedTime()
    {
        int count = 0;
        if (_equipAttList != null)
        {
            foreach (EquipAttributes att in _equipAttList._equipAttributes)
            {
                if (!att.IsNature)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Level of the weapon's forge effect, one a forge.
    /// </summary>
    public int GetEffectLevel()
    {
        return GetForgedTime();
    }
}
