// Stand-in for Unity's engine: Rigidbody, RigidbodyConstraints, ForceMode (keeps its state; no simulation step).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, VelocityChange = 2 }

    public enum RigidbodyConstraints { FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // Force changes the velocity by force / mass over the frame time; VelocityChange adds it as is.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.VelocityChange ? force : force / mass * Time.deltaTime;
        }
    }
}
