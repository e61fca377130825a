// Stand-in for EZ GUI's IEZDragDrop, no drag and drop: an object carrying the caller's Data.
public interface IEZDragDrop
{
    object Data { get; set; }
}
