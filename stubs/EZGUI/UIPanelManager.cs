// Stand-in for EZ GUI's UIPanelManager, no animation: shows one of its panels (the UIPanelBase
// objects right under it) at a time. BringIn by name, index or panel dismisses the current one and
// brings in the new one; Dismiss dismisses the current one. On Start every panel but the current
// one (else initialPanel, which is then brought in) is dismissed.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
    public UIPanelBase initialPanel;

    UIPanelBase current;

    public UIPanelBase CurrentPanel
    {
        get { return current; }
    }

    void Start()
    {
        UIPanelBase shown = current != null ? current : initialPanel;
        foreach (UIPanelBase panel in Panels())
        {
            if (panel != shown)
                panel.Dismiss();
        }
        if (current == null && initialPanel != null)
            BringIn(initialPanel);
    }

    List<UIPanelBase> Panels()
    {
        List<UIPanelBase> panels = new List<UIPanelBase>();
        foreach (Transform child in transform)
        {
            UIPanelBase panel = child.GetComponent<UIPanelBase>();
            if (panel != null)
                panels.Add(panel);
        }
        return panels;
    }

    public void BringIn(string panelName)
    {
        foreach (UIPanelBase panel in Panels())
        {
            if (panel.name == panelName)
            {
                BringIn(panel);
                return;
            }
        }
        foreach (UIPanelBase panel in GetComponentsInChildren<UIPanelBase>(true))
        {
            if (panel.name == panelName)
            {
                BringIn(panel);
                return;
            }
        }
    }

    public void BringIn(int index)
    {
        List<UIPanelBase> panels = Panels();
        if (index >= 0 && index < panels.Count)
            BringIn(panels[index]);
    }

    public void BringIn(UIPanelBase panel)
    {
        if (current != null && current != panel)
            current.Dismiss();
        current = panel;
        panel.BringIn();
    }

    public void Dismiss()
    {
        UIPanelBase panel = current;
        current = null;
        if (panel != null)
            panel.Dismiss();
    }
}
