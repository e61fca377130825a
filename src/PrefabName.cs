/*
 * Sits on an equipment prefab and names the item it is (the item table's _nameId).
 */
using UnityEngine;

public class PrefabName : MonoBehaviour
{
    public string _name;

    public string Name
    {
        get { return _name; }
    }
}
