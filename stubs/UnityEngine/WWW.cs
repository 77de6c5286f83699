// Stand-in for UnityEngine's WWW, AssetBundle and Caching (Unity engine): no network I/O. Each request goes to the
// handler registered for the longest matching URL prefix (WWW.RegisterHandler) when it is made and is done one
// frame later; a URL with no handler fails as with no connection.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public delegate WWWReply WWWHandler(string url, byte[] postData, Dictionary<string, string> headers);

    public class WWWReply
    {
        public byte[] bytes;
        public string error;
        public AssetBundle assetBundle;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly Dictionary<string, WWWHandler> handlers = new Dictionary<string, WWWHandler>();
        public static void RegisterHandler(string urlPrefix, WWWHandler handler) { handlers[urlPrefix] = handler; }
        internal static void Reset() { handlers.Clear(); Caching.cached.Clear(); }

        public readonly string url;
        readonly int readyFrame;
        readonly WWWReply reply;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            readyFrame = Time.frameCount + 1;
            WWWHandler h = null; int best = -1;
            foreach (var kv in handlers) if (url.StartsWith(kv.Key) && kv.Key.Length > best) { h = kv.Value; best = kv.Key.Length; }
            if (h == null) { reply = new WWWReply { error = "Cannot resolve destination host" }; return; }
            try { reply = h(url, postData, headers ?? new Dictionary<string, string>()) ?? new WWWReply { error = "Cannot connect to destination host" }; }
            catch (Exception e) { Engine.Report(e); reply = new WWWReply { error = e.Message }; }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var w = new WWW(url);
            if (w.reply.error == null) Caching.cached.Add(url + "#" + version);
            return w;
        }

        public bool isDone { get { return Time.frameCount >= readyFrame; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Unity reports partial progress during a download; here it jumps from 0 to 1.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? reply.error : null; } }
        public byte[] bytes { get { return isDone && reply.bytes != null ? reply.bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return isDone ? reply.assetBundle : null; } }
        /// <summary>
        /// Unity's Dispose aborts the request and frees it; here it does nothing.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public AssetBundle(string name) { this.name = name; }
        public Object LoadAsset(string name, Type type) { return assets.TryGetValue(name, out var o) && type.IsInstanceOfType(o) ? o : null; }
        /// <summary>
        /// The argument is ignored; Unity's Unload(true) also destroys objects already loaded from
        /// the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public static class Caching
    {
        internal static readonly HashSet<string> cached = new HashSet<string>();
        public static bool CleanCache() { cached.Clear(); return true; }
        public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
    }
}
