// Stand-in for EZ GUI's UIPanelBase, no animation: a panel's transitions end at once. BringIn
// activates the panel's GameObject; Dismiss deactivates it. When a transition ends, the delegates
// added with AddTempTransitionDelegate run once (with the panel and the transition) and are dropped.
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

    TransitionCompleteDelegate tempTransitionDelegates;

    public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
    {
        tempTransitionDelegates += del;
    }

    public void BringIn()
    {
        gameObject.SetActive(true);
        TransitionEnded(new EZTransition("Bring In"));
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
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
