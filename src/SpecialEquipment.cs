/*
 * An equipment item with a special ability: the item id, the ability, its description string
 * id, and the ability's chance and amount.
 */
using System;

[Serializable]
public class SpecialEquipment
{
    public string _itemId;
    public EQUIPMENT_SKILL_TYPE _equipment_skill_type;
    public string _description;
    public float _ratio;
    public float _value;
}
