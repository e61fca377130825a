/*
 * Every item of the item lists keyed by its _nameId, for lookups by id (null when unknown) and
 * for walking all items. It also hands out the store offers (StoreDatabase).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemDatabase : IEnumerable<ItemData>
{
    private Dictionary<string, ItemData> _database = new Dictionary<string, ItemData>();
    private StoreDatabase _storeDatabase = new StoreDatabase();

    public ItemDatabase(ItemDataList[] lists)
    {
        if (lists == null)
        {
            return;
        }
        foreach (ItemDataList list in lists)
        {
            foreach (ItemData data in list.Items)
            {
                if (_database.ContainsKey(data._nameId))
                {
                    Debug.LogError("Duplicated item found in database: " + data._nameId);
                    continue;
                }
                _database.Add(data._nameId, data);
            }
        }
    }

    public ItemData this[string id]
    {
        get
        {
            ItemData data;
            if (id != null && _database.TryGetValue(id, out data))
            {
                return data;
            }
            return null;
        }
    }

    public StoreDatabase StoreDatabase
    {
        get { return _storeDatabase; }
    }

    public IEnumerator<ItemData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
