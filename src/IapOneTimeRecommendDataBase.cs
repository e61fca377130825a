/*
 * Asset holding the one-time recommendations and the share of the last purchase's gems below
 * which the player is offered one.
 */
using UnityEngine;

public class IapOneTimeRecommendDataBase : ScriptableObject
{
    public float _recommendHcPercent;
    public IapOneTimeRecommendData[] _dataTable = new IapOneTimeRecommendData[0];
}
