// Stand-in for Unity's engine: CharacterController (moves its transform, stands on the collider tops beneath it).
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        const float Skin = 0.01f;
        Vector3 m_Center = Vector3.zero;
        float m_Radius = 0.5f;

        public float height { get; set; } = 2f;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public override Bounds bounds { get { return WorldBox(m_Center, CapsuleCollider.CapsuleHalf(m_Radius, height, 1)); } }

        // Moves by motion; a downward move stops on the top of the highest solid collider that was below the
        // controller's bottom and lies under it, which makes it grounded.
        public void Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            Vector3 from = transform.position, to = from + motion;
            Bounds b = bounds;
            float bottom = b.min.y - from.y;
            bool grounded = false;
            if (motion.y <= 0f)
            {
                float best = float.NegativeInfinity;
                foreach (Collider c in Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore))
                {
                    if (Under(c.transform)) continue;
                    Bounds o = c.bounds;
                    float top = o.max.y;
                    if (top > b.min.y + Skin || top < to.y + bottom - Skin) continue;
                    if (to.x + b.extents.x < o.min.x || to.x - b.extents.x > o.max.x || to.z + b.extents.z < o.min.z || to.z - b.extents.z > o.max.z) continue;
                    if (top > best) best = top;
                }
                if (best > float.NegativeInfinity)
                {
                    grounded = true;
                    if (to.y + bottom < best) to.y = best - bottom;
                }
            }
            isGrounded = grounded;
            transform.position = to;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
        }

        bool Under(Transform t)
        {
            for (; t != null; t = t.parent) if (t == transform) return true;
            return false;
        }
    }
}
