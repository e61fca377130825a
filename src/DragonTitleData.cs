/*
 * A dragon title: id, name string id, the dragon points it needs and its picture.
 */
using UnityEngine;
using System;

[Serializable]
public class DragonTitleData
{
    public string _id;
    public string _name;
    public int _pointsNeed;
    public GameObject _picPrefab;

    public GameObject PicPrefab
    {
        get
        {
            if (_picPrefab == null)
            {
                _picPrefab = Resources.Load("Titles/" + _id) as GameObject;
            }
            return _picPrefab;
        }
    }
}
