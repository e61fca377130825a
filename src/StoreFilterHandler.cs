/*
 * Shows one category's localized name on a filter button; the controller positions it and wires
 * its input.
 */
using UnityEngine;

public class StoreFilterHandler : MonoBehaviour 
{
    public SpriteText _filterName;
    public UIButton _filterButton;

	// Use this for initialization
    public void SetInfo(StoreCategoryData data)
    {
        string categoryName = LanguageTextManager.GetString(data.CategoryName);
        _filterName.Text = categoryName;
    }
}
