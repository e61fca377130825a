/*
 * Asset holding the towers.
 */
using UnityEngine;

public class TowerDataBase : ScriptableObject
{
    public TowerData[] _dataTable = new TowerData[0];
}
