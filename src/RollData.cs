/*
 * One entry of a loot group: what drops ("money" or an item id), how many, and its weight in the
 * roll.
 */
using System;

[Serializable]
public class RollData
{
    public string _value;
    public int _count = 1;
    public float _weight = 1.0f;
}
