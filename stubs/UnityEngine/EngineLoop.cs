// Stand-in for the Unity player's main loop: the object registry, messages sent by name through
// reflection, coroutines, Invoke, deferred Destroy and level loading. The host and the tests drive
// it with Frame(deltaTime); Reset() clears everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static GameObject constructingFor;
        internal static int suppress;       // > 0 while Instantiate builds a clone
        internal static bool inFrame, inEndPhase;

        sealed class InvokeEntry { public MonoBehaviour target; public string method; public double time; public float rate; public bool dead; }
        sealed class PendingDestroy { public Object obj; public double time; }

        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>Exceptions thrown by the game's code inside messages, coroutines, Invoke and
        /// the scene loader; they are printed and the frame goes on, as in Unity.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Set by Application.Quit; the host stops its loop when it sees it.</summary>
        public static bool QuitRequested;

        // ---------------- frame ----------------

        /// <summary>Runs one frame: pending Starts, Update, Invokes, coroutines, LateUpdate, OnGUI,
        /// end-of-frame coroutines, then the deferred destroys.</summary>
        public static void Frame(float deltaTime)
        {
            if (inFrame) return;
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                objects.RemoveAll(o => o.destroyed);
                components.RemoveAll(c => c.destroyed);
                Component[] snap = components.ToArray();
                foreach (Component c in snap)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.started && b.enableSent && !b.destroyed)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
                CallAll(snap, "Update");
                RunInvokes();
                StepCoroutines();
                CallAll(snap, "LateUpdate");
                GUI.BeginPass();
                CallAll(snap, "OnGUI");
                GUI.EndPass();
                inEndPhase = true;
                StepCoroutines();
                inEndPhase = false;
                RunDestroys();
            }
            finally
            {
                inFrame = false;
                inEndPhase = false;
                Input.EndFrame();
            }
        }

        static void CallAll(Component[] snap, string message)
        {
            foreach (Component c in snap)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.started && b.enableSent && !b.destroyed) Send(b, message);
            }
        }

        /// <summary>Destroys every object at once and clears all engine state (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            foreach (ScriptableObject so in scriptables.ToArray()) DestroyNow(so);
            objects.Clear();
            components.Clear();
            scriptables.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Errors.Clear();
            QuitRequested = false;
            suppress = 0;
            inFrame = inEndPhase = false;
            Time.Reset();
            Input.Clear();
            Application.ResetLevel();
            PlayerPrefs.Forget();
        }

        /// <summary>Makes a prefab: an object outside the scene (not found, gets no messages, kept
        /// across loads) that Instantiate copies into the scene. Children parented under it and
        /// components added to them are part of the prefab too.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the player does
        /// when the app goes to the background and back.</summary>
        public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }

        internal static void SendToAll(string message, object arg)
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enableSent && !b.destroyed) Send(b, message, arg, arg != null);
            }
        }

        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>(objects.Count);
            foreach (GameObject go in objects)
                if (!go.destroyed && !go.IsAsset) list.Add(go);
            return list;
        }

        internal static void Fail(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine("[Exception] " + e);
        }

        // ---------------- components and their state ----------------

        internal static Component Create(Type type, GameObject go)
        {
            GameObject prev = constructingFor;
            constructingFor = go;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.owner = go;
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally { constructingFor = prev; }
        }

        internal static void SyncTree(GameObject go)
        {
            if (suppress > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) Sync(c);
            foreach (Transform t in go.transform.children.ToArray()) SyncTree(t.gameObject);
        }

        // Sends Awake, OnEnable and OnDisable as the component's live state now asks.
        internal static void Sync(Component c)
        {
            if (suppress > 0 || c.destroyed) return;
            GameObject go = c.owner;
            if (ReferenceEquals(go, null) || go.destroyed) return;
            Behaviour b = c as Behaviour;
            if (!go.activeInHierarchy || go.IsAsset)
            {
                if (b != null && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, null, null);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (b != null) Send(b, "Awake");
                if (c.destroyed) return;
            }
            if (b == null) return;
            bool want = b.enabled && go.activeInHierarchy && !go.destroyed;
            if (want && !b.enableSent) { b.enableSent = true; Send(b, "OnEnable"); }
            else if (!want && b.enableSent) { b.enableSent = false; Send(b, "OnDisable"); }
        }

        // ---------------- messages by name ----------------

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo[] found;
            if (methodCache.TryGetValue(key, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    MethodInfo baseDef = m.GetBaseDefinition();
                    if (!list.Exists(x => x.GetBaseDefinition() == baseDef)) list.Add(m);
                }
            found = list.ToArray();
            methodCache[key] = found;
            return found;
        }

        static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg, out bool withArg)
        {
            withArg = false;
            if (hasArg)
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type pt = ps[0].ParameterType;
                    if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) { withArg = true; return m; }
                }
            foreach (MethodInfo m in ms)
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // Calls the named method if the target has it; an IEnumerator result runs as a coroutine.
        internal static bool Send(object target, string name) { return Send(target, name, null, false); }

        internal static bool Send(object target, string name, object arg, bool hasArg)
        {
            bool withArg;
            MethodInfo m = Pick(Methods(target.GetType(), name), arg, hasArg, out withArg);
            if (m == null) return false;
            object result;
            try { result = m.Invoke(target, withArg ? new object[] { arg } : null); }
            catch (Exception e) { Fail(e); return true; }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null) StartCoroutine(mb, routine, name);
            return true;
        }

        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool got = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) got |= Send(c, name, value, value != null);
            return got;
        }

        internal static Type FindType(string name, Type baseType)
        {
            Type t;
            if (typeCache.TryGetValue(baseType.Name + ":" + name, out t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type x in types)
                    if (x != null && baseType.IsAssignableFrom(x) && TypeNamed(x, name)) { t = x; break; }
                if (t != null) break;
            }
            typeCache[baseType.Name + ":" + name] = t;
            return t;
        }

        internal static bool TypeNamed(Type t, string name) { return t.Name == name || t.FullName == name; }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null || mb.destroyed) return null;
            if (ReferenceEquals(mb.owner, null) || !mb.owner.activeInHierarchy || mb.owner.IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static IEnumerator CallForRoutine(MonoBehaviour mb, string methodName, object value)
        {
            bool withArg;
            MethodInfo m = Pick(Methods(mb.GetType(), methodName), value, value != null, out withArg);
            if (m == null) return null;
            try { return m.Invoke(mb, withArg ? new object[] { value } : null) as IEnumerator; }
            catch (Exception e) { Fail(e); return null; }
        }

        internal static void StopCoroutines(MonoBehaviour mb, string methodName, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.done || !ReferenceEquals(co.owner, mb)) continue;
                if (methodName != null && co.methodName != methodName) continue;
                if (routine != null && !ReferenceEquals(co.root, routine)) continue;
                co.Stop();
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                GameObject go = co.owner.owner;
                if (co.owner.destroyed || ReferenceEquals(go, null) || !go.activeInHierarchy) { co.Stop(); continue; }
                if (co.Ready(inEndPhase)) co.Step();
            }
            // a coroutine whose awaited coroutine ended in this pass goes on in the same frame
            for (bool again = !inEndPhase; again; )
            {
                again = false;
                foreach (Coroutine co in coroutines.ToArray())
                    if (!co.done && co.AwaitedEnded && !co.owner.destroyed) { co.Step(); again = true; }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------- Invoke ----------------

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.now + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (ReferenceEquals(e.target, mb) && (method == null || e.method == method)) e.dead = true;
            invokes.RemoveAll(e => e.dead);
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.dead && ReferenceEquals(e.target, mb) && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.dead) continue;
                if (e.target.destroyed) { e.dead = true; continue; }
                if (Time.now < e.time) continue;
                if (e.rate < 0f) e.dead = true;
                else e.time = e.rate > 0f ? e.time + e.rate : Time.now;
                if (!Send(e.target, e.method))
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
            }
            invokes.RemoveAll(e => e.dead);
        }

        // ---------------- Destroy ----------------

        internal static void QueueDestroy(Object obj, float t)
        {
            destroys.Add(new PendingDestroy { obj = obj, time = Time.now + t });
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<PendingDestroy> due = destroys.FindAll(d => d.time <= Time.now);
                if (due.Count == 0) return;
                destroys.RemoveAll(d => d.time <= Time.now);
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (!ReferenceEquals(go, null))
            {
                List<GameObject> all = new List<GameObject>();
                Gather(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) Disable(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c.awoken && c is Behaviour && !c.destroyed) Send(c, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
                go.transform.DetachSilently();
                return;
            }
            Component comp = o as Component;
            if (!ReferenceEquals(comp, null))
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                Disable(comp);
                if (comp.awoken && comp is Behaviour) Send(comp, "OnDestroy");
                comp.destroyed = true;
                if (!ReferenceEquals(comp.owner, null)) comp.owner.components.Remove(comp);
                return;
            }
            if (o is ScriptableObject)
            {
                Send(o, "OnDisable");
                Send(o, "OnDestroy");
                scriptables.Remove((ScriptableObject)o);
            }
            o.destroyed = true;
        }

        static void Gather(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.children) Gather(t.gameObject, all);
        }

        static void Disable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enableSent && !b.destroyed) { b.enableSent = false; Send(b, "OnDisable"); }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, null, null);
                CancelInvoke(mb, null);
            }
        }

        // ---------------- level loading ----------------

        // Loads at once: the old scene goes, the loader builds the new one, OnLevelWasLoaded follows.
        internal static void Load(string name, bool additive)
        {
            Application.isLoadingLevel = true;
            int index = Application.LevelIndex(name);
            if (!additive)
                foreach (GameObject go in SceneObjects())
                    if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad) DestroyNow(go);
            if (Application.SceneLoader != null)
            {
                try { Application.SceneLoader(name); }
                catch (Exception e) { Fail(e); }
            }
            else Debug.LogWarning("No Application.SceneLoader registered to load '" + name + "'.");
            Application.loadedLevelName = name;
            Application.loadedLevel = index;
            Application.isLoadingLevel = false;
            SendToAll("OnLevelWasLoaded", index);
        }
    }
}
