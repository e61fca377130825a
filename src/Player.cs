/*
 * Marks the actor as the player before the base Awake initialization runs.
 */
using UnityEngine;


public class Player : ActionController
{
    #region public function
    // Use this for initialization

    protected override void Awake()
    {
        this.ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;
        base.Awake();
    }

    #endregion
}
