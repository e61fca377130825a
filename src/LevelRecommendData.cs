/*
 * What a level asks of the player's equipment: the weapon and armour scores it is meant for,
 * and the store offers recommended when the player falls short (a weapon and each armour slot).
 */
using System;

[Serializable]
public class LevelRecommendData
{
    public string _levelId;
    public int _weaponScore;
    public int _armorScore;
    public string _recommendWeaponId;
    public string _recommendArmorHead;
    public string _recommendArmorShoulder;
    public string _recommendArmorBreast;
    public string _recommendArmorArm;
    public string _recommendArmorLeg;
}
