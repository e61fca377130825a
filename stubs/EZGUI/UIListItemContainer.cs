// Stand-in for EZ GUI's UIListItemContainer, no drawing: a scroll list entry that holds other
// controls and carries the caller's Data.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
    object data;

    public object Data
    {
        get { return data; }
        set { data = value; }
    }
}
