// The game's assets as the player has them: the ScriptableObject tables read from data/*.json
// with LitJson. A table is found by the name asked for (a field's name, or a file name such as
// EnemyDataBase2), else by its class name; a JSON array gives an array field, or its first entry
// to a single one.
using System;
using System.IO;
using UnityEngine;

public static class Assets
{
    static string dir;

    /// <summary>The data/ folder: set by --assets, else the nearest one from the current
    /// directory upward.</summary>
    public static string Dir
    {
        get
        {
            for (string d = Directory.GetCurrentDirectory(); dir == null && d != null; d = Path.GetDirectoryName(d))
                if (Directory.Exists(Path.Combine(d, "data"))) dir = Path.Combine(d, "data");
            return dir;
        }
        set { dir = value == null ? null : Path.GetFullPath(value); }
    }

    /// <summary>The table (or array of tables) for a field of type t, or null when data/ has none.</summary>
    public static object Load(Type t, string field)
    {
        Type one = t.IsArray ? t.GetElementType() : t;
        string path = Find(field) ?? Find(one.Name);
        if (path == null) return null;
        string json = File.ReadAllText(path);
        bool many = json.TrimStart().StartsWith("[");
        if (t.IsArray && !many) json = "[" + json + "]";
        object value;
        try { value = LitJson.JsonMapper.ToObject(json, t.IsArray || !many ? t : one.MakeArrayType()); }
        catch (Exception e)
        {
            Debug.LogError("[host] " + path + " is not a " + t.Name + ": " + e.Message);
            return null;
        }
        if (!t.IsArray && many) value = ((Array)value).Length > 0 ? ((Array)value).GetValue(0) : null;
        Name(value, one.Name);
        return value;
    }

    public static T Load<T>(string field) where T : class { return (T)Load(typeof(T), field); }

    /// <summary>The path of data/NAME.json, or null when there is none.</summary>
    public static string Find(string name)
    {
        if (Dir == null || name == null) return null;
        string path = Path.Combine(Dir, name + ".json");
        return File.Exists(path) ? path : null;
    }

    static void Name(object value, string name)
    {
        UnityEngine.Object o = value as UnityEngine.Object;
        if (!ReferenceEquals(o, null)) o.name = name;
        Array a = value as Array;
        if (a != null) foreach (object x in a) Name(x, name);
    }
}
