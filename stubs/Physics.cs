// Stand-in for Unity's physics (Rigidbody, BoxCollider, CapsuleCollider, Collision): in each fixed step it moves
// the rigidbodies by their velocity (with drag, no gravity: the ground is the map), then sends OnCollisionEnter
// between the solid colliders of two rigidbodies and OnTriggerEnter/OnTriggerExit for triggers, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Step moves the non-kinematic rigidbodies, tests every pair of enabled colliders that
    /// belong to different rigidbodies or to one rigidbody and a static collider, and compares the
    /// touching pairs with the last step's to send enter and exit messages; Reset clears that
    /// remembered set. ForceMode has only Force and Impulse here, while Unity also has Acceleration
    /// and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.deltaTime / mass;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        // the shape as points with a radius (a box is its world box, radius -1)
        internal abstract Vector3[] Points(out float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3[] Points(out float radius)
        {
            radius = -1;
            Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                var p = transform.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new[] { min, max };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;

        internal override Vector3[] Points(out float r)
        {
            var s = transform.lossyScale;
            var axis = direction == 0 ? new Vector3(1, 0, 0) : direction == 1 ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
            float across = direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            r = radius * across;
            float half = Math.Max(0, height / 2 - radius);
            var points = new Vector3[5];
            for (int i = 0; i < 5; i++)
            {
                // A capsule is five points spaced along its axis, each with the radius, so its
                // overlap is approximate, unlike Unity's exact capsule.
                points[i] = transform.TransformPoint(center + axis * (half * (i / 2f - 1)));
            }
            return points;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            var all = Engine.All().ToList();
            foreach (var rb in all.Select(g => g.GetComponent<Rigidbody>()).Where(rb => rb != null && !rb.isKinematic))
            {
                rb.velocity = rb.velocity * Math.Max(0, 1 - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }
            var colliders = all.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j])
                    {
                        continue;
                    }
                    var pair = colliders[i].id < colliders[j].id ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]);
                    if (Overlap(pair.Item1, pair.Item2, out var point))
                    {
                        now.Add(pair);
                        if (!touching.Contains(pair))
                        {
                            entered.Add((pair.Item1, pair.Item2, point));
                        }
                    }
                }
            }
            var left = touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToList();
            touching = now;
            foreach (var (a, b, point) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Message(a, "OnTriggerEnter", b);
                    Message(b, "OnTriggerEnter", a);
                }
                else if (a.attachedRigidbody != null && b.attachedRigidbody != null)
                {
                    // Collision messages go only when both colliders have a rigidbody; in Unity a
                    // rigidbody hitting a static collider also raises OnCollisionEnter on both
                    // objects.
                    Message(a, "OnCollisionEnter", new Collision { gameObject = b.attachedRigidbody.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                    Message(b, "OnCollisionEnter", new Collision { gameObject = a.attachedRigidbody.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                }
            }
            foreach (var (a, b) in left.Where(p => p.Item1.isTrigger || p.Item2.isTrigger))
            {
                Message(a, "OnTriggerExit", b);
                Message(b, "OnTriggerExit", a);
            }
        }

        // to the scripts on the collider's object and on its rigidbody's object
        static void Message(Collider c, string name, object arg)
        {
            var targets = new List<GameObject> { c.gameObject };
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
            {
                targets.Add(rb.gameObject);
            }
            foreach (var g in targets)
            {
                foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    // Scripts whose isOn is false are skipped here, while Unity sends collision
                    // and trigger messages to disabled MonoBehaviours as well.
                    if (m.isOn)
                    {
                        Engine.Send(m, name, arg);
                    }
                }
            }
        }

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max) => Vector3.Min(Vector3.Max(p, min), max);

        static bool Overlap(Collider a, Collider b, out Vector3 point)
        {
            var pa = a.Points(out float ra);
            var pb = b.Points(out float rb);
            point = Vector3.zero;
            if (ra < 0 && rb < 0)
            {
                // Two boxes are compared as the axis-aligned world bounds of their corners, so a
                // rotated box covers more space than in Unity, which tests the oriented box.
                return pa[0].x <= pb[1].x && pb[0].x <= pa[1].x && pa[0].y <= pb[1].y && pb[0].y <= pa[1].y && pa[0].z <= pb[1].z && pb[0].z <= pa[1].z;
            }
            if (ra < 0)
            {
                (pa, pb, ra, rb) = (pb, pa, rb, ra);
            }
            float best = float.MaxValue;
            foreach (var p in pa)
            {
                foreach (var q in rb < 0 ? new[] { Clamp(p, pb[0], pb[1]) } : pb)
                {
                    float d = (p - q).magnitude - ra - Math.Max(rb, 0);
                    if (d < best)
                    {
                        best = d;
                        point = Vector3.Lerp(p, q, ra / (ra + Math.Max(rb, 0) + 1e-6f));
                    }
                }
            }
            return best <= 0;
        }
    }
}
