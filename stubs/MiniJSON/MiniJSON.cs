// Stand-in for the MiniJSON helper: jsonDecode hands the text on to LitJson and returns the
// shapes its callers read (Hashtable for objects, ArrayList for arrays, double for numbers).
using System.Collections;
using LitJson;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        try
        {
            return Convert(JsonMapper.ToObject(json));
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonData data)
    {
        if (data == null) return null;
        if (data.IsObject)
        {
            Hashtable table = new Hashtable();
            foreach (string key in data.Keys) table[key] = Convert(data[key]);
            return table;
        }
        if (data.IsArray)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < data.Count; i++) list.Add(Convert(data[i]));
            return list;
        }
        if (data.IsString) return (string)data;
        if (data.IsBoolean) return (bool)data;
        if (data.IsInt) return (double)(int)data;
        if (data.IsLong) return (double)(long)data;
        if (data.IsDouble) return (double)data;
        return null;
    }
}
