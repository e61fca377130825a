// Stand-in for EZ GUI's UIListItem, no drawing: a button that is an entry of a scroll list.
public class UIListItem : UIButton, IUIListObject
{
}
