/*
 * Base of an equipment piece worn by a unit (Attacker for weapons, Defender for armour). It holds
 * the piece's attribute list and adds those stats to its wearer (AddToTarget). EQUIP_TYPE names
 * the hand slots of the equipment arrays.
 */
public class EquipBase : IObjectEW
{
    public enum EQUIP_TYPE
    {
        HAND_WEAPON = (int)EW_EQUIP_TYPE.WEAPON_1_1,
        HEAVY_WEAPON = (int)EW_EQUIP_TYPE.WEAPON_1_2,
    }

    public EquipAttList _attributeList;

    /// <summary>
    /// Adds every attribute of the piece to the wearer's stat slot it names; the first attribute,
    /// the piece's base value, is also added to baseValue.
    /// </summary>
    public void AddToTarget(ref float[] hitParams, ref float baseValue)
    {
        if (_attributeList == null || _attributeList._equipAttributes == null)
        {
            return;
        }
        for (int i = 0; i < _attributeList._equipAttributes.Length; i++)
        {
            EquipAttributes att = _attributeList._equipAttributes[i];
            if (att == null)
            {
                continue;
            }
            int slot = (int)att.HitParames;
            if (slot >= 0 && slot < hitParams.Length)
            {
                // Attributes are whole percent points; the critical slots hold fractions.
                bool percent = att.HitParames == EW_HIT_PARAMS.CRITICAL || att.HitParames == EW_HIT_PARAMS.CRITICAL_DAMAGE;
                hitParams[slot] += percent ? att.HitValues * 0.01f : att.HitValues;
            }
            if (i == 0)
            {
                baseValue += att.HitValues;
            }
        }
    }
}
