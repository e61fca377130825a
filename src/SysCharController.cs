/*
 * The mover CharController gives a character that carries the engine's character controller.
 * A move, kept on the walkable ground by the current CollisionTile when the map has one, goes
 * through that controller, which stops it at a collider, and the actual displacement is kept in
 * _motion for CharController's pushes.
 */
using UnityEngine;

public class SysCharController : CharController
{
    private bool _isGrounded = true;

    public override float Raduis
    {
        get
        {
            Collider c = gameObject.collider;
            return c != null ? (c.bounds.extents.x + c.bounds.extents.z) * 0.5f : 0f;
        }
    }

    public override void Move(Vector3 motion)
    {
        Vector3 oldPos = this._thisTransform.position;
        Vector3 pos = oldPos + motion;
        if (CollisionTile._currentTile != null)
        {
            _isGrounded = CollisionTile._currentTile.UpdateTransform(ref pos, oldPos);
        }
        else
        {
            _isGrounded = pos.y <= 0f;
            if (_isGrounded)
            {
                pos.y = 0f;
            }
        }
        GetComponent<CharacterController>().Move(pos - oldPos);
        this._motion = this._thisTransform.position - oldPos;
    }

    public override bool isGrounded()
    {
        return _isGrounded;
    }
}
