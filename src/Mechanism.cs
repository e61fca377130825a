/*
 * A level mechanism: a unit of its own kind (OBJ_MECHANISM) that fights through the usual state
 * machine, with the objects that may be hidden until it acts (MightUnseenObjects).
 */
using UnityEngine;

public class Mechanism : ActionController
{
    public GameObject[] _mightUnseenObjects = new GameObject[0];

    public GameObject[] MightUnseenObjects
    {
        get { return _mightUnseenObjects; }
    }

    protected override void Awake()
    {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_MECHANISM;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
