// Stand-in for EZ GUI's IUIObject, no input system: a control, with its GameObject and Data.
using UnityEngine;

public interface IUIObject : IEZDragDrop
{
    GameObject gameObject { get; }
}
