// Stand-in for Unity's engine: Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider (shape kept, world bounds from the transform).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The world axis-aligned box around the shape: a unit box unless the shape says otherwise.
        public virtual Bounds bounds { get { return WorldBox(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f)); } }

        // World box of a local box (centre c, half size e) under this transform's position, rotation and scale.
        internal Bounds WorldBox(Vector3 c, Vector3 e)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 centre = t.position + t.rotation * new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
            Vector3 half = Physics.Rotated(t.rotation, Physics.Abs(new Vector3(e.x * s.x, e.y * s.y, e.z * s.z)));
            return new Bounds(centre, half * 2f);
        }
    }

    // Host-facing centre and size (Unity's own fields): shape a box in the scene table.
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds { get { return WorldBox(center, size * 0.5f); } }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Physics.Abs(transform.lossyScale);
                float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
                return new Bounds(transform.position, new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1; // 0 = X, 1 = Y, 2 = Z

        public override Bounds bounds { get { return WorldBox(center, CapsuleHalf(radius, height, direction)); } }

        internal static Vector3 CapsuleHalf(float radius, float height, int direction)
        {
            float along = Math.Max(height * 0.5f, radius);
            return direction == 0 ? new Vector3(along, radius, radius) : direction == 2 ? new Vector3(radius, radius, along) : new Vector3(radius, along, radius);
        }
    }

    // No mesh data here: a unit box under the transform.
    public class MeshCollider : Collider { }
}
