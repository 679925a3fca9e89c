// Stand-in for Unity's engine: Physics queries, RaycastHit and QueryTriggerInteraction (rays and sweeps tested against collider bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// This stub always gives the collider's transform, while Unity gives the transform of the
        /// hit collider's attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static partial class Physics
    {
        public const int AllLayers = ~0;
        const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast"
        const float Inf = float.PositiveInfinity;
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Rays. A ray that starts inside a collider does not hit it, as in Unity.
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return First(Cast(origin, Vector3.zero, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // This stub sorts the hits nearest first, while Unity's RaycastAll returns them in no
            // set order.
            return Cast(origin, Vector3.zero, direction, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }

        // Sweeps. SphereCast skips colliders the sphere already overlaps; the *All / NonAlloc forms report
        // them at distance 0 with point zero and the normal against the sweep, as Unity does.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // This stub sweeps the sphere as a cube of half size radius. Unlike Unity's true
            // sphere, it can hit things near the cube's corners that a sphere would pass by.
            return First(Cast(origin, Cube(radius), direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            RaycastHit hit;
            return SphereCast(ray.origin, radius, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return Cast(origin, Cube(radius), direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return Fill(Cast(origin, Cube(radius), direction, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // This stub sweeps the capsule as the axis-aligned box around both end spheres, which
            // is bulkier than Unity's capsule shape.
            Vector3 half = Abs(point2 - point1) * 0.5f + Cube(radius);
            return Cast((point1 + point2) * 0.5f, half, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // This stub sweeps the turned box as its axis-aligned outer box. Hits and normals
            // therefore follow the world axes, not the faces of the box as in Unity.
            return Cast(center, Rotated(orientation, halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        // Overlaps.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            // This stub tests the sphere against each collider's bounds box, not its real shape as
            // Unity does. A sphere near the box corner of a round collider still counts.
            return Colliders(layerMask, queryTriggerInteraction).Where(c => SqrDistance(c.bounds, position) <= radius * radius).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            return Fill(OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results);
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        {
            Vector3 e = Rotated(orientation, halfExtents);
            Vector3 lo = center - e, hi = center + e;
            return Fill(Colliders(layerMask, queryTriggerInteraction).Where(c =>
            {
                Vector3 mn = c.bounds.min, mx = c.bounds.max;
                return mn.x <= hi.x && mx.x >= lo.x && mn.y <= hi.y && mx.y >= lo.y && mn.z <= hi.z && mx.z >= lo.z;
            }), results);
        }

        // The enabled colliders on active objects that the layer mask and the trigger rule let through
        // (UseGlobal hits triggers, Unity's default).
        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
                yield return c;
            }
        }

        // Sweeps a box of half size `half` (zero for a ray) from origin along direction; nearest hit first.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 half, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool reportOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return hits;
            foreach (Collider c in Colliders(layerMask, q))
            {
                Bounds b = c.bounds;
                float t;
                Vector3 n;
                if (!Enter(origin, dir, b.min - half, b.max + half, out t, out n)) continue;
                if (t < 0f)
                {
                    if (!reportOverlaps) continue;
                    hits.Add(new RaycastHit { m_Collider = c, point = Vector3.zero, normal = -dir, distance = 0f });
                    continue;
                }
                if (t > maxDistance) continue;
                Vector3 at = origin + dir * t;
                // This stub gives as the point the bounds-box point nearest the swept centre at
                // contact, and as the normal a world-axis face normal. Unity gives the contact
                // point and normal on the collider surface.
                hits.Add(new RaycastHit { m_Collider = c, point = Closest(b, at), normal = n, distance = t });
            }
            hits.Sort((a, z) => a.distance.CompareTo(z.distance));
            return hits;
        }

        // Slab test of a ray against a box: t is the entry distance (negative when the origin is inside), n the entry face normal.
        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 n)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0f;
            n = -d;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), lo = At(min, i), hi = At(max, i);
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di, side = -1f;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; side = 1f; }
                if (t1 > near) { near = t1; n = Axis(i, side); }
                if (t2 < far) far = t2;
                if (near > far || far < 0f) return false;
            }
            t = near;
            return true;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        static int Fill<T>(IEnumerable<T> found, T[] results)
        {
            int n = 0;
            foreach (T item in found)
            {
                if (n >= results.Length) break;
                results[n++] = item;
            }
            return n;
        }

        static float SqrDistance(Bounds b, Vector3 p) { return (Closest(b, p) - p).sqrMagnitude; }

        static Vector3 Closest(Bounds b, Vector3 p)
        {
            Vector3 mn = b.min, mx = b.max;
            return new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
        }

        // Half size of the axis-aligned box around a box of half size e turned by r.
        internal static Vector3 Rotated(Quaternion r, Vector3 e)
        {
            return Abs(r * new Vector3(e.x, 0f, 0f)) + Abs(r * new Vector3(0f, e.y, 0f)) + Abs(r * new Vector3(0f, 0f, e.z));
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
        static Vector3 Cube(float r) { return new Vector3(r, r, r); }
        static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Axis(int i, float s) { return i == 0 ? new Vector3(s, 0f, 0f) : i == 1 ? new Vector3(0f, s, 0f) : new Vector3(0f, 0f, s); }
    }
}
