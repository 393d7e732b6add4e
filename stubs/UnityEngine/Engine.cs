// Stand-in for the Unity player loop: scene registry, messages, coroutines, Invoke, Destroy, Instantiate, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public static bool Paced;
        public static bool QuitRequested;
        public static Action<string> LoadLevelHandler;
        public static Func<string, string, object[], Type, object> JavaHandler;
        // Every log line as the console shows it (tests read the run through it).
        public static Action<string> OnLog;
        public static string DataPath = Path.Combine(Directory.GetCurrentDirectory(), "src");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "player-data", "files");
        public static string TemporaryCachePath = Path.Combine(Path.GetTempPath(), "player-data", "cache");

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static string pendingLevel;
        internal static bool inFrame;
        static readonly Stopwatch clock = new Stopwatch();
        static int pacedFrames = -1;

        sealed class Invocation { public MonoBehaviour mb; public string name; public float at, rate; }

        // One frame: pending Starts, Update, coroutines, Invokes, LateUpdate, end of frame, destroys, level load, time.
        public static void Frame()
        {
            inFrame = true;
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    if (Invoke(mb, "Start", null, out _) is IEnumerator e) StartCoroutine(mb, e, null);
                }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Runs(mb)) Invoke(mb, "Update", null, out _);
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Runs(mb)) Invoke(mb, "LateUpdate", null, out _);
            RunCoroutines(true);
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (pendingLevel != null) LoadLevelNow();
            inFrame = false;
            Time.Advance();
            Pace();
        }

        public static void RunFor(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.frameTime); n > 0 && !QuitRequested; n--) Frame();
        }

        static void Pace()
        {
            if (!Paced) { pacedFrames = -1; return; }
            if (pacedFrames < 0 || clock.Elapsed.TotalSeconds - pacedFrames * Time.frameTime > 0.5) { clock.Restart(); pacedFrames = 0; }
            pacedFrames++;
            double wait = pacedFrames * Time.frameTime - clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        // For tests: every object goes at once (no messages), time and the in-memory state start over.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) foreach (Component c in go.components) c.destroyed = true;
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingLevel = null; deferred = null; inFrame = false; QuitRequested = false; Paced = false; pacedFrames = -1;
            LoadLevelHandler = null; JavaHandler = null;
            Time.Reset(); Input.Reset(); Random.Reset(); Object.namedAtRunTime.Clear(); PlayerPrefs.Forget(); Resources.Forget(); Application.Forget();
        }

        // A GameObject in the scene, which the Player builds: a placeholder (missing components and children are made on demand).
        public static GameObject NewPlaceholder(string name) => new GameObject(name, true, true);

        internal static GameObject NewChild(GameObject parent, string name, int depth)
        {
            GameObject go = new GameObject(name, parent.inScene, true) { depth = depth };
            go.transform.Link(parent.transform);
            return go;
        }

        internal static void Register(GameObject go) { go.inScene = true; objects.Add(go); }
        internal static GameObject[] Objects() => objects.Where(Object.Alive).ToArray();

        internal static IEnumerable<Component> SceneComponents(Type type)
        {
            foreach (GameObject go in Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) if (Object.Alive(c) && type.IsInstanceOfType(c)) yield return c;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray()) foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static bool Runs(MonoBehaviour mb) => Object.Alive(mb) && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        // ---- messages (found by reflection, private included, the most derived declaration wins) ----

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            // A full name, or the short name of a component type.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                try { t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
                catch (ReflectionTypeLoadException) { }
                if (t != null) break;
            }
            return types[name] = t;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo[] found)) return found;
            found = new MethodInfo[2];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && n < 2 && found[n] == null && !m.IsGenericMethodDefinition) found[n] = m;
                }
            return methods[key] = found;
        }

        // Calls the named method with the value (if it takes one); exceptions are logged and the frame goes on.
        internal static object Invoke(Component c, string name, object value, out bool found)
        {
            MethodInfo[] m = Methods(c.GetType(), name);
            MethodInfo pick = value != null ? m[1] ?? m[0] : m[0] ?? m[1];
            found = pick != null;
            if (pick == null) return null;
            object[] args = pick.GetParameters().Length == 0 ? null : new[] { value };
            try { return pick.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static bool Call(Component c, string name, object value, bool withValue)
        {
            Invoke(c, name, withValue ? value : null, out bool found);
            return found;
        }

        static void Message(MonoBehaviour mb, string name) => Invoke(mb, name, null, out _);

        internal static void SendToAll(string name)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) Message(mb, name);
        }

        static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Message(mb, "Awake");
            if (Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy && !mb.onEnabled) { mb.onEnabled = true; Message(mb, "OnEnable"); }
        }

        static List<MonoBehaviour> deferred;

        // Builds a scene: Awake and OnEnable wait until every object of the scene exists, as in a Unity scene load.
        public static void BuildScene(Action build)
        {
            List<MonoBehaviour> outer = deferred;
            deferred = new List<MonoBehaviour>();
            List<MonoBehaviour> list = deferred;
            try { build(); }
            finally
            {
                deferred = outer;
                foreach (MonoBehaviour mb in list) Added(mb);
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || !Object.Alive(mb)) return;
            if (deferred != null) deferred.Add(mb);
            else if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (GameObject node in Tree(go, true))
                foreach (Component c in node.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !Object.Alive(mb)) continue;
                    if (active)
                    {
                        if (!mb.awoken) Wake(mb);
                        else if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Message(mb, "OnEnable"); }
                    }
                    else
                    {
                        mb.StopAllCoroutines();
                        if (mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !Object.Alive(mb) || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Message(mb, "OnEnable"); }
            else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
        }

        // The object and its descendants, parents first; skipActiveSelf leaves out subtrees that are inactive on their own.
        static List<GameObject> Tree(GameObject root, bool skipInactive)
        {
            List<GameObject> list = new List<GameObject>();
            void Walk(GameObject g, bool top)
            {
                if (!top && skipInactive && !g.activeSelf) return;
                list.Add(g);
                foreach (Transform t in g.transform.children.ToArray()) Walk(t.gameObject, false);
            }
            Walk(root, true);
            return list;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.gameObject == null || !mb.gameObject.inScene || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            mb.coroutines.Add(co);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            bool stepped = true;
            while (stepped)
            {
                stepped = false;
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!Object.Alive(co.owner)) { co.Stop(); continue; }
                    if (co.Ready(endOfFrame)) { co.Step(); stepped = true; }
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) =>
            invokes.Add(new Invocation { mb = mb, name = name, at = Time.time + time, rate = rate });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == mb && i.name == name);

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!Object.Alive(i.mb)) { invokes.Remove(i); continue; }
                if (Time.time + 1e-4f < i.at || !invokes.Contains(i)) continue;
                if (i.rate < 0f) invokes.Remove(i); else i.at += Math.Max(i.rate, Time.frameTime);
                Message(i.mb, i.name);
            }
        }

        // ---- Destroy and level loads ----

        internal static void QueueDestroy(Object obj, float at) => destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));

        /// <summary>
        /// Destroying a Transform does nothing here, where Unity logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.inScene && go.activeInHierarchy) ActiveChanged(go, false);
                List<GameObject> tree = Tree(go, false);
                foreach (GameObject node in tree)
                    foreach (Component c in node.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && Object.Alive(mb)) Message(mb, "OnDestroy");
                foreach (GameObject node in tree)
                {
                    foreach (Component c in node.components) { c.destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
                    node.destroyed = true;
                    objects.Remove(node);
                }
                go.transform.Link(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
                    if (mb.awoken) Message(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void LoadLevelNow()
        {
            string level = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in Objects()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
            // Unity logs nothing when a level loads; this line in the output comes from the stub.
            Debug.Log("LoadLevel: " + level);
            LoadLevelHandler?.Invoke(level);
        }

        // ---- Instantiate: a deep copy of the hierarchy; references into it are remapped to the copies ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, null, map);
            root.SetName(src.name + "(Clone)");
            root.transform.localPosition = position ?? src.transform.position;
            root.transform.localRotation = rotation ?? src.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            // A placeholder held deep in another prefab (a list's item prefab) is a prefab of its own: its copy's depths
            // count from its root, and what the depth limit left blank is filled now.
            int rootDepth = src.depth;
            if (rootDepth > 0)
                foreach (GameObject node in Tree(root, false))
                    if (node.placeholder)
                    {
                        node.depth -= rootDepth;
                        foreach (Component c in node.components.ToArray()) if (!(c is Transform)) FillFields(c, node.depth);
                    }
            List<GameObject> tree = Tree(root, false);
            foreach (GameObject node in tree) Register(node);
            foreach (GameObject node in tree)
                if (node.activeInHierarchy)
                    foreach (Component c in node.components.ToArray()) Added(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false, src.placeholder) { depth = src.depth, layer = src.layer };
            go.SetActive(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            go.transform.Link(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || !Object.Alive(c)) continue;
                Component copy = New(c.GetType());
                copy.m_go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) if (Object.Alive(child)) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static Component New(Type t)
        {
            try { return (Component)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return (Component)RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsEngine(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object);

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        // What Unity's serialization copies: the serialized fields of game components (all fields of engine ones);
        // arrays and lists get their own copies; references into the copied hierarchy point to the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).SetEnabledQuietly(b.enabled);
            for (Type t = from.GetType(); !IsEngine(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsStatic || (t.Assembly != typeof(Object).Assembly && !Serialized(f)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case Array a when a.Rank == 1:
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
                    return copy;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) l.Add(e is Object eo ? Remap(eo, map) : e);
                    return l;
            }
            // Unity copies only types it can serialize, so a public Dictionary, for example, would
            // keep the copy's own value, and it gives each copy its own instance of a
            // [Serializable] class; here any other value, those included, is the same reference in
            // the copy and the original.
            return v;
        }

        // ---- placeholders ----

        internal static bool CanAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t != typeof(Transform);

        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            return t.Assembly.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface).OrderBy(x => x.Name).FirstOrDefault();
        }

        // A component added to a placeholder gets what a prefab's serialized data would give its null fields: blank
        // UnityEngine.Objects (children to a depth of 4: a deck selector's card icons), "" for strings, empty arrays and lists, [Serializable] instances.
        internal static void FillFields(Component c, int depth)
        {
            for (Type t = c.GetType(); !IsEngine(t) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!Serialized(f)) continue;
                    Type ft = f.FieldType;
                    // An array the code allocates itself (new GameObject[5]) gets its null elements filled the same way.
                    if (f.GetValue(c) is Array have && ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && depth < 5)
                        for (int i = 0; i < have.Length; i++) if (have.GetValue(i) == null) have.SetValue(Blank(c.gameObject, ft.GetElementType(), f.Name + i, depth), i);
                    if (f.GetValue(c) != null) continue;
                    Type et = ft.IsArray && ft.GetArrayRank() == 1 ? ft.GetElementType()
                        : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (et != null && !typeof(Object).IsAssignableFrom(et)) v = ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft);
                    else if (et == null && ft.IsClass && ft.IsSerializable && !ft.IsAbstract && ft.Namespace?.StartsWith("System") != true && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(ft);
                    // An asset (atlas, material, texture) makes no child, so the depth limit doesn't hold it back.
                    else if (typeof(Object).IsAssignableFrom(ft) && ft != typeof(GameObject) && ft != typeof(Object) && !typeof(Component).IsAssignableFrom(ft)) v = BlankAsset(ft, f.Name);
                    else if (depth >= 5) continue;
                    else if (typeof(Object).IsAssignableFrom(ft)) v = Blank(c.gameObject, ft, f.Name, depth);
                    else if (et != null)
                    {
                        IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                        // 10 elements: the most a fixed-size use in the code indexes (the 10-card gacha's).
                        for (int i = 0; i < 10; i++) l.Add(Blank(c.gameObject, et, f.Name + i, depth));
                        if (ft.IsArray) { Array a = Array.CreateInstance(et, 10); l.CopyTo(a, 0); v = a; } else v = l;
                    }
                    if (v != null) f.SetValue(c, v);
                }
        }

        /// <summary>
        /// In Unity an object reference left unassigned in serialized data stays null; making a
        /// blank child, component or asset for it is this stub's own.
        /// </summary>
        static Object Blank(GameObject owner, Type type, string name, int depth)
        {
            // A field of type Object that a prefab fills refers to a prefab: a GameObject.
            if (type == typeof(GameObject) || type == typeof(Object)) return NewChild(owner, name, depth + 1);
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type ct = Concrete(type);
                if (ct == null) return null;
                GameObject child = NewChild(owner, name, depth + 1);
                return ct == typeof(Transform) ? child.transform : child.AddComponent(ct);
            }
            return BlankAsset(type, name);
        }

        internal static Object BlankAsset(Type type, string name)
        {
            Type ct = Concrete(type);
            if (ct == null) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(ct, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(ct); }
            o.name = name;
            return o;
        }
    }
}
