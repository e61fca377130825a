/*
 * The walkable ground of a combat map, for movers that do not use a physics engine. The map is a
 * flat floor at _groundHeight bounded by the _area rectangle (x and z), with blocked rectangles in
 * _blocks. UpdateTransform keeps a move inside the floor: it leaves the area at its edge, slides
 * along a block by keeping the free axis, and lands a position that falls to the floor. Awake makes
 * the scene's tile the current one.
 */
using UnityEngine;

public class CollisionTile : MonoBehaviour
{
    public static CollisionTile _currentTile = null;

    /// <summary>
    /// Walkable rectangle: x, y are the minimum x and z, width and height its size.
    /// </summary>
    public Rect _area = new Rect(-1000f, -1000f, 2000f, 2000f);
    public Rect[] _blocks = new Rect[0];
    public float _groundHeight = 0f;

    void Awake()
    {
        _currentTile = this;
    }

    void OnDestroy()
    {
        if (_currentTile == this)
        {
            _currentTile = null;
        }
    }

    /// <summary>
    /// Corrects pos, the position after a move from oldPos, and returns whether it stands on the
    /// floor. A step into a block keeps only the axis that stays free, and stops if neither does.
    /// </summary>
    public bool UpdateTransform(ref Vector3 pos, Vector3 oldPos)
    {
        pos.x = Mathf.Clamp(pos.x, _area.xMin, _area.xMax);
        pos.z = Mathf.Clamp(pos.z, _area.yMin, _area.yMax);
        if (IsBlocked(pos.x, pos.z))
        {
            if (!IsBlocked(pos.x, oldPos.z))
            {
                pos.z = oldPos.z;
            }
            else if (!IsBlocked(oldPos.x, pos.z))
            {
                pos.x = oldPos.x;
            }
            else
            {
                pos.x = oldPos.x;
                pos.z = oldPos.z;
            }
        }
        if (pos.y <= _groundHeight)
        {
            pos.y = _groundHeight;
            return true;
        }
        return false;
    }

    public void FallDownToGround(ref Vector3 pos)
    {
        pos.y = _groundHeight;
    }

    public bool IsBlocked(float x, float z)
    {
        for (int i = 0; i < _blocks.Length; i++)
        {
            if (_blocks[i].Contains(new Vector2(x, z)))
            {
                return true;
            }
        }
        return false;
    }
}
