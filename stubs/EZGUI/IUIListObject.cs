// Stand-in for EZ GUI's IUIListObject, no drawing: an entry of a scroll list.
public interface IUIListObject : IUIObject
{
}
