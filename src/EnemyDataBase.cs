/*
 * Asset holding the enemy table of one player count.
 */
using UnityEngine;

public class EnemyDataBase : ScriptableObject
{
    public EnemyData[] _dataTable = new EnemyData[0];
}
