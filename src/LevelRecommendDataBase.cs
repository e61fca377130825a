/*
 * Asset holding the recommended equipment of the levels.
 */
using UnityEngine;

public class LevelRecommendDataBase : ScriptableObject
{
    public LevelRecommendData[] _dataTable = new LevelRecommendData[0];
}
