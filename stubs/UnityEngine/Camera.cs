// Stand-in for UnityEngine's Camera (Unity engine): an orthographic camera looking along +z on the 1080 x 1920
// screen; screen <-> world conversions are exact for its position (rotation is not taken into account).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 9.6f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this stub
        /// falls back to the first enabled camera it finds.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Engine.FindAll(typeof(Camera)))
                {
                    if (!c.enabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position; float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / pixelWidth * 2f - 1f) * w, c.y + (p.y / pixelHeight * 2f - 1f) * h, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position; float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * pixelWidth, ((p.y - c.y) / h + 1f) * 0.5f * pixelHeight, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            var o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0f));
            return new Ray(o, Vector3.forward);
        }
    }
}
