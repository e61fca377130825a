/*
 * Recipe that combines elements into the element of the next level: the target element, the
 * two counts of elements used, the coin and gem prices and the success rate.
 */
using System;

[Serializable]
public class ElementConstructionData
{
    public string _targetElementId;
    public int _elementCount1;
    public int _elementCount2;
    public int _scCost;
    public int _hcCost;
    public float _successRate;
}
