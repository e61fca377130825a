/*
 * An indicator arrow. An enemy's arrow stands at the local player (PlayerTransform) and points at
 * the enemy (Self); a player's arrow hangs at its Anchor over that player. Dismiss hands it back
 * to the object pool.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public ARROW_TYPE _type = ARROW_TYPE.ENEMY_INDICATOR;
    // Distance from the player at which an enemy arrow stands.
    public float _radius = 1.5f;

    private Transform _self;
    private Transform _playerTransform;
    private Transform _anchor;

    public Transform Self
    {
        get { return _self; }
        set { _self = value; }
    }

    public Transform PlayerTransform
    {
        get { return _playerTransform; }
        set { _playerTransform = value; }
    }

    public Transform Anchor
    {
        get { return _anchor; }
        set { _anchor = value; }
    }

    void LateUpdate()
    {
        if (_self == null)
        {
            return;
        }
        if (_type == ARROW_TYPE.ENEMY_INDICATOR)
        {
            if (_playerTransform == null)
            {
                return;
            }
            Vector3 direction = _self.position - _playerTransform.position;
            direction.y = 0.0f;
            if (direction.sqrMagnitude > 0.0001f)
            {
                direction.Normalize();
                transform.position = _playerTransform.position + direction * _radius;
                transform.forward = direction;
            }
        }
        else
        {
            transform.position = (_anchor != null ? _anchor : _self).position;
        }
    }

    public void Dismiss()
    {
        _self = null;
        _anchor = null;
        if (GameObjectPool.Instance != null)
        {
            GameObjectPool.Instance.Release(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
