/*
 * Asset holding the endless growth rows by level id.
 */
using UnityEngine;

public class EndlessDataBase : ScriptableObject
{
    public EndlessData[] _dataTable = new EndlessData[0];
}
