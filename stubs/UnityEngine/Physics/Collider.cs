// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider and PhysicMaterial: shapes give world bounds from the transform; values kept.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Multiply = 1,
        Minimum = 2,
        Maximum = 3
    }

    /// <summary>
    /// Unlike Unity's PhysicMaterial, it has no bounciness or bounceCombine members.
    /// </summary>
    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f;
        public float dynamicFriction = 0.6f;
        public PhysicMaterialCombine frictionCombine;
    }

    public class Collider : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger { get; set; }

        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>
        /// Unlike Unity, reading this gives the shared PhysicMaterial itself, not an instance copy
        /// owned by this collider. Changing its friction through one collider therefore changes it
        /// for every collider that shares it.
        /// </summary>
        public PhysicMaterial material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        // The Rigidbody on this object or its nearest parent that has one.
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

        // World axis-aligned bounds of the shape; empty when the collider is disabled or inactive, as in Unity.
        public Bounds bounds
        {
            get { return IsLive() ? ComputeBounds() : new Bounds(); }
        }

        internal bool IsLive()
        {
            return this != null && m_enabled && gameObject.activeInHierarchy;
        }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // The AABB of a local box (center, size) carried through the transform.
        internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                b.Encapsulate(transform.TransformPoint(center + corner));
            }
            return b;
        }

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds()
        {
            return LocalBoxToWorld(center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds ComputeBounds()
        {
            Vector3 s = AbsScale(transform);
            float r = Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction { get; set; } = 1;

        internal override Bounds ComputeBounds()
        {
            Vector3 s = AbsScale(transform);
            int axis = Mathf.Clamp(direction, 0, 2);
            float axisScale = s[axis];
            float radialScale = Mathf.Max(s[(axis + 1) % 3], s[(axis + 2) % 3]);
            float r = Mathf.Abs(radius) * radialScale;
            float half = Mathf.Max(Mathf.Abs(height) * axisScale * 0.5f, r);
            Vector3 localAxis = Vector3.zero;
            localAxis[axis] = 1f;
            Vector3 worldAxis = (transform.rotation * localAxis).normalized * (half - r);
            Vector3 c = transform.TransformPoint(center);
            Bounds b = new Bounds(c + worldAxis, Vector3.one * (2f * r));
            b.Encapsulate(new Bounds(c - worldAxis, Vector3.one * (2f * r)));
            return b;
        }
    }
}
