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
        Vector3 lp, ls = new Vector3(1f, 1f, 1f);
        Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return ToEuler(lr); } set { lr = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 eulerAngles { get { return ToEuler(rotation); } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 lossyScale { get { return parentT == null ? ls : Mul(parentT.lossyScale, ls); } }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : Mul(parentT.rotation, lr); }
            set { lr = parentT == null ? value : Mul(Inv(parentT.rotation), value); }
        }
        public Vector3 position
        {
            get { return parentT == null ? lp : Add(parentT.position, Rot(parentT.rotation, Mul(parentT.lossyScale, lp))); }
            set { lp = parentT == null ? value : Div(Rot(Inv(parentT.rotation), Sub(value, parentT.position)), parentT.lossyScale); }
        }
        public Vector3 right { get { return Rot(rotation, new Vector3(1f, 0f, 0f)); } }
        public Vector3 up { get { return Rot(rotation, new Vector3(0f, 1f, 0f)); } }
        public Vector3 forward { get { return Rot(rotation, new Vector3(0f, 0f, 1f)); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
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
                var ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                ls = Div(wsc, ps);
            }
            if (wasActive != go.activeInHierarchy) Engine.Refresh(go, true);
        }
        internal void CopyLocal(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }

        static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float D(float a, float b) { return b == 0f ? 0f : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }
        static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty), v.y + q.w * ty + (q.z * tx - q.x * tz), v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
        // Euler angles in Unity's order (Z, then X, then Y), in degrees 0..360.
        static Vector3 ToEuler(Quaternion q)
        {
            double sx = Math.Clamp(2.0 * (q.w * q.x - q.y * q.z), -1.0, 1.0);
            double x = Math.Asin(sx);
            double y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
            double z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
            return new Vector3(Deg(x), Deg(y), Deg(z));
        }
        static float Deg(double r) { double d = r * 180.0 / Math.PI % 360.0; if (d < 0) d += 360.0; return (float)Math.Round(d, 4) % 360f; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, sizeDelta, anchoredPosition, pivot = new Vector2(0.5f, 0.5f);
    }
}
