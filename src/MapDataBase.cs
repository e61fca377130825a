/*
 * Asset holding a group of maps.
 */
using UnityEngine;

public class MapDataBase : ScriptableObject
{
    public MapData[] _dataTable = new MapData[0];
}
