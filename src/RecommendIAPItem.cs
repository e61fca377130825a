/*
 * One offer shown in the recommended-purchase popup: its name, gem or coin count, free bonus
 * text, icon and buy button.
 */
using UnityEngine;

public class RecommendIAPItem
{
    public string _displayName;
    public string _itemCount;
    public string _freeItemCount;
    public GameObject _itemIcon;
    public ButtonConfig _buttonConfig;
}
