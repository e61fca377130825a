/*
 * A money drop: coins burst out with MoveSpeed, fall back under gravity to the ground, and after
 * _collectTime seconds fly into the player's purse: MoneyCount soft currency goes to the profile
 * and the drop goes away. There is no renderer: the coins only move their object.
 */
using UnityEngine;

public class ParticleLoot : MonoBehaviour
{
    public float _collectTime = 1.0f;
    public float _gravity = 9.8f;

    private int _moneyCount = 0;
    private Vector3 _moveSpeed = Vector3.zero;
    private float _time = 0f;
    private bool _isCollected = false;

    public int MoneyCount
    {
        get { return _moneyCount; }
        set { _moneyCount = value; }
    }

    public Vector3 MoveSpeed
    {
        get { return _moveSpeed; }
        set { _moveSpeed = value; }
    }

    void Update()
    {
        if (_isCollected)
        {
            return;
        }
        float dt = Time.deltaTime;
        _time += dt;
        Vector3 pos = transform.position + _moveSpeed * dt;
        _moveSpeed.y -= _gravity * dt;
        if (pos.y <= 0f)
        {
            pos.y = 0f;
            _moveSpeed = Vector3.zero;
        }
        transform.position = pos;
        if (_time >= _collectTime)
        {
            Collect();
        }
    }

    public void Collect()
    {
        if (_isCollected)
        {
            return;
        }
        _isCollected = true;
        if (GameManager.Instance != null && _moneyCount > 0)
        {
            GameManager.Instance.PlayerProfile.AddSoftCurrency(_moneyCount);
        }
        Destroy(gameObject);
    }
}
