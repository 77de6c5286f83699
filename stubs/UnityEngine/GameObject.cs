// Stand-in for UnityEngine's GameObject (Unity engine): name, tag, layer, active flag, components and a Transform.
// Objects made while a prefab is being built (Resources) are kept out of the scene: no messages, not found.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, inScene, keepOnLoad;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// This is a plain field with no range check, while Unity's layer setter only accepts 0 to
        /// 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            inScene = Engine.buildDepth == 0;
            tr = new Transform();
            Attach(tr);
            if (inScene) Engine.roots.Add(this);
        }
        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return active; } }
        internal bool ActiveChain { get { return active && (tr.parentT == null || tr.parentT.go.ActiveChain); } }
        public bool activeInHierarchy { get { return inScene && !destroyed && ActiveChain; } }
        public void SetActive(bool value) { if (active != value) { active = value; Engine.Refresh(this, true); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || ActiveChain) Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool inactive)
        {
            if (!inactive && !g.active) return;
            foreach (var c in g.comps) if (c is T t) l.Add(t);
            foreach (var k in g.tr.kids) Collect(k.go, l, inactive);
        }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Engine.Warn("SendMessage " + methodName + " has no receiver!");
        }
    }
}
