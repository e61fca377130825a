/*
 * Drops a unit's loot when it dies. ActionController calls Loot once with the unit's monster id,
 * loot type, drop rate and roll count; the drops come out of LootManager at the unit's position,
 * launched towards the fire anchors in order (each at its speed) and then with LootManager's
 * default forces. A boss can point the anchors at its loot ports.
 */
using UnityEngine;

public class LootTrigger : MonoBehaviour
{
    [System.Serializable]
    public class LootFireAnchor
    {
        public Transform _anchorPos;
        public float _speed = 5.0f;
    }

    public LootFireAnchor[] _lootFireAnchors = new LootFireAnchor[0];
    /// <summary>
    /// Velocity given to dropped money crates.
    /// </summary>
    public Vector3 _moneyMoveSpeed = new Vector3(0f, 5f, 0f);

    public void Loot(string monsterId, int lootType, float hit, int rollTime)
    {
        Vector3 pos = transform.position;
        Vector3[] fireAnchors = null;
        if (_lootFireAnchors != null && _lootFireAnchors.Length > 0)
        {
            fireAnchors = new Vector3[_lootFireAnchors.Length];
            for (int i = 0; i < _lootFireAnchors.Length; i++)
            {
                LootFireAnchor anchor = _lootFireAnchors[i];
                Vector3 dir = (anchor._anchorPos != null) ? (anchor._anchorPos.position - pos) : Vector3.up;
                dir.Normalize();
                fireAnchors[i] = dir * anchor._speed;
            }
        }
        LootManager.Loot(monsterId, lootType, hit, rollTime, pos, fireAnchors, _moneyMoveSpeed);
    }
}
