// Stand-in for EZ GUI's UIPanelTab, no drawing: a radio control among the tabs beside it (same
// parent). Setting Value true, or a tap, selects it, clears the other tabs and brings in its panel
// through its panel manager (or the manager above the panel, else the panel alone).
using UnityEngine;

public class UIPanelTab : AutoSpriteControlBase
{
    public UIPanelManager panelManager;
    public UIPanelBase panel;

    bool selected;

    public bool Value
    {
        get { return selected; }
        set
        {
            selected = value;
            if (!value)
                return;
            if (transform.parent != null)
            {
                foreach (UIPanelTab tab in transform.parent.GetComponentsInChildren<UIPanelTab>(true))
                {
                    if (tab != this && tab.transform.parent == transform.parent)
                        tab.selected = false;
                }
            }
            if (panel == null)
                return;
            UIPanelManager manager = panelManager;
            if (manager == null && panel.transform.parent != null)
                manager = panel.transform.parent.GetComponent<UIPanelManager>();
            if (manager != null)
                manager.BringIn(panel);
            else
                panel.BringIn();
        }
    }

    protected override void OnTap()
    {
        Value = true;
    }
}
