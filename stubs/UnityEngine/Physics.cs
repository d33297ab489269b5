// Stand-in for the engine: plain physics (gravity integration, world AABB overlaps, trigger and
// collision messages). No solver and no contact response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        Vector3 _velocity;
        public Vector3 velocity { get => _velocity; set => _velocity = value; }
        /// <summary>
        /// This is kept but never applied. InternalStep moves positions only, so bodies never
        /// rotate here, unlike in Unity.
        /// </summary>
        public Vector3 angularVelocity;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // The body on this object or its nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Physics.WorldBox(transform, center, size);
    }

    public class Collision
    {
        Collider _collider;
        internal Collision(Collider other) { _collider = other; }
        public Rigidbody rigidbody => _collider.attachedRigidbody;
        // As in the engine: the other body's object when it has one, else the other collider's.
        public GameObject gameObject { get { Rigidbody rb = rigidbody; return rb != null ? rb.gameObject : _collider.gameObject; } }
    }

    public class FixedJoint : Component
    {
        /// <summary>
        /// This is only stored. Nothing in this stub holds the two bodies together, unlike Unity's
        /// joint.
        /// </summary>
        public Rigidbody connectedBody;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(int, int)> s_ignored = new HashSet<(int, int)>();
        // Overlapping pairs (in collider creation order) -> whether the pair counts as a trigger pair.
        static readonly Dictionary<(Collider, Collider), bool> s_pairs = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) s_ignored.Add(key); else s_ignored.Remove(key);
        }

        // For EngineLoop.Reset: forget overlaps, ignored layer pairs and changed gravity.
        public static void InternalReset() { s_pairs.Clear(); s_ignored.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            s_ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        // World AABB of a local box (center, size) under the transform's position, rotation and lossy scale.
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 p = t.position, s = t.lossyScale;
            Quaternion r = t.rotation;
            Bounds b = new Bounds(p + r * Vector3.Scale(s, center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 k = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(p + r * Vector3.Scale(s, center + Vector3.Scale(k, size)));
            }
            return b;
        }

        static int Depth(Transform t) { int d = 0; for (t = t.parent; t != null; t = t.parent) d++; return d; }

        /// <summary>
        /// Only OnTriggerEnter, OnTriggerExit and OnCollisionEnter are ever sent. Unity also sends
        /// the Stay messages and OnCollisionExit.
        /// </summary>
        public static void InternalStep(float dt)
        {
            // Integrate free bodies in world space; parents are placed before their children so a
            // child body ends at its own integrated position.
            var moves = new List<(Rigidbody rb, Vector3 pos, int depth)>();
            foreach (Rigidbody rb in Object.HostAll<Rigidbody>().ToList())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                Vector3 v = rb.velocity;
                if (rb.useGravity) v += gravity * dt;
                v *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.velocity = v;
                moves.Add((rb, rb.transform.position + v * dt, Depth(rb.transform)));
            }
            foreach (var m in moves.OrderBy(m => m.depth)) m.rb.transform.position = m.pos;

            var cols = Object.HostAll<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var bounds = cols.Select(c => c.bounds).ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            var events = new List<(Collider a, Collider b, string msg)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    if (bodies[i] != null && (object)bodies[i] == bodies[j]) continue; // one compound body
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    var key = (a, b);
                    if (s_pairs.TryGetValue(key, out bool trig)) { now[key] = trig; continue; }
                    // A trigger pair fires here even when neither collider has a Rigidbody. Unity
                    // sends trigger messages only when at least one side has one.
                    trig = a.isTrigger || b.isTrigger;
                    now[key] = trig;
                    if (trig) events.Add((a, b, "OnTriggerEnter"));
                    else if (IsDynamic(bodies[i]) || IsDynamic(bodies[j])) events.Add((a, b, "OnCollisionEnter"));
                }
            // Pairs that stopped overlapping while both stay enabled and active get their exit;
            // disabled, deactivated or destroyed colliders drop their pairs silently.
            var live = new HashSet<Collider>(cols, new RefComparer<Collider>());
            foreach (var kv in s_pairs)
                if (kv.Value && !now.ContainsKey(kv.Key) && live.Contains(kv.Key.Item1) && live.Contains(kv.Key.Item2))
                    events.Add((kv.Key.Item1, kv.Key.Item2, "OnTriggerExit"));
            s_pairs.Clear();
            foreach (var kv in now) s_pairs[kv.Key] = kv.Value;

            foreach (var e in events)
            {
                Send(e.a, e.b, e.msg);
                Send(e.b, e.a, e.msg);
            }
        }

        static bool IsDynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        // Sends to the collider's object and, for a compound, to its body's object too.
        static void Send(Collider self, Collider other, string msg)
        {
            if (self == null || other == null) return;
            object arg = msg == "OnCollisionEnter" ? new Collision(other) : (object)other;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject != null) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        class RefComparer<T> : IEqualityComparer<T> where T : class
        {
            public bool Equals(T a, T b) => ReferenceEquals(a, b);
            public int GetHashCode(T o) => RuntimeHelpers.GetHashCode(o);
        }

        class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }
    }
}
