// Stand-in for EZ GUI's AutoSpriteControlBase, the base of its controls, no touch tracking: holds
// the label text, Data, enabled and pressed state, the input delegates and the method to invoke.
// Press, Release and Tap are the entries the host and tests use for a finger on the control: a tap
// (press then release) on an enabled, shown, active control hands PRESS and TAP to the input
// delegates and then calls methodToInvoke on scriptWithMethodToInvoke at whenToInvoke (TAP).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    public enum CONTROL_STATE
    {
        NORMAL,
        PRESSED,
        DISABLED
    }

    public string text = "";
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;

    CONTROL_STATE state = CONTROL_STATE.NORMAL;
    object data;
    EZInputDelegate inputDelegate;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public object Data
    {
        get { return data; }
        set { data = value; }
    }

    public CONTROL_STATE controlState
    {
        get { return state; }
    }

    public bool controlIsEnabled
    {
        get { return state != CONTROL_STATE.DISABLED; }
        set
        {
            if (!value)
                state = CONTROL_STATE.DISABLED;
            else if (state == CONTROL_STATE.DISABLED)
                state = CONTROL_STATE.NORMAL;
        }
    }

    public void AddInputDelegate(EZInputDelegate del)
    {
        inputDelegate += del;
    }

    /// <summary>A finger goes down on the control.</summary>
    public void Press()
    {
        if (!controlIsEnabled || IsHidden() || !enabled || !gameObject.activeInHierarchy)
            return;
        state = CONTROL_STATE.PRESSED;
        Send(POINTER_INFO.INPUT_EVENT.PRESS);
    }

    /// <summary>The finger comes up on a pressed control: that is a tap.</summary>
    public void Release()
    {
        if (state != CONTROL_STATE.PRESSED)
            return;
        state = CONTROL_STATE.NORMAL;
        Send(POINTER_INFO.INPUT_EVENT.TAP);
    }

    public void Tap()
    {
        Press();
        Release();
    }

    // What the control itself does on a tap, after its input delegates and before the method.
    protected virtual void OnTap()
    {
    }

    void Send(POINTER_INFO.INPUT_EVENT evt)
    {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.targetObj = this;
        if (inputDelegate != null)
            inputDelegate(ref ptr);
        if (evt == POINTER_INFO.INPUT_EVENT.TAP)
            OnTap();
        if (evt == whenToInvoke && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
            InvokeMethod(scriptWithMethodToInvoke, methodToInvoke);
    }

    static void InvokeMethod(MonoBehaviour script, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = script.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (m == null)
                continue;
            try
            {
                m.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return;
        }
        Debug.LogError("No method " + name + " on " + script.GetType().Name);
    }
}
