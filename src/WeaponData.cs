/*
 * Weapon definition extending ItemData: required level, rarity colour index, dragon flag, base
 * attack range and three attribute slots with value ranges and random rates.
 */
using System;

[Serializable]
public class WeaponData : ItemData
{
    public int _enableLevel;
    public int _rareColor;
    public int _basicAttMin;
    public int _basicAttMax;
    public string _attrId1;
    public int _attrMin1;
    public int _attrMax1;
    public string _attrId2;
    public int _attrMin2;
    public int _attrMax2;
    public string _attrId3;
    public int _attrMin3;
    public int _attrMax3;
    public float _randomRate1;
    public float _randomRate2;
    public float _randomRate3;
    public bool _isDragon;
}
