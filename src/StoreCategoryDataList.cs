/*
 * Asset holding the store categories in the order the store lists them.
 */
using UnityEngine;

public class StoreCategoryDataList : ScriptableObject
{
    public StoreCategoryData[] _categories = new StoreCategoryData[0];

    /// <summary>
    /// The name string id of a category, empty for an unknown id.
    /// </summary>
    public string GetCategoryName(string categoryId)
    {
        foreach (StoreCategoryData data in _categories)
        {
            if (data._categoryId == categoryId)
            {
                return data.CategoryName;
            }
        }
        return string.Empty;
    }
}
