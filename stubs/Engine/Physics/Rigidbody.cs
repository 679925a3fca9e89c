// Stand-in for Unity's engine: Rigidbody, RigidbodyConstraints, ForceMode (a plain simulation step: gravity and velocity move the body).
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

        // The player loop's physics step (after FixedUpdate): a body that is not kinematic falls by gravity and moves by its
        // velocity; a fall stops on the top of a solid collider beneath (the only collision response).
        internal static void Step()
        {
            foreach (Rigidbody rb in FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * Time.deltaTime;
                Vector3 move = rb.velocity * Time.deltaTime;
                float fall;
                if (move.y < 0f && Landing(rb, move, out fall)) { move.y = fall; rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z); }
                rb.position += move;
            }
        }

        // The highest top of another solid collider under the body's own solid collider, between its bottom now (or up to 10 cm
        // above it: a body a little inside it, as a tilted one is, is pushed out on top) and after the move.
        static bool Landing(Rigidbody rb, Vector3 move, out float fall)
        {
            fall = 0f;
            Collider own = null;
            foreach (Collider c in rb.GetComponents<Collider>()) if (own == null && c.enabled && !c.isTrigger) own = c;
            if (own == null) return false;
            Bounds b = own.bounds;
            float best = float.NegativeInfinity;
            foreach (Collider c in Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore))
            {
                Transform t = c.transform;
                while (t != null && t != rb.transform) t = t.parent;
                Bounds o = c.bounds;
                if (t != null || o.max.y > b.min.y + 0.1f || o.max.y < b.min.y + move.y) continue;
                if (b.max.x + move.x < o.min.x || b.min.x + move.x > o.max.x || b.max.z + move.z < o.min.z || b.min.z + move.z > o.max.z) continue;
                if (o.max.y > best) best = o.max.y;
            }
            if (best == float.NegativeInfinity) return false;
            fall = best - b.min.y;
            return true;
        }
    }
}
