// What the scene file would hold for a component's inspector fields that no scene list sets:
// a field of one of the game's behaviours finds that behaviour in the scene (a character is not
// made up when there is none); any other object field gets a blank placeholder of its type (a
// child object named after the field, carrying the component, or a Renderer for a GameObject as
// the sprites and models such fields name have; a screen's "_panel" is a panel on its own object,
// so that it holds the screen's controls, dismissed until the code brings it in); tables come
// from data/; arrays, lists, strings and plain serialized classes are empty rather than null, as
// Unity deserializes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Filler
{
    const int MaxDepth = 2;
    static readonly Assembly game = typeof(GameManager).Assembly;

    /// <summary>Fills the null inspector fields of c; scene holds the components of the scene
    /// being built, searched before the live objects for fields of the game's own types (null for
    /// a prefab, which can point at no scene object).</summary>
    public static void Fill(Component c, List<Component> scene) { Fill(c, scene, 0); }

    static void Fill(Component c, List<Component> scene, int depth)
    {
        if (c.GetType().Assembly != game) return;
        foreach (FieldInfo f in Fields(c.GetType()))
        {
            object v = f.GetValue(c);
            Type t = f.FieldType;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if ((Object)v == null)
                {
                    Object o = Make(c, f.Name, t, scene, depth);
                    if (!ReferenceEquals(o, null)) f.SetValue(c, o);
                }
            }
            else if (v == null || (t.IsArray && ((Array)v).Length == 0))
            {
                object b = (t.IsPrimitive || t.IsEnum || t == typeof(string) ? null : Assets.Load(t, f.Name)) ?? Blank(t, f.Name, 0);
                if (b != null) f.SetValue(c, b);
            }
            else if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
            {
                // an array sized in the code: its slots hold placeholders too
                Array a = (Array)v;
                for (int i = 0; i < a.Length; i++)
                    if ((Object)a.GetValue(i) == null) a.SetValue(Make(c, f.Name + "_" + i, t.GetElementType(), null, depth), i);
            }
        }
    }

    /// <summary>Only the tables (ScriptableObject fields) of c that are still unset, from data/:
    /// for a component a layout file sets up.</summary>
    public static void Tables(Component c)
    {
        if (c.GetType().Assembly != game) return;
        foreach (FieldInfo f in Fields(c.GetType()))
        {
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            object v = f.GetValue(c);
            if (typeof(ScriptableObject).IsAssignableFrom(t) && (v == null || (v is Array && ((Array)v).Length == 0)))
            {
                object table = Assets.Load(f.FieldType, f.Name);
                if (table != null) f.SetValue(c, table);
            }
        }
    }

    static IEnumerable<FieldInfo> Fields(Type type)
    {
        for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), false)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                yield return f;
            }
    }

    static Object Make(Component owner, string name, Type t, List<Component> scene, int depth)
    {
        if (t.IsAbstract || t.IsInterface || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
        if (t == typeof(GameObject)) return Child(owner, name).gameObject.AddComponent<Renderer>().gameObject;
        if (typeof(ScriptableObject).IsAssignableFrom(t)) return (Object)Assets.Load(t, name);
        if (!typeof(Component).IsAssignableFrom(t))
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? null : Resources.Load(name, t);
        if (t == typeof(Transform)) return Child(owner, name);
        if (name == "_panel" && t.IsAssignableFrom(typeof(UIPanel)))
        {
            UIPanelBase panel = owner.GetComponent<UIPanelBase>() ?? owner.gameObject.AddComponent<UIPanel>();
            panel.Dismiss();
            return panel;
        }
        if (t.Assembly == game)
        {
            Component found = scene == null ? null : scene.Find(x => t.IsInstanceOfType(x) && x != owner);
            if (found == null && scene != null) found = (Component)Object.FindObjectOfType(t);
            // characters are placed or spawned, never made up
            if (found != null || depth >= MaxDepth || typeof(ActionController).IsAssignableFrom(t)) return found;
        }
        Component made = Child(owner, name).gameObject.AddComponent(t);
        if (made != null) Fill(made, scene, depth + 1);
        return made;
    }

    static Transform Child(Component owner, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = owner.transform;
        go.transform.localPosition = Vector3.zero;   // where its owner is
        return go.transform;
    }

    // The empty value Unity gives a serialized field that isn't an object reference.
    static object Blank(Type t, string name, int depth)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
        if (!t.IsClass || !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t)
            || depth > MaxDepth || t.GetConstructor(Type.EmptyTypes) == null) return null;
        object o = Activator.CreateInstance(t);
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (!f.IsInitOnly && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                f.SetValue(o, Blank(f.FieldType, f.Name, depth + 1));
        return o;
    }
}
