// Stand-in for UnityEngine's Transform and RectTransform (Unity engine): a parent/children hierarchy with local
// position, rotation and scale; world values are composed through the parents (scale taken per axis).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>
        /// Unity composes through full matrices, so under rotated, non-uniformly scaled parents its
        /// lossyScale and position differ from these per-axis products.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, lp); }
            set { lp = parentT == null ? value : Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var k in t.kids) if (k.go.name == part) { next = k; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
        public IEnumerator GetEnumerator() { return new List<Transform>(kids).GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.destroyed) p = null;
            if (p == parentT) return;
            if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform under its own child");
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            if (parentT != null) parentT.kids.Remove(this); else Engine.roots.Remove(go);
            parentT = p;
            if (p != null) p.kids.Add(this); else if (go.inScene) Engine.roots.Add(go);
            if (p != null && go.inScene != p.go.inScene) Engine.SetInScene(go, p.go.inScene);
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = Div(wsc, ps);
            }
            if (wasActive != go.activeInHierarchy) Engine.Refresh(go, true);
        }
        internal void CopyLocal(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }

        static float DivOrZero(float a, float b) { return b == 0f ? 0f : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(DivOrZero(a.x, b.x), DivOrZero(a.y, b.y), DivOrZero(a.z, b.z)); }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Unlike Unity's RectTransform, these are plain fields that neither move nor size
        /// anything.
        /// </summary>
        public Vector2 anchorMin, anchorMax, sizeDelta;
    }
}
