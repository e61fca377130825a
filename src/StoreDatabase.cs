/*
 * The store offers of the current store configuration (StoreDataManager, by device language)
 * looked up by id; null while the configuration is not loaded or for an unknown id.
 */
public class StoreDatabase
{
    public StoreData this[string storeId]
    {
        get
        {
            if (StoreDataManager.Instance == null || !StoreDataManager.Instance.IsReady)
            {
                return null;
            }
            return StoreDataManager.Instance.GetStoreData(storeId);
        }
    }
}
