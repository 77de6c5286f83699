// Stand-in for UnityEngine's Rigidbody (Unity engine): no simulation; AddForce adds to the
// recorded velocity (unit mass; an impulse at once, a force over one 1/60 s frame).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Impulse ? force : force / 60f; }
    }
}
