/*
 * An ordered list of save values (strings, numbers or SaveObjects) in a save document.
 */
using System.Collections;
using System.Collections.Generic;

public class SaveArray : IEnumerable
{
    private List<object> _items = new List<object>();

    public void Add(object value)
    {
        _items.Add(value);
    }

    public int Count
    {
        get { return _items.Count; }
    }

    public IEnumerator GetEnumerator()
    {
        return _items.GetEnumerator();
    }
}
