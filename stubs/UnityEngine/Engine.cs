// Stand-in for the Unity engine's player loop (Unity engine): the scene's objects, the messages sent to
// MonoBehaviours (by reflection, private methods too), serialized-field blanks, Instantiate's deep copy,
// Destroy at the end of the frame, and the frame loop that the host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int buildDepth;
        internal static bool inFrame, inEndOfFrame;
        static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Action> endOfFrameActions = new List<Action>();
        static bool quitSent;

        public static int ExceptionCount;
        public static bool QuitRequested;
        public static readonly List<string> OpenedURLs = new List<string>();
        public static string DataPath = ".";
        public static string ResourcesPath = FindResources();

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
            return "Resources";
        }

        // A fresh world: no objects, clock at 0, no input, PlayerPrefs from dataPath, no handlers or scenes.
        public static void Reset(string dataPath)
        {
            foreach (var g in AllObjects) Kill(g);
            roots.Clear(); pendingDestroy.Clear(); scenes.Clear(); endOfFrameActions.Clear();
            coroutines.Clear(); invokes.Clear();
            buildDepth = 0; inFrame = inEndOfFrame = false;
            ExceptionCount = 0; QuitRequested = quitSent = false; OpenedURLs.Clear();
            DataPath = dataPath; Directory.CreateDirectory(dataPath);
            Time.Reset(); Input.Reset(); PlayerPrefs.Load(); Resources.Reset(); WWW.Reset(); Application.Reset(); Screen.Reset();
        }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
        // A scene's inactive roots all turn active before any wakes (so they find each other), then wake in order.
        public static void WakeScene(IList<GameObject> sceneRoots)
        {
            foreach (var g in sceneRoots) g.active = true;
            foreach (var g in sceneRoots) Refresh(g, true);
        }
        internal static void LoadScene(string name, AsyncOperation op)
        {
            Action load = () =>
            {
                DestroyTrees(roots.FindAll(g => !g.keepOnLoad));
                if (scenes.TryGetValue(name, out var b)) Try(b); else Warn("Scene '" + name + "' couldn't be loaded: it is not registered");
                if (op != null) op.done = true;
            };
            if (inFrame || op != null) endOfFrameActions.Add(load); else load();
        }

        // ---- the frame loop ----
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }
        public static void RunSeconds(float seconds) { Step((int)Math.Ceiling(seconds * 60.0 - 1e-6)); }

        /// <summary>
        /// This loop sends only Start, Update and LateUpdate to components, then runs coroutines,
        /// invokes, end-of-frame coroutines, due destroys and deferred actions; it sends no
        /// FixedUpdate or OnGUI, which Unity calls during its frames.
        /// </summary>
        static void Frame()
        {
            inFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                for (int n = 0; n < 100; n++)
                {
                    var todo = Live(c => !c.started);
                    if (todo.Count == 0) break;
                    foreach (var c in todo) if (c.live && !c.started) { c.started = true; Send(c, "Start", null); }
                }
                foreach (var c in Live(c => c.started)) if (c.live) Send(c, "Update", null);
                RunCoroutines(false);
                RunInvokes();
                foreach (var c in Live(c => c.started)) if (c.live) Send(c, "LateUpdate", null);
                inEndOfFrame = true;
                RunCoroutines(true);
                for (int n = 0; n < 100 && pendingDestroy.Count > 0; n++)
                {
                    var due = pendingDestroy.FindAll(p => Time.timeD >= p.at - 1e-9);
                    if (due.Count == 0) break;
                    pendingDestroy.RemoveAll(p => due.Contains(p));
                    foreach (var p in due) DestroyNow(p.obj);
                }
                var acts = new List<Action>(endOfFrameActions); endOfFrameActions.Clear();
                foreach (var a in acts) Try(a);
            }
            finally { inFrame = inEndOfFrame = false; }
        }

        static List<MonoBehaviour> Live(Predicate<Component> p)
        {
            var l = new List<MonoBehaviour>();
            foreach (var g in AllObjects) foreach (var c in g.comps) if (c.live && c is MonoBehaviour m && p(c)) l.Add(m);
            return l;
        }

        // ---- what the host injects ----
        public static void Tap(float x, float y) { Input.InjectTap(x, y); }
        public static void Swipe(float x1, float y1, float x2, float y2, int moves) { Input.InjectSwipe(x1, y1, x2, y2, moves); }
        public static void PressKey(KeyCode key) { Input.InjectKey(key); }
        public static void TypeOnKeyboard(string text) { TouchScreenKeyboard.Type(text); }
        public static void SendPause(bool paused) { foreach (var c in Live(c => true)) if (c.live) Send(c, "OnApplicationPause", new object[] { paused }); }
        public static void Quit()
        {
            QuitRequested = true;
            if (quitSent) return;
            quitSent = true;
            foreach (var c in Live(c => true)) if (c.live) Send(c, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // ---- the scene ----
        public static IEnumerable<GameObject> RootObjects { get { return roots.FindAll(g => !g.destroyed); } }
        public static IEnumerable<GameObject> AllObjects
        {
            get { var l = new List<GameObject>(); foreach (var r in RootObjects) l.AddRange(Tree(r)); return l; }
        }
        internal static List<GameObject> Tree(GameObject g)
        {
            var l = new List<GameObject>();
            void Walk(GameObject x) { l.Add(x); foreach (var k in x.tr.kids) Walk(k.go); }
            Walk(g);
            return l;
        }
        public static string PathOf(GameObject g)
        {
            var s = g.name;
            for (var t = g.transform.parentT; t != null; t = t.parentT) s = t.go.name + "/" + s;
            return s;
        }
        internal static List<Object> FindAll(Type type)
        {
            var l = new List<Object>();
            foreach (var g in AllObjects)
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
            }
            return l;
        }
        internal static void SetInScene(GameObject g, bool inScene) { foreach (var x in Tree(g)) x.inScene = inScene; }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition) { m = x; break; }
            return methods[(type, name, argc)] = m;
        }
        // Calls a message on a component if it has it; true if found. A returned IEnumerator runs as a coroutine.
        internal static bool Send(Component c, string name, object[] args)
        {
            var m = FindMethod(c.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { Report(e); }
            return true;
        }
        internal static bool SendToObject(GameObject g, string name, object value)
        {
            bool any = false;
            foreach (var c in new List<Component>(g.comps))
            {
                if (!(c is MonoBehaviour)) continue;
                if (FindMethod(c.GetType(), name, 1) != null && (value != null || FindMethod(c.GetType(), name, 0) == null)) any |= Send(c, name, new[] { value });
                else any |= Send(c, name, null);
            }
            return any;
        }
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            ExceptionCount++;
            Debug.LogException(e);
        }
        internal static void Try(Action a) { try { a(); } catch (Exception e) { Report(e); } }
        internal static void Warn(string message) { Debug.LogError(message); }

        // Brings each component of g (and its tree) in line with its active/enabled state: Awake once when first
        // active, OnEnable/OnDisable on changes; an object that goes inactive loses its coroutines.
        internal static void Refresh(GameObject g, bool tree)
        {
            foreach (var x in tree ? Tree(g) : new List<GameObject> { g })
                foreach (var c in new List<Component>(x.comps)) RefreshOne(c);
        }
        static void RefreshOne(Component c)
        {
            var g = c.go;
            if (c.destroyed || g == null || g.destroyed) return;
            bool act = g.activeInHierarchy;
            if (act && !c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Send(c, "Awake", null);
                if (c.destroyed) return;
                act = g.activeInHierarchy;
            }
            bool want = act && c.enabledSelf;
            if (want != c.live)
            {
                c.live = want;
                if (c is MonoBehaviour) Send(c, want ? "OnEnable" : "OnDisable", null);
            }
            if (!act && c is MonoBehaviour m) StopCoroutines(m, k => true);
        }

        // ---- components and serialized-field blanks ----
        const int MaxBlankDepth = 4;
        internal static Component AddComponent(GameObject g, Type type) { return AddComponent(g, type, 0); }
        internal static Component AddComponent(GameObject g, Type type, int depth)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(g.tr) ? g.tr : ReplaceTransform(g, type);
            foreach (var a in type.GetCustomAttributesData())
                if (a.AttributeType.Name.StartsWith("RequireComponent"))
                    foreach (var arg in a.ConstructorArguments)
                        if (arg.Value is Type req && g.GetComponent(req) == null) AddComponent(g, req, depth);
            var c = (Component)Activator.CreateInstance(type, true);
            g.Attach(c);
            FillBlanks(c, depth);
            Resources.ApplyValues(c);
            RefreshOne(c);
            return c;
        }
        static Transform ReplaceTransform(GameObject g, Type type)
        {
            var old = g.tr; var t = (Transform)Activator.CreateInstance(type, true);
            t.go = g; t.CopyLocal(old); t.parentT = old.parentT;
            if (old.parentT != null) old.parentT.kids[old.parentT.kids.IndexOf(old)] = t;
            foreach (var k in old.kids) { k.parentT = t; t.kids.Add(k); }
            g.comps[g.comps.IndexOf(old)] = t; g.tr = t; old.destroyed = true;
            return t;
        }

        // Fields Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized],
        // no delegates or dictionaries. allFields: every instance field (for the engine's own stand-in components).
        static readonly Dictionary<(Type, bool), List<FieldInfo>> fieldCache = new Dictionary<(Type, bool), List<FieldInfo>>();
        internal static List<FieldInfo> SerializedFields(Type type, bool allFields)
        {
            if (fieldCache.TryGetValue((type, allFields), out var l)) return l;
            l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                    if (allFields || f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name.StartsWith("SerializeField"))) l.Add(f);
                }
            return fieldCache[(type, allFields)] = l;
        }
        // Objects and assets are made only for the game's own fields, not for the stand-ins' (engine, plug-ins).
        static void FillBlanks(Component c, int depth)
        {
            foreach (var f in SerializedFields(c.GetType(), false))
            {
                if (f.GetValue(c) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Resources.FieldChildren(f, c, depth) ?? Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Resources.FieldChildren(f, c, depth) ?? Activator.CreateInstance(ft);
                else if (f.DeclaringType.Assembly == typeof(Engine).Assembly) continue;
                else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    var p = Resources.FieldPrefab(f, c.GetType());
                    if (p != null) v = ft == typeof(GameObject) ? p : (object)p.GetComponent(ft);
                    else if (depth < MaxBlankDepth)
                    {
                        var g = BlankChild(c.go, f.Name);
                        v = ft == typeof(GameObject) ? g : (object)AddComponent(g, ft, depth + 1);
                        foreach (var t in Resources.ChildComponents(f, c.GetType())) AddComponent(g, t, depth + 1);
                    }
                }
                else if (typeof(Object).IsAssignableFrom(ft) && ft != typeof(Object) && !ft.IsAbstract) v = Resources.Placeholder(ft, f.Name);
                if (v != null) f.SetValue(c, v);
            }
        }
        internal static GameObject BlankChild(GameObject parent, string name)
        {
            var g = new GameObject(name);
            g.inScene = parent.inScene;
            if (!g.inScene) roots.Remove(g);
            g.tr.SetParent(parent.tr, false);
            return g;
        }

        // ---- Instantiate: a deep copy of a GameObject tree; other objects are copied shallowly ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> place)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var o = original.ShallowCopy(); o.destroyed = false; o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, map, true);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform && sc.GetType() == typeof(Transform)))
                    CopyFields(sc, (Component)kv.Value, map);
            var t = root.tr;
            if (place == null && parent == null && src.tr.parentT != null) { t.position = src.tr.position; t.rotation = src.tr.rotation; }
            if (parent != null) t.SetParent(parent, worldStays && place == null);
            if (place != null) { t.position = place.Item1; t.rotation = place.Item2; }
            root.active = src.active;
            if (root.activeInHierarchy) Refresh(root, true);
            return map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, bool top)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = false };
            map[src] = g;
            if (src.tr.GetType() != typeof(Transform)) ReplaceTransform(g, src.tr.GetType());
            g.tr.CopyLocal(src.tr);
            foreach (var c in src.comps)
            {
                if (c is Transform) { map[c] = g.tr; continue; }
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)k).on = b.on;
                g.Attach(k);
                map[c] = k;
            }
            foreach (var kid in src.tr.kids) CopyTree(kid.go, map, false).tr.SetParent(g.tr, false);
            if (!top) g.active = src.active;
            return g;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool all = src.GetType().Assembly == typeof(Engine).Assembly;
            foreach (var f in SerializedFields(src.GetType(), all)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                // Any other reference value, such as an instance of a plain serializable class, is
                // shared between the original and the clone here, whereas Unity's Instantiate
                // gives the clone its own copy of it.
                default: return v;
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            var g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (g == null) { DestroyNow(obj); return; }
            if (!g.inScene) { Warn("Destroying assets is not permitted: " + obj.name); return; }
            pendingDestroy.Add((obj, Time.timeD + Math.Max(0f, delay)));
        }
        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject g) DestroyTrees(new List<GameObject> { g });
            else if (obj is Transform t) Warn("Destroying the transform component is not allowed: " + t.name);
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy", null);
                c.go?.comps.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }
        // The trees go together, as a scene unloads: all disabled, then all told OnDestroy (finding each other), then freed.
        static void DestroyTrees(List<GameObject> gs)
        {
            var all = new List<GameObject>();
            foreach (var g in gs) all.AddRange(Tree(g));
            foreach (var x in all) foreach (var c in new List<Component>(x.comps)) Disable(c);
            foreach (var x in all) foreach (var c in new List<Component>(x.comps)) if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy", null);
            foreach (var g in gs)
            {
                if (g.destroyed) continue;
                if (g.tr.parentT != null) g.tr.parentT.kids.Remove(g.tr); else roots.Remove(g);
                foreach (var x in Tree(g)) Kill(x);
            }
        }
        static void Disable(Component c)
        {
            if (c.live) { c.live = false; if (c is MonoBehaviour) Send(c, "OnDisable", null); }
            if (c is MonoBehaviour m) { StopCoroutines(m, k => true); CancelInvokes(m, null); }
        }
        static void Kill(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.comps) { c.destroyed = true; c.live = false; if (c is MonoBehaviour m) { StopCoroutines(m, k => true); CancelInvokes(m, null); } }
        }
    }
}
