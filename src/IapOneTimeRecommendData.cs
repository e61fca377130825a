/*
 * Which offer is recommended once to a player whose last purchase was _lastIapId.
 */
using System;

[Serializable]
public class IapOneTimeRecommendData
{
    public string _lastIapId;
    public string _recommendIapId;
}
