/*
 * Holds an array of icon prefabs as a Unity asset.
 */
using UnityEngine;

public class StoreIconList : ScriptableObject
{
    public GameObject[] _icons;
}
