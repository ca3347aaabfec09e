// Stand-in for Unity's Renderer family and MeshFilter: materials (instanced on .material), property blocks and world bounds from the mesh and transform; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [System.NonSerialized] readonly PropertyTable m_Block = new PropertyTable();

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // Reading gives this renderer its own copy of a material it shares, as Unity does.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instanced(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instanced(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Instanced(int index)
        {
            Material shared = m_Materials[index];
            if (shared == null || shared.owner == this) return shared;
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            copy.owner = this;
            m_Materials[index] = copy;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) m_Block.Clear();
            else m_Block.CopyFrom(properties.properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.properties.CopyFrom(m_Block);
        }

        internal virtual Mesh BoundsMesh { get { return null; } }

        // The local mesh bounds carried to world space by the transform; a point at the position without a mesh.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds local = mesh.bounds;
                Vector3 min = local.min, max = local.max;
                Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        internal override Mesh BoundsMesh { get { return sharedMesh; } }

        // No skinning here: the baked pose is the bind pose of the shared mesh.
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
        }
    }

    /// <summary>
    /// Empty here, unlike Unity's SpriteRenderer, which has sprite, color and flip members. With no
    /// BoundsMesh override, its bounds is a zero-size point at the transform position rather than
    /// the sprite's area.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
    }

    /// <summary>
    /// Empty here: Unity's TrailRenderer has time, width and Clear members that this stub lacks.
    /// </summary>
    public class TrailRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// Only sharedMesh exists here: unlike Unity's MeshFilter, there is no mesh property that
        /// makes an instance copy.
        /// </summary>
        public Mesh sharedMesh;
    }
}
