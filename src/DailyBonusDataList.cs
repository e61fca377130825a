/*
 * Asset holding the ordered daily rewards; entry n-1 rewards streak day n.
 */
using UnityEngine;

//=====DATA CLASSES=========================================================================

public class DailyBonusDataList : ScriptableObject
{
    public DailyBonusData[] _items;

    public DailyBonusData[] Items
    {
		get{ return _items; }
    }
}
