/*
 * Asset holding every level of every tower.
 */
using UnityEngine;

public class LevelDataBase : ScriptableObject
{
    public LevelData[] _dataTable = new LevelData[0];
}
