/*
 * Asset holding the store offers of one store configuration.
 */
using UnityEngine;

public class StoreDataList : ScriptableObject
{
    public StoreData[] _dataTable = new StoreData[0];
}
