/*
 * Element definition: an ItemData of kind element whose _level is the element level that
 * forging and element combining count.
 */
using System;

[Serializable]
public class ElementData : ItemData
{
}
