// Stand-in for EZ GUI's UIPanelBase, no animation: a panel's transitions end at once. BringIn
// activates the panel's GameObject and shows it; Dismiss takes it out of view (as a dismiss
// transition moves a panel off screen) and leaves it active, so the scripts on it keep running.
// IsShowing tells which (a panel shows until dismissed). When a transition ends, the delegates
// added with AddTempTransitionDelegate run once (with the panel and the transition) and are dropped.
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

    TransitionCompleteDelegate tempTransitionDelegates;
    bool dismissed;

    public bool IsShowing
    {
        get { return !dismissed; }
    }

    public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
    {
        tempTransitionDelegates += del;
    }

    public void BringIn()
    {
        gameObject.SetActive(true);
        dismissed = false;
        TransitionEnded(new EZTransition("Bring In"));
    }

    public void Dismiss()
    {
        dismissed = true;
        TransitionEnded(new EZTransition("Dismiss"));
    }

    void TransitionEnded(EZTransition transition)
    {
        TransitionCompleteDelegate del = tempTransitionDelegates;
        tempTransitionDelegates = null;
        if (del != null)
            del(this, transition);
    }
}
