// Stand-in for Unity's engine: trigger messages (OnTriggerEnter/Stay/Exit) from overlapping collider bounds, after FixedUpdate.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        // A trigger and another collider whose bounds overlap, one of them with a Rigidbody or CharacterController (as
        // Unity asks), get OnTriggerEnter when they start to, OnTriggerStay while they do and OnTriggerExit when they
        // stop; each object's components get the message with the other collider.
        internal static void SendTriggerMessages()
        {
            Collider[] all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider t in all.Where(c => c.isTrigger))
                foreach (Collider o in all)
                    if (o.gameObject != t.gameObject && !(o.isTrigger && o.GetInstanceID() < t.GetInstanceID())
                        && (HasBody(t) || HasBody(o)) && Overlap(t.bounds, o.bounds))
                        now.Add((t, o));
            foreach (var pair in now) Send(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Touching.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null).ToArray()) Send(pair, "OnTriggerExit");
            s_Touching = now;
        }

        static bool HasBody(Collider c)
        {
            return c is CharacterController || c.GetComponentInParent<Rigidbody>() != null;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }

        static void Send((Collider, Collider) pair, string message)
        {
            if (pair.Item1.gameObject.activeInHierarchy) pair.Item1.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item2 != null && pair.Item2.gameObject.activeInHierarchy) pair.Item2.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        static void Reset() { s_Touching.Clear(); }
    }
}
