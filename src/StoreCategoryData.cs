/*
 * A category of the store list: its id and the string id of its name.
 */
using System;

[Serializable]
public class StoreCategoryData
{
    public string _categoryId;
    public string _categoryName;

    public string CategoryId
    {
        get { return _categoryId; }
    }

    public string CategoryName
    {
        get { return _categoryName; }
    }
}
