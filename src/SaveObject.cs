/*
 * A node of a save document: named values (string, int, float, bool, or a nested SaveObject or
 * SaveArray). Reading a name that was never set gives null.
 */
using System.Collections.Generic;

public class SaveObject
{
    private Dictionary<string, object> _values = new Dictionary<string, object>();

    public object this[string name]
    {
        get
        {
            object value;
            _values.TryGetValue(name, out value);
            return value;
        }
        set { _values[name] = value; }
    }

    public IEnumerable<KeyValuePair<string, object>> Values
    {
        get { return _values; }
    }
}
