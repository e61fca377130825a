// Stand-in for EZ GUI's UIPanel, no animation: a panel (see UIPanelBase).
public class UIPanel : UIPanelBase
{
}
