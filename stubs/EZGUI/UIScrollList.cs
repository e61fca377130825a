// Stand-in for EZ GUI's UIScrollList, no drawing or scrolling by touch: holds its items as children
// (a prefab given to AddItem is instantiated first), the viewable area, the spacing and the scroll
// position (0 at the start, 1 at the end) set by ScrollListTo.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    public Vector2 viewableArea;
    public float itemSpacing;

    float scrollPos;
    List<GameObject> items = new List<GameObject>();

    public float ScrollPosition
    {
        get { return scrollPos; }
    }

    public void AddItem(GameObject item)
    {
        if (item.IsAsset)
            item = (GameObject)Instantiate(item);
        item.transform.parent = transform;
        items.Add(item);
    }

    public void ClearList(bool destroy)
    {
        foreach (GameObject item in items)
        {
            if (item == null)
                continue;
            if (destroy)
                Destroy(item);
            else
                item.transform.parent = null;
        }
        items.Clear();
        scrollPos = 0f;
    }

    public void ScrollListTo(float pos)
    {
        scrollPos = pos;
    }

    public void SetupCameraAndSizes()
    {
    }
}
