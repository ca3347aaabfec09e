// Stand-in for Unity's Physics: queries tested against collider bounds (ray/sphere/box vs AABB); trigger and collision messages from bound overlaps each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// <summary>
    /// Unlike Unity's RaycastHit, only point, normal, distance and collider exist; there is no
    /// transform, rigidbody, triangleIndex or texture coordinate.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    /// <summary>
    /// Unlike Unity's Collision, only collider, gameObject and contacts exist: there is no
    /// relativeVelocity, impulse, rigidbody or transform.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
        static readonly bool[,] s_ignoredLayers = new bool[32, 32];
        static List<Contact> s_previous = new List<Contact>();

        struct Contact
        {
            public Collider a, b;
            public bool trigger;
            public long key;
        }

        // ---------------- raycasts ----------------

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Cast(start, d, 0f, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        // A sphere of the radius (0 for a ray) swept along the direction against every collider's bounds grown by the
        // radius; colliders the shape starts inside are not hit, as in Unity. The nearest hit wins.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float len = direction.magnitude;
            if (len < 1e-6f) return false;
            Vector3 dir = direction / len;
            float best = float.PositiveInfinity;
            foreach (Collider c in Candidates(layerMask, q))
            {
                Bounds b = c.ComputeBounds();
                if (b.SqrDistance(origin) <= radius * radius) continue;
                Bounds grown = b;
                grown.Expand(2f * radius);
                float t;
                if (!grown.IntersectRay(new Ray(origin, dir), out t) || t < 0f || t > maxDistance || t >= best) continue;
                best = t;
                Vector3 centerAtHit = origin + dir * t;
                Vector3 point = b.ClosestPoint(centerAtHit);
                Vector3 normal = radius > 0f ? (centerAtHit - point).normalized : FaceNormal(grown, centerAtHit);
                if (normal == Vector3.zero) normal = -dir;
                hitInfo = new RaycastHit { point = radius > 0f ? point : centerAtHit, normal = normal, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        // The outward normal of the box face nearest to a point on its surface.
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 rel = p - b.center, e = b.extents;
            int axis = 0;
            float bestGap = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(e[i] - Mathf.Abs(rel[i]));
                if (gap < bestGap) { bestGap = gap; axis = i; }
            }
            Vector3 n = Vector3.zero;
            n[axis] = rel[axis] >= 0f ? 1f : -1f;
            return n;
        }

        // ---------------- overlaps ----------------

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphereList(position, radius, layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapSphereList(position, radius, layerMask, queryTriggerInteraction), results);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphereList(position, radius, layerMask, queryTriggerInteraction).Count > 0;
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapBoxList(center, halfExtents, orientation, layerMask, queryTriggerInteraction), results);
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapBoxList(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Count > 0;
        }

        static List<Collider> OverlapSphereList(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.ComputeBounds().SqrDistance(position) <= radius * radius) found.Add(c);
            }
            // Unlike Unity, which promises no order for overlap results, this stub sorts them
            // nearest first by the squared distance from the query point to each collider's
            // bounds. Colliders containing the point all get key 0 and keep their discovery order,
            // so callers of OverlapSphere and OverlapSphereNonAlloc here get a nearest-first array
            // that Unity does not guarantee.
            return SortByDistance(found, position);
        }

        // The oriented box is tested by its world AABB.
        static List<Collider> OverlapBoxList(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) orientation = Quaternion.identity;
            Bounds box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? halfExtents.x : -halfExtents.x, (i & 2) != 0 ? halfExtents.y : -halfExtents.y, (i & 4) != 0 ? halfExtents.z : -halfExtents.z);
                box.Encapsulate(center + orientation * corner);
            }
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.ComputeBounds().Intersects(box)) found.Add(c);
            }
            return SortByDistance(found, center);
        }

        static List<Collider> SortByDistance(List<Collider> list, Vector3 from)
        {
            float[] keys = new float[list.Count];
            for (int i = 0; i < list.Count; i++) keys[i] = list[i].ComputeBounds().SqrDistance(from);
            Collider[] items = list.ToArray();
            int[] order = new int[items.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (x, y) => keys[x] != keys[y] ? keys[x].CompareTo(keys[y]) : x.CompareTo(y));
            List<Collider> sorted = new List<Collider>(items.Length);
            foreach (int i in order) sorted.Add(items[i]);
            return sorted;
        }

        static int Fill(List<Collider> found, Collider[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        // Enabled colliders of active objects whose layer is in the mask; triggers unless the query ignores them.
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // UseGlobal is handled like Collide here: triggers are always kept. Unity instead
                // reads its global queriesHitTriggers setting for UseGlobal, which this stub does
                // not have.
                if (c.isTrigger && q == QueryTriggerInteraction.Ignore) continue;
                yield return c;
            }
        }

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Object.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.IsLive()) list.Add(c);
                }
            }
            return list;
        }

        // ---------------- collision filtering ----------------

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            long key = PairKey(collider1, collider2);
            if (ignore) s_ignoredPairs.Add(key);
            else s_ignoredPairs.Remove(key);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            s_ignoredLayers[layer1, layer2] = ignore;
            s_ignoredLayers[layer2, layer1] = ignore;
        }

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        // Clears the pair memory and the ignore tables (engine reset).
        internal static void ResetState()
        {
            s_ignoredPairs.Clear();
            Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
            s_previous = new List<Contact>();
        }

        // ---------------- messages ----------------

        // Once per fixed step: pairs of overlapping live colliders where one side has a Rigidbody get
        // OnTrigger* (either side a trigger) or OnCollision* (both solid, one body non-kinematic) Enter/Stay/Exit.
        // A pair that ends because a collider was disabled or its object deactivated gets its Exit; one whose
        // collider was destroyed gets none.
        internal static void EngineFixedStep()
        {
            List<Collider> live = LiveColliders();
            int n = live.Count;
            Bounds[] bounds = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                bounds[i] = live[i].ComputeBounds();
                bodies[i] = live[i].attachedRigidbody;
            }

            List<Contact> current = new List<Contact>();
            HashSet<long> currentKeys = new HashSet<long>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    Collider a = live[i], b = live[j];
                    if (s_ignoredLayers[a.gameObject.layer, b.gameObject.layer]) continue;
                    long key = PairKey(a, b);
                    if (s_ignoredPairs.Contains(key) || !bounds[i].Intersects(bounds[j])) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
                    current.Add(new Contact { a = a, b = b, trigger = trigger, key = key });
                    currentKeys.Add(key);
                }
            }

            List<Contact> previous = s_previous;
            HashSet<long> previousKeys = new HashSet<long>();
            foreach (Contact c in previous) previousKeys.Add(c.key);
            s_previous = current;

            foreach (Contact c in previous)
            {
                if (currentKeys.Contains(c.key) || c.a == null || c.b == null) continue;
                Dispatch(c, c.trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            foreach (Contact c in current)
            {
                if (c.a == null || c.b == null) continue;
                bool stay = previousKeys.Contains(c.key);
                if (c.trigger) Dispatch(c, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else Dispatch(c, stay ? "OnCollisionStay" : "OnCollisionEnter");
            }
        }

        static void Dispatch(Contact c, string message)
        {
            Send(c.a, c.b, c.trigger, message);
            Send(c.b, c.a, c.trigger, message);
        }

        // To the collider's object and, when different, to its Rigidbody's object.
        static void Send(Collider self, Collider other, bool trigger, string message)
        {
            if (self == null || other == null) return;
            object arg = trigger ? (object)other : MakeCollision(self, other);
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && self != null && other != null)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // One contact at the middle of the overlap; its normal is the axis of least penetration, pointing from the
        // other collider toward this one.
        static Collision MakeCollision(Collider self, Collider other)
        {
            Bounds a = self.ComputeBounds(), b = other.ComputeBounds();
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            Vector3 delta = a.center - b.center;
            int axis = 0;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float depth = hi[i] - lo[i];
                if (depth < least) { least = depth; axis = i; }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = delta[axis] >= 0f ? 1f : -1f;
            ContactPoint cp = new ContactPoint { point = (lo + hi) * 0.5f, normal = normal, thisCollider = self, otherCollider = other };
            return new Collision { collider = other, contacts = new[] { cp } };
        }
    }
}
