/*
 * Asset storing the deconstruction weight table as an array of rows.
 */
using UnityEngine;

//=====DATA CLASSES=========================================================================

public class DeconstructDataBase : ScriptableObject
{
    public DeconstructData[] _dataTable;
}
