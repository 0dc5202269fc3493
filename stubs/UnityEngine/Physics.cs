// Stand-in for Unity's physics: box and sphere colliders as world-space boxes and spheres, Rigidbody
// velocity moving the body each fixed step, trigger contacts (OnTriggerEnter once per contact), and the
// OverlapBox, OverlapSphere and SphereCast queries with layer masks.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool isEnabled = true;
        public bool isTrigger;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal bool Live { get { return isEnabled && !destroyed && owner.activeInHierarchy && owner.InScene; } }
        /// <summary>World bounds: the box's axis-aligned extent, or the sphere.</summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
        internal virtual bool Sphere(out Vector3 center, out float radius) { center = transform.position; radius = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Unity tests the rotated box itself; here a rotated box becomes the axis-aligned box
        /// around it, so overlaps and casts can find it where Unity would not.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
            Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            min = c - e; max = c + e;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool Sphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return true;
        }
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c; float r; Sphere(out c, out r);
            min = c - Vector3.one * r; max = c + Vector3.one * r;
        }
    }

    /// <summary>
    /// Unity's Rigidbody also has gravity, mass, forces and collision response; here only velocity
    /// moves the body, and isKinematic stops that.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void Reset() { contacts.Clear(); }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
                foreach (Component c in go.components)
                {
                    var col = c as Collider;
                    if (col != null && col.Live) list.Add(col);
                }
            return list;
        }

        /// <summary>One fixed step: bodies move by their velocity, then new trigger contacts send OnTriggerEnter.</summary>
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody>();
                // The move ignores solid colliders: bodies pass through each other here, where
                // Unity would stop them.
                if (rb != null && !rb.isKinematic && rb.velocity != Vector3.zero) go.transform.position += rb.velocity * dt;
            }
            List<Collider> cols = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            var entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (!Overlap(a, b)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    if (!contacts.Contains(pair)) entered.Add(pair);
                }
            // Only entry is tracked: OnTriggerStay, OnTriggerExit and OnCollisionEnter, which
            // Unity sends, are never sent here.
            contacts = now;
            foreach (var pair in entered)
            {
                Notify(pair.Key, pair.Value);
                Notify(pair.Value, pair.Key);
            }
        }

        static void Notify(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            Engine.SendToObject(self.gameObject, "OnTriggerEnter", other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.SendToObject(rb.gameObject, "OnTriggerEnter", other);
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, cb; float ra, rb;
            bool sa = a.Sphere(out ca, out ra), sb = b.Sphere(out cb, out rb);
            if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            Vector3 min, max;
            if (sa) { b.Bounds(out min, out max); return SphereBox(ca, ra, min, max); }
            if (sb) { a.Bounds(out min, out max); return SphereBox(cb, rb, min, max); }
            Vector3 min2, max2;
            a.Bounds(out min, out max); b.Bounds(out min2, out max2);
            return BoxBox(min, max, min2, max2);
        }

        static bool BoxBox(Vector3 min, Vector3 max, Vector3 min2, Vector3 max2)
        {
            return min.x <= max2.x && max.x >= min2.x && min.y <= max2.y && max.y >= min2.y && min.z <= max2.z && max.z >= min2.z;
        }

        static bool SphereBox(Vector3 c, float r, Vector3 min, Vector3 max)
        {
            Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            return (p - c).sqrMagnitude <= r * r;
        }

        static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            // The oriented query box is widened to its axis-aligned hull, unlike Unity, which
            // tests the rotated box.
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0, 0), ay = orientation * new Vector3(0, halfExtents.y, 0), az = orientation * new Vector3(0, 0, halfExtents.z);
            Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            Vector3 min = center - e, max = center + e;
            return Colliders().Where(c =>
            {
                if (!InMask(c, layerMask)) return false;
                Vector3 cc; float r;
                if (c.Sphere(out cc, out r)) return SphereBox(cc, r, min, max);
                Vector3 bmin, bmax; c.Bounds(out bmin, out bmax);
                return BoxBox(min, max, bmin, bmax);
            }).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders().Where(c =>
            {
                if (!InMask(c, layerMask)) return false;
                Vector3 cc; float r;
                if (c.Sphere(out cc, out r)) return (cc - position).sqrMagnitude <= (r + radius) * (r + radius);
                Vector3 bmin, bmax; c.Bounds(out bmin, out bmax);
                return SphereBox(position, radius, bmin, bmax);
            }).ToArray();
        }

        /// <summary>Sweeps a sphere; colliders it already overlaps at the origin are not hit, as in Unity.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                if (!InMask(c, layerMask)) continue;
                float t;
                Vector3 cc; float r;
                if (c.Sphere(out cc, out r)) t = RaySphere(origin, dir, cc, r + radius);
                else
                {
                    Vector3 bmin, bmax; c.Bounds(out bmin, out bmax);
                    // The box grown by the radius on every axis also counts corner regions that a
                    // real swept sphere would miss, so casts may hit earlier than in Unity.
                    t = RayBox(origin, dir, bmin - Vector3.one * radius, bmax + Vector3.one * radius);
                }
                if (t > 0f && t <= maxDistance && t < best)
                {
                    best = t;
                    // Unity reports the contact point on the collider and its surface normal; here
                    // point is the sphere's centre at impact and normal is always the reverse of
                    // the cast direction.
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = -dir };
                }
            }
            return best < float.MaxValue;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r;
            if (q <= 0f) return -1f;
            float disc = b * b - q;
            if (disc < 0f) return -1f;
            return -b - Mathf.Sqrt(disc);
        }

        static float RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
        {
            float tmin = float.MinValue, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return -1f;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            return tmin;
        }
    }
}
