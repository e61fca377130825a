// Stand-in for EZ GUI's POINTER_INFO, no touch tracking: the event a control hands to its input
// delegates (EZInputDelegate) and the control it happened on.
public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        NO_CHANGE,
        PRESS,
        RELEASE,
        TAP
    }

    public INPUT_EVENT evt;
    public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
