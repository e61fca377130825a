// Stand-in for EZ GUI's UIButton, no drawing: a control (see AutoSpriteControlBase); Tap() is the
// entry for a tap.
public class UIButton : AutoSpriteControlBase
{
}
