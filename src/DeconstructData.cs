/*
 * Serializable row holding the integer weight array for one deconstruction entry.
 */
using UnityEngine;
using System;

//=====SERIALIZABLE CLASSES=========================================================================

[Serializable]
public class DeconstructData
{
    public int[] _weight;
}
