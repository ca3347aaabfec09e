// Stand-in for Unity's Mesh: vertices and indices kept, bounds computed from the vertices; nothing is uploaded.
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Indices = new int[0];
        [SerializeField] MeshTopology m_Topology;

        public Bounds bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public void MarkDynamic()
        {
        }

        /// <summary>
        /// The submesh argument is ignored: one index list is kept and each call replaces it, while
        /// Unity keeps indices per submesh.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            m_Indices = indices != null ? (int[])indices.Clone() : new int[0];
            m_Topology = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            bounds = b;
        }

        internal void CopyFrom(Mesh other)
        {
            m_Vertices = (Vector3[])other.m_Vertices.Clone();
            m_Indices = (int[])other.m_Indices.Clone();
            m_Topology = other.m_Topology;
            bounds = other.bounds;
        }
    }
}
