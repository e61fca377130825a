/*
 * Cost of one forge of an equipment: the elements it uses and its success rate.
 */
using System;

[Serializable]
public class ForgeCostData
{
    public int _elementCost;
    public float _successRate;
}
