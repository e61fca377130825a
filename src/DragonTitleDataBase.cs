/*
 * Asset holding the dragon titles.
 */
using UnityEngine;

public class DragonTitleDataBase : ScriptableObject
{
    public DragonTitleData[] _dataTable = new DragonTitleData[0];
}
