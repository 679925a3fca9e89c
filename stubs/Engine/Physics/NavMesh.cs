// Stand-in for Unity's engine: UnityEngine.AI (NavMesh, NavMeshAgent, NavMeshHit); the walkable surface is the tops of the solid colliders, agents go straight to their destination.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // No baked navmesh: the walkable surface is the tops of the solid colliders. The hit is the point on the top nearest
        // the position, straight above or below it within maxDistance; none there, no hit.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float best = float.PositiveInfinity, top = 0f;
            foreach (Collider c in Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore))
            {
                Bounds b = c.bounds;
                float d = Mathf.Abs(b.max.y - sourcePosition.y);
                if (sourcePosition.x < b.min.x || sourcePosition.x > b.max.x || sourcePosition.z < b.min.z || sourcePosition.z > b.max.z || d > maxDistance || d >= best) continue;
                best = d;
                top = b.max.y;
            }
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, top, sourcePosition.z) };
            return best <= maxDistance;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        bool m_HasPath, m_Stopped;
        Vector3 m_Destination;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        // Placed on the (absent) mesh whenever it is active and enabled.
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void Stop() { m_Stopped = true; }
        public void Resume() { m_Stopped = false; }

        // Called by the player loop each frame: step toward the destination at speed, facing the way it goes.
        void Update()
        {
            if (!m_HasPath || m_Stopped) return;
            Vector3 pos = transform.position, to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= stoppingDistance || dist < 1e-4f) { m_HasPath = false; return; }
            transform.position = Vector3.MoveTowards(pos, m_Destination, speed * Time.deltaTime);
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
