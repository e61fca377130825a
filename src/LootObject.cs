/*
 * An item dropped in combat, waiting on the ground. LootManager fills in the item id, its kind and
 * count. Once the local player comes within _pickUpRadius it is picked up into the level's
 * temporary inventory, which the revive window lists and the victory summary hands over, and the
 * dropped object goes away.
 */
using UnityEngine;

public class LootObject : MonoBehaviour
{
    public float _pickUpRadius = 1.5f;

    private string _lootObjId;
    private EW_LOOT_OBJ_TYPE _lootType = EW_LOOT_OBJ_TYPE.LOOT_NONE;
    private int _lootObjCount = 0;
    private bool _isPicked = false;

    public string LootObjId
    {
        get { return _lootObjId; }
        set { _lootObjId = value; }
    }

    public EW_LOOT_OBJ_TYPE LootType
    {
        get { return _lootType; }
        set { _lootType = value; }
    }

    public int LootObjCount
    {
        get { return _lootObjCount; }
        set { _lootObjCount = value; }
    }

    void Update()
    {
        if (_isPicked || CombatController.Instance == null || CombatController.Instance.Player == null)
        {
            return;
        }
        Vector3 offset = CombatController.Instance.Player.transform.position - transform.position;
        offset.y = 0f;
        if (offset.magnitude <= _pickUpRadius)
        {
            PickUp();
        }
    }

    public void PickUp()
    {
        if (_isPicked)
        {
            return;
        }
        _isPicked = true;
        if (_lootObjId != null && GameManager.Instance != null)
        {
            ItemData data = GameManager.Instance.ItemDatabase[_lootObjId];
            if (data != null && _lootObjCount > 0)
            {
                GameManager.Instance.PlayerProfile.TempInventory.AddItem(data, _lootObjCount);
            }
        }
        Destroy(transform.root.gameObject);
    }
}
