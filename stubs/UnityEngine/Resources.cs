// Stand-in for Unity's Resources: there are no asset files, so Load gives a blank placeholder of
// the kind asked for (an empty prefab for GameObject or Object, a new instance otherwise).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The assets the player has, when the host registers them: the asset at a path
        /// (as a Resources folder holds it), or null for none, which gets a placeholder.</summary>
        public static Func<string, Type, Object> Assets;

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Assets != null ? Assets(path, systemTypeInstance) : null;
            if (asset != null) return asset;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object o;
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
                o = EngineLoop.NewPrefab(name);
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
                o = ScriptableObject.CreateInstance(systemTypeInstance);
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                o = EngineLoop.NewPrefab(name).AddComponent(systemTypeInstance);
            else
                o = (Object)Activator.CreateInstance(systemTypeInstance, true);
            o.name = name;
            return o;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }
}
