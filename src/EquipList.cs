/*
 * Sits on an equipment prefab and lists its model pieces with the name of the character node
 * each one is attached to.
 */
using UnityEngine;
using System;

public class EquipList : MonoBehaviour
{
    [Serializable]
    public class EquipModel
    {
        public string _name = string.Empty;
        public GameObject _model;
    }

    public EquipModel[] _modelList;
}
