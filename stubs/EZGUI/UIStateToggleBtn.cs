// Stand-in for EZ GUI's UIStateToggleBtn, no drawing: a control with a state index, one state per
// entry of stateLabels (two by default). ToggleState() moves to the next state and returns it;
// StateNum reads the state. A tap hands the event to the input delegates, then toggles the state,
// then calls methodToInvoke. A non-empty label of the new state becomes the Text.
public class UIStateToggleBtn : AutoSpriteControlBase
{
    public enum UI_TOGGLE_BTN_STATE
    {
        UITOGGLEBTN_STATE1,
        UITOGGLEBTN_STATE2
    }

    public string[] stateLabels = new string[2];

    int stateNum;

    public int StateNum
    {
        get { return stateNum; }
    }

    public int ToggleState()
    {
        int count = stateLabels != null && stateLabels.Length > 0 ? stateLabels.Length : 2;
        SetToggleState((stateNum + 1) % count);
        return stateNum;
    }

    public void SetToggleState(int s)
    {
        stateNum = s;
        if (stateLabels != null && s >= 0 && s < stateLabels.Length && !string.IsNullOrEmpty(stateLabels[s]))
            Text = stateLabels[s];
    }

    protected override void OnTap()
    {
        ToggleState();
    }
}
