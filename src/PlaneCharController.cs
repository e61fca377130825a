/*
 * Moves a character over the current collision tile instead of through physics. Each Move adds the
 * motion to a position, lets CollisionTile._currentTile adjust it and report grounding, writes the
 * result to the local position, and stores the actual displacement in _motion. With collision
 * enabled, the position is tracked in _lastPos, which Init snaps to the ground on every OnEnable.
 * Otherwise the transform's own position is used.
 */
using UnityEngine;

public class PlaneCharController : CharController
{
    private Vector3 _lastPos;
    private bool _isGrounded = true;
    private bool _isEnableCollision = false;
    private float _radius = 0;

    public override float Raduis { get { return _radius; } }

    public override void Move(Vector3 motion)
    {
        if (_isEnableCollision)
        {
            MoveWithCollision(motion);
        }
        else
        {
            MoveWithoutCollision(motion);
        }
    }

    protected void MoveWithCollision(Vector3 motion)
    {
        Vector3 pos = this._lastPos + motion;

        _isGrounded = CollisionTile._currentTile.UpdateTransform(ref pos, _lastPos);

        this._thisTransform.localPosition = pos;

        // _motion is the displacement after the tile's correction: if the tile cuts a step of 1
        // down to 0.4, _motion records 0.4.
        this._motion = pos - this._lastPos;

        this._lastPos = pos;
    }
    protected void MoveWithoutCollision(Vector3 motion)
    {
        Vector3 oldPos = this._thisTransform.localPosition;
        Vector3 pos = oldPos + motion;
        _isGrounded = CollisionTile._currentTile.UpdateTransform(ref pos, oldPos);
        this._motion = pos - oldPos;
        this._thisTransform.localPosition = pos;
    }


    public override bool isGrounded() { return _isGrounded; }

    protected override void Init()
    {
        base.Init();
        this._lastPos = this._thisTransform.localPosition;
        CollisionTile._currentTile.FallDownToGround(ref _lastPos);
        this._isGrounded = true;
        // The radius is the mean of the collider's x and z half-extents, so extents of 0.4 and 0.6
        // give 0.5.
        this._radius = (gameObject.collider.bounds.extents.x + gameObject.collider.bounds.extents.z) * 0.5f;
    }

    private void OnEnable()
    {
        Init();
    }

    public override void EnableCollision(bool enabled)
    {
        if (enabled && !_isEnableCollision)
        {
            this._lastPos = this._thisTransform.localPosition;
        }
        _isEnableCollision = enabled;
    }
}
