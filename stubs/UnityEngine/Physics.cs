// Stand-in of the Unity engine's physics: sphere colliders, Physics.Raycast and the trigger
// messages OnTriggerEnter, OnTriggerStay and OnTriggerExit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A sphere: radius times the largest world scale, around the object's position.</summary>
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
        public bool isTrigger;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        private static List<Collider> Active()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
        }

        /// <summary>The nearest hit within distance, leaving out any collider that holds the ray's start.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (var c in Active())
            {
                Vector3 toCentre = c.transform.position - origin;
                float r = c.WorldRadius, along = Vector3.Dot(toCentre, d);
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                if (toCentre.magnitude < r || missSquared > r * r) continue;
                float t = along - Mathf.Sqrt(r * r - missSquared);
                if (t >= 0 && t <= distance && t < hit.distance)
                    hit = new RaycastHit { collider = c, point = origin + d * t, distance = t };
            }
            return hit.collider != null;
        }

        /// <summary>Sends the frame's trigger messages to both objects of each pair where one is a trigger.</summary>
        internal static void Step()
        {
            var colliders = Active();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // No Rigidbody is needed for these messages here, while Unity sends trigger
                    // messages only when at least one of the two objects has one.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject
                        && (a.transform.position - b.transform.position).magnitude < a.WorldRadius + b.WorldRadius)
                        now.Add((a, b));
                }
            foreach (var pair in overlaps.Where(p => !now.Contains(p)).ToList())
                if (pair.Item1 != null && pair.Item2 != null) Both(pair, "OnTriggerExit");
            foreach (var pair in now)
            {
                if (!overlaps.Contains(pair)) Both(pair, "OnTriggerEnter");
                else Both(pair, "OnTriggerStay");
            }
            overlaps = now;
        }

        private static void Both((Collider, Collider) pair, string message)
        {
            foreach (var b in pair.Item1.GetComponents<MonoBehaviour>()) Engine.Send(b, message, pair.Item2);
            foreach (var b in pair.Item2.GetComponents<MonoBehaviour>()) Engine.Send(b, message, pair.Item1);
        }
    }
}
