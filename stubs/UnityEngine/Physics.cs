// Stand-in for UnityEngine's Physics, Collider, BoxCollider, Ray and RaycastHit (Unity engine): a ray hits the
// enabled colliders on active objects, in the layer mask, whose world box holds the ray's x and y (2D picking).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var sz = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z));
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), sz);
            }
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.FindAll(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                // The ray's direction is ignored: a hit needs only the origin's x and y inside the
                // box, while Unity casts along the direction.
                if (ray.origin.x < b.min.x || ray.origin.x > b.max.x || ray.origin.y < b.min.y || ray.origin.y > b.max.y) continue;
                float d = System.Math.Abs(b.center.z - ray.origin.z);
                if (d <= maxDistance) hits.Add(new RaycastHit { collider = c, point = new Vector3(ray.origin.x, ray.origin.y, b.center.z), distance = d });
            }
            // Hits come back nearest first here; Unity's RaycastAll gives them in no guaranteed
            // order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
    }
}
