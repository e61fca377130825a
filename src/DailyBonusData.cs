/*
 * One daily login reward: its type, item id for item rewards, amount and thumbnail prefab.
 */
using System;
using UnityEngine;

//=====SERIALIZABLE CLASSES=========================================================================

[Serializable]
public class DailyBonusData
{
    public DailyBonusRewardType _type;
    public string _itemId;
    public int _amount;
    public GameObject _thumPrefab;
}
