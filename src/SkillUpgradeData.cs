/*
 * One upgrade level of a skill route: the route key ("dash_damage", ...), the level (_index),
 * the player level that unlocks it and its price.
 */
using System;

[Serializable]
public class SkillUpgradeData
{
    public string _attributeId;
    public int _index;
    public int _levelLock;
    public int _scCost;
    public int _hcCost;
}
