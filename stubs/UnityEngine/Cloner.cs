// Stand-in for Unity's object copying behind Instantiate. A GameObject's hierarchy is rebuilt;
// each script's serialized fields (public or [SerializeField], of types Unity serializes) are
// copied, arrays, lists and [Serializable] classes as new copies, and references to objects
// inside the copied hierarchy are pointed at their copies. The stand-ins' own components are
// copied whole (all fields but delegates). The copies then get Awake and OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject go = original as GameObject;
            if (comp != null) go = comp.gameObject;
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) EngineLoop.scriptables.Add((ScriptableObject)copy);
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            EngineLoop.suppress++;
            try
            {
                clone = Build(go, null, map, pairs);
                clone.name = go.name + "(Clone)";
                Transform src = go.transform, dst = clone.transform;
                dst.localPosition = place ? position : src.position;
                dst.localRotation = place ? rotation : src.rotation;
                dst.localScale = src.localScale;
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            }
            finally { EngineLoop.suppress--; }
            EngineLoop.SyncTree(clone);
            return comp != null ? (Object)map[comp] : clone;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.SetActiveSilently(src.activeSelf);
            if (parent != null) dst.transform.AttachSilently(parent);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = EngineLoop.Create(c.GetType(), dst);
                dst.components.Add(cc);
                EngineLoop.components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in src.transform.children)
                if (!child.destroyed) Build(child.gameObject, dst.transform, map, pairs);
            return dst;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        // Copies the fields below the engine's base classes (Object, Component, Behaviour,
        // MonoBehaviour): all of them for the stand-ins' own types, the serialized ones otherwise.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !IsBase(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Copied(f, engine)) f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
            }
            Behaviour fb = from as Behaviour;
            if (fb != null) ((Behaviour)to).enabled = fb.enabled;
        }

        static bool Copied(FieldInfo f, bool engine)
        {
            if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engine) return true;
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return Serializable(f.FieldType);
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A nested list or an array of arrays passes this check and is copied here, whereas
            // Unity does not serialize nested collections and leaves such fields out of the copy.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract && !t.IsValueType) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            // Any struct outside the System namespaces counts here even without [Serializable];
            // Unity serializes a custom struct only when it is marked so.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Copies one field value: engine objects are pointed at their copies, collections and
        // plain serialized classes are copied (memo keeps shared references shared).
        static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            // A null list, array or [Serializable] class field stays null in the copy, while
            // Unity's serialization gives such a field a new empty instance.
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Type || v is Delegate) return v;
            object done;
            // This memo keeps two fields that shared one list, array or plain object sharing one
            // copy; Unity's plain serialization, without SerializeReference, gives each field its
            // own copy instead.
            if (map.TryGetValue(v, out done)) return done;
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                map[v] = copy;
                if (copy.Rank == 1 && !t.GetElementType().IsPrimitive)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, engine), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (object item in (IList)v) list.Add(CopyValue(item, map, engine));
                return list;
            }
            if (v is IDictionary)
            {
                if (!engine) return v;
                IDictionary dict = (IDictionary)Activator.CreateInstance(t);
                map[v] = dict;
                foreach (DictionaryEntry e in (IDictionary)v) dict[e.Key] = CopyValue(e.Value, map, engine);
                return dict;
            }
            // the engine's own plain classes (an animation's states) are per object; other
            // stand-in classes (a Photon player) are shared, as references are.
            if (engine ? IsEngineType(t) && t.Namespace == "UnityEngine" : t.IsDefined(typeof(SerializableAttribute), false))
                return CopyPlain(v, map, engine);
            return v;
        }

        static object CopyPlain(object v, Dictionary<object, object> map, bool engine)
        {
            Type t = v.GetType();
            object copy = engine || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
