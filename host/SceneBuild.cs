// One scene being built as Unity loads a scene file: its objects are made inactive, their
// components added and their inspector fields set (by the scene list, then the Filler), and only
// then are they activated together, so every Awake sees the whole scene set up.
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class SceneBuild
{
    public readonly List<GameObject> Roots = new List<GameObject>();
    public readonly List<Component> Parts = new List<Component>();
    readonly List<Action> wiring = new List<Action>();
    readonly List<Action> woken = new List<Action>();
    readonly List<Component> exact = new List<Component>();   // set in full by a layout file

    /// <summary>The object at path ("Root/Child/..."), made if missing, with these components.</summary>
    public GameObject Obj(string path, params Type[] types)
    {
        GameObject go = At(path);
        foreach (Type t in types)
        {
            if (t == null) continue;
            Component c = go.GetComponent(t) ?? go.AddComponent(t);
            if (!Parts.Contains(c)) Parts.Add(c);
        }
        return go;
    }

    public T Add<T>(string path) where T : Component
    {
        return (T)Obj(path, typeof(T)).GetComponent(typeof(T));
    }

    /// <summary>n placeholders for an array field of c, named field_0... under c's object
    /// (the game's own components among them are filled with the scene).</summary>
    public T[] Many<T>(Component c, string field, int n) where T : Component
    {
        T[] a = new T[n];
        for (int i = 0; i < n; i++)
        {
            a[i] = (T)At(PathOf(c.transform) + "/" + field + "_" + i).AddComponent(typeof(T));
            if (typeof(T).Assembly == typeof(GameManager).Assembly) Parts.Add(a[i]);
        }
        return a;
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The EZ GUI button at path (a placeholder the Filler makes, or a new one) calls
    /// target.method when tapped, as set in the inspector.</summary>
    public void Button(string path, MonoBehaviour target, string method)
    {
        wiring.Add(delegate
        {
            GameObject go = At(path);
            AutoSpriteControlBase b = go.GetComponent<AutoSpriteControlBase>() ?? go.AddComponent<UIButton>();
            b.scriptWithMethodToInvoke = target;
            b.methodToInvoke = method;
        });
    }

    /// <summary>Runs after the placeholders are made, before anything wakes.</summary>
    public void Then(Action a) { wiring.Add(a); }

    /// <summary>Runs once the scene is awake, before its first frame.</summary>
    public void After(Action a) { woken.Add(a); }

    public void Finish()
    {
        foreach (Component c in Parts.ToArray())
            if (!exact.Contains(c)) Filler.Fill(c, Parts);
            else Filler.Tables(c);
        foreach (Action a in wiring) a();
        if (Roots.Count == 1) Roots[0].SetActive(true);
        else WakeTogether();
        foreach (Action a in woken) a();
    }

    void WakeTogether()
    {
        // As in Unity, every object of the scene is active before the first Awake, so the
        // Awakes find each other: the roots wake together under one holder, then leave it.
        GameObject holder = new GameObject("(loading)");
        holder.SetActive(false);
        foreach (GameObject r in Roots)
        {
            r.transform.parent = holder.transform;
            r.SetActive(true);
        }
        holder.SetActive(true);
        foreach (GameObject r in Roots)
            if (r != null) r.transform.parent = null;
        Object.DestroyImmediate(holder);
    }

    /// <summary>Objects described in a JSON list, as a scene file holds them: each has a "name"
    /// (a path under root, "" for root itself), optional "tag", "position" [x, y, z], "active" and
    /// "components": class name to its field values (a string names another object under root
    /// for an object field; an enum field takes its name or number, an enum inside a list a
    /// number). What a layout leaves out stays unset, but for the tables from data/.</summary>
    public void FromJson(string json, string root)
    {
        List<Action> links = new List<Action>();
        foreach (JsonData o in JsonMapper.ToObject(json))
        {
            string path = (string)o["name"] == "" ? root : root + "/" + (string)o["name"];
            GameObject go = At(path);
            if (o.Keys.Contains("tag")) go.tag = (string)o["tag"];
            if (o.Keys.Contains("active")) go.SetActive((bool)o["active"]);
            if (o.Keys.Contains("position"))
                go.transform.position = new Vector3(F(o["position"][0]), F(o["position"][1]), F(o["position"][2]));
            if (!o.Keys.Contains("components")) continue;
            foreach (string name in o["components"].Keys)
            {
                Type t = typeof(GameManager).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name)
                    ?? typeof(UIButton).Assembly.GetType(name);
                if (t == null) { Debug.LogWarning("[host] no component class " + name); continue; }
                Component comp = Obj(path, t).GetComponent(t);
                exact.Add(comp);
                JsonData fields = o["components"][name];
                foreach (string field in fields.Keys)
                    Set(comp, field, fields[field], root, links);
            }
        }
        foreach (Action a in links) a();
    }

    static object Value(JsonData v, Type t)
    {
        if (v.IsArray || v.IsObject) return JsonMapper.ToObject(v.ToJson(), t);
        object x = v.IsString ? (string)v : v.IsBoolean ? (bool)v : v.IsDouble ? (double)v : v.IsLong ? (long)v : (object)(int)v;
        if (t.IsEnum) return x is string ? Enum.Parse(t, (string)x) : Enum.ToObject(t, x);
        return Convert.ChangeType(x, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    static float F(JsonData v) { return v.IsDouble ? (float)(double)v : v.IsLong ? (long)v : (int)v; }

    // Sets a field from JSON; a reference to another object waits until every object is made.
    void Set(Component comp, string name, JsonData value, string root, List<Action> links)
    {
        FieldInfo f = comp.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) Debug.LogWarning("[host] no field " + comp.GetType().Name + "." + name);
        else if (!typeof(Object).IsAssignableFrom(f.FieldType))
        {
            try { f.SetValue(comp, Value(value, f.FieldType)); }
            catch (Exception e) { Debug.LogError("[host] " + comp.GetType().Name + "." + name + ": " + e.Message); }
        }
        else links.Add(delegate
        {
            GameObject go = At((string)value == "" ? root : root + "/" + (string)value);
            f.SetValue(comp, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
        });
    }

    /// <summary>A prefab (outside the scene) built from a layout as FromJson reads it, its
    /// objects' paths under the prefab's root.</summary>
    public static GameObject PrefabFromJson(string name, string json)
    {
        SceneBuild b = new SceneBuild();
        GameObject root = EngineLoop.NewPrefab(name);
        b.Roots.Add(root);
        b.FromJson(json, name);
        foreach (Component c in b.Parts) Filler.Tables(c);
        return root;
    }

    public GameObject At(string path)
    {
        string[] names = path.Split('/');
        GameObject go = Roots.Find(r => r.name == names[0]);
        if (go == null)
        {
            go = new GameObject(names[0]);
            go.SetActive(false);
            Roots.Add(go);
        }
        for (int i = 1; i < names.Length; i++)
        {
            Transform t = go.transform.Find(names[i]);
            if (t == null)
            {
                t = new GameObject(names[i]).transform;
                t.SetParent(go.transform, false);
            }
            go = t.gameObject;
        }
        return go;
    }
}
