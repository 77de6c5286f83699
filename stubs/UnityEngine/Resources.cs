// Stand-in for UnityEngine's Resources (Unity engine). The prefab table Resources/prefabs.txt holds, one a line:
//   Prefabs/OptionsPanelPrefab = OptionsPanelScript, Other    a prefab (a GameObject with those components)
//   Prefabs/OptionsPanelPrefab/Panel/Box = Canvas             a child of that prefab at that path, with those components
//   PanelModel.alertPanelPrefab = AlertPanelScript             the prefab for a GameObject/Component field
//   PanelModel.somePrefab = Prefabs/OptionsPanelPrefab         ... or a prefab of the table, by path
//   LWF/Player/Player_sheet = Texture2D                       the asset type an untyped Load of that path finds (blank)
//   HUD.tournamentButton = child UILocationInfo                 the field's blank child (a scene object) also gets these
//   CryptoController.stringKey = 00ff                          a plain value, set before Awake
//   AudioController.audioGroupPairs = groupEnum:Music, groupEnum:Special    a list: items by ',', class items as field:value
//   LanguageSelectPanelScript.buttons = language:English, language:French   a list of objects or components: one blank
//                                         child an item (field0, field1, ...); its words are field:value pairs for the
//                                         item's component or other component types the child also gets
// with # comments and blank lines. Prefabs are built once and kept out of the scene. Text assets are read from
// the file under Resources/; art and sound are blank placeholders named after the path's last part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, string> table;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void Reset() { table = null; cache.Clear(); }

        static Dictionary<string, string> Table()
        {
            if (table != null) return table;
            table = new Dictionary<string, string>();
            var file = Path.Combine(Engine.ResourcesPath, "prefabs.txt");
            if (File.Exists(file))
                foreach (var raw in File.ReadAllLines(file))
                {
                    var line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                    table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            return table;
        }
        static bool IsFieldKey(string key) { return !key.Contains("/") && key.Contains("."); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) && !IsFieldKey(path) && Table().TryGetValue(path, out var typeName) && AssetType(typeName) is Type assetType)
                return Load(path, assetType) ?? Placeholder(assetType, Path.GetFileName(path));
            if ((type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                && !IsFieldKey(path) && Table().TryGetValue(path, out var comps))
            {
                var p = Prefab(path, comps);
                return type == typeof(Object) || type == typeof(GameObject) ? p : p.GetComponent(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit) && !Object.Dead(hit)) return hit;
            Object asset = null;
            string dir = Path.GetDirectoryName(Path.Combine(Engine.ResourcesPath, path)), name = Path.GetFileName(path);
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
            if (files.Length > 0)
            {
                string ext = Path.GetExtension(files[0]).ToLowerInvariant();
                if (type.IsAssignableFrom(typeof(TextAsset)) && ext != ".png" && ext != ".jpg" && ext != ".wav" && ext != ".mp3" && ext != ".ogg")
                    asset = new TextAsset(name, ext == ".bytes" ? null : File.ReadAllText(files[0]), File.ReadAllBytes(files[0]));
                else if (type == typeof(Object)) asset = Placeholder(ext == ".png" || ext == ".jpg" ? typeof(Texture2D) : typeof(AudioClip), name);
            }
            if (asset == null && type != typeof(Object) && type != typeof(TextAsset)) asset = Placeholder(type, name);
            if (asset == null && type == typeof(Object) && path.StartsWith("Audio/")) asset = Placeholder(typeof(AudioClip), name);
            if (asset != null) cache[key] = asset;
            return asset;
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

        // A blank asset of the given type, or null if it cannot be made.
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static GameObject Prefab(string key, string value)
        {
            if (cache.TryGetValue("prefab|" + key, out var hit) && !Object.Dead(hit)) return (GameObject)hit;
            if (value.Contains("/") && Table().TryGetValue(value, out var other)) return Prefab(value, other);
            Engine.buildDepth++;
            try
            {
                var g = new GameObject(key.Substring(key.LastIndexOfAny(new[] { '/', '.' }) + 1));
                cache["prefab|" + key] = g;
                foreach (var kv in Table())
                {
                    if (kv.Key != key && !kv.Key.StartsWith(key + "/")) continue;
                    var o = g;   // the prefab, or its child at the path under it
                    foreach (var n in kv.Key.Substring(key.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                        o = o.transform.Find(n)?.gameObject ?? Engine.BlankChild(o, n);
                    foreach (var n in kv.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var t = FindType(n.Trim());
                        if (t == null) Debug.LogError("prefabs.txt: no component type '" + n.Trim() + "' for " + kv.Key);
                        else Engine.AddComponent(o, t);
                    }
                }
                return g;
            }
            finally { Engine.buildDepth--; }
        }

        // An asset type (Texture2D, TextAsset, ...) named by a table line: what an untyped Load of that path finds.
        static Type AssetType(string name)
        {
            var t = typeof(Object).Assembly.GetType("UnityEngine." + name);
            return t != null && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) ? t : null;
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var x in all)
                    if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) t = x;
            }
            return types[name] = t;
        }

        // The table's prefab for a field (`Type.field`, Type being the component's type or one of its bases).
        internal static GameObject FieldPrefab(FieldInfo f, Type componentType)
        {
            for (var t = componentType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (Table().TryGetValue(TableName(t) + "." + f.Name, out var v)) return v.StartsWith("child ") ? null : Prefab(TableName(t) + "." + f.Name, v);
            return null;
        }
        // `Type.field = child A, B`: the field's blank child in the scene also gets components A and B.
        internal static List<Type> ChildComponents(FieldInfo f, Type componentType)
        {
            var l = new List<Type>();
            for (var t = componentType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (Table().TryGetValue(TableName(t) + "." + f.Name, out var v) && v.StartsWith("child "))
                {
                    foreach (var n in v.Substring(6).Split(','))
                        if (FindType(n.Trim()) is Type x) l.Add(x); else Debug.LogError("prefabs.txt: no component type '" + n.Trim() + "'");
                    break;
                }
            return l;
        }

        // A type as the table names it: "LWFSprite<PetAnimations>" for a generic one.
        static string TableName(Type t)
        {
            return t.IsGenericType ? t.Name.Substring(0, t.Name.IndexOf('`')) + "<" + string.Join(",", Array.ConvertAll(t.GetGenericArguments(), TableName)) + ">" : t.Name;
        }

        // The table's plain values (string, number, bool, enum, lists, [Serializable] items) for the component's fields.
        internal static void ApplyValues(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var kv in Table())
                {
                    if (!IsFieldKey(kv.Key) || kv.Key.Substring(0, kv.Key.LastIndexOf('.')) != TableName(t)) continue;
                    var f = t.GetField(kv.Key.Substring(kv.Key.LastIndexOf('.') + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f == null || typeof(Object).IsAssignableFrom(f.FieldType) || ObjectItemType(f.FieldType) != null) continue;
                    try { f.SetValue(c, Parse(f.FieldType, kv.Value)); }
                    catch (Exception e) { Debug.LogError("prefabs.txt: " + kv.Key + ": " + e.Message); }
                }
        }
        static Type ObjectItemType(Type ft)
        {
            Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
            return et != null && (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !et.IsAbstract) ? et : null;
        }
        // The table's children for a list or array of objects or components; null when the table has no line for it.
        internal static object FieldChildren(FieldInfo f, Component c, int depth)
        {
            Type et = ObjectItemType(f.FieldType);
            string v = null;
            for (var t = c.GetType(); et != null && v == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) Table().TryGetValue(TableName(t) + "." + f.Name, out v);
            if (v == null) return null;
            var items = v.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var a = Array.CreateInstance(et, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                var g = Engine.BlankChild(c.gameObject, f.Name + i);
                g.SetActive(false);
                var e = et == typeof(GameObject) ? null : Engine.AddComponent(g, et, depth + 1);
                foreach (var w in items[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int colon = w.IndexOf(':');
                    if (colon < 0) { if (FindType(w) is Type x) Engine.AddComponent(g, x, depth + 1); else Debug.LogError("prefabs.txt: no component type '" + w + "'"); continue; }
                    var ef = e.GetType().GetField(w.Substring(0, colon), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ef.SetValue(e, Parse(ef.FieldType, w.Substring(colon + 1)));
                }
                g.SetActive(true);
                a.SetValue(e != null ? (object)e : g, i);
            }
            return f.FieldType.IsArray ? a : Activator.CreateInstance(f.FieldType, a);
        }
        // A plain value; a list or array is its items split by ','; an item of a [Serializable] class is
        // `field:value field:value`, its asset fields blank placeholders.
        static object Parse(Type ft, string v)
        {
            Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
            if (et != null)
            {
                var items = v.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(et, items[i].Trim()), i);
                return ft.IsArray ? a : Activator.CreateInstance(ft, a);
            }
            if (ft == typeof(string)) return v;
            if (ft.IsEnum) return Enum.Parse(ft, v, true);
            if (ft.IsPrimitive || ft == typeof(decimal)) return Convert.ChangeType(v, ft, CultureInfo.InvariantCulture);
            var o = Activator.CreateInstance(ft);
            foreach (var pair in v.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = pair.IndexOf(':');
                var f = ft.GetField(pair.Substring(0, colon));
                f.SetValue(o, Parse(f.FieldType, pair.Substring(colon + 1)));
            }
            foreach (var f in ft.GetFields())
                if (f.GetValue(o) == null && typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(o, Placeholder(f.FieldType, f.Name));
            return o;
        }
    }
}
