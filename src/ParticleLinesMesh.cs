/*
 * Builds a flat ribbon mesh along path corners and uses its edges as a particle system's emission
 * shape. UpdateLine makes two vertices per corner, fills the triangle indices and uploads both to
 * a dynamic mesh. Apply sets the mesh edge shape, enables the component and schedules EndLine
 * after one main duration of the system.
 */
using UnityEngine;

public class ParticleLinesMesh : ParticleLines
{

    public float lineWidth;
    public int maxVertices;

    private Mesh mesh;
    private int vertexCount;
    private Vector3[] vertices;
    private int[] indices;

    void Awake()
    {
        mesh = new Mesh();
        // Two vertices per corner, one on each side of the path, and six indices (two triangles)
        // per segment.
        vertices = new Vector3[2 * maxVertices]; // 2 * maxVertices
        indices = new int[6 * maxVertices];     // 6 * maxVertices
        mesh.name = "Line";
        mesh.MarkDynamic();
    }

    public override void UpdateLine(Vector3[] corners, float pathLen)
    {
        GenerateVertices(corners, pathLen);
        FillIndices();
        mesh.vertices = vertices;
        mesh.SetIndices(indices, MeshTopology.Triangles, 0, true);
    }

    public override void Apply(ParticleSystem particleSystem)
    {
        var shapeModule = particleSystem.shape;
        shapeModule.mesh = mesh;
        shapeModule.shapeType = ParticleSystemShapeType.Mesh;
        shapeModule.meshShapeType = ParticleSystemMeshShapeType.Edge;
        // The line shows for one cycle of the system; AriannaFinder waits while this is enabled.
        enabled = vertexCount > 1;
        Invoke("EndLine", particleSystem.main.duration);
    }

    void EndLine()
    {
        enabled = false;
    }

    void GenerateVertices(Vector3[] corners, float pathLen)
    {
        vertexCount = 0;
        if (corners.Length > 0)
        {
            float totalLength = 0.0f;
            Vector3 rotation = Vector3.zero;
            Vector3 v1;
            int cornersLen = Mathf.Min(maxVertices, corners.Length);
            // The last corner has no next segment, so it keeps the side direction of the segment
            // before it.
            int cornerIndex = corners.Length - 1;
            int i = 0;
            int j = 0;
            // Emits only corners whose distance along the path is below pathLen. With segments of
            // 3 and 4 and pathLen 5, corners 0 and 1 are emitted and the loop stops before corner
            // 2.
            while (i < cornersLen && totalLength < pathLen)
            {
                if (i < cornerIndex)
                {
                    Vector3 direction = corners[i + 1] - corners[i];
                    totalLength += direction.magnitude;
                    // Crossing with up gives a horizontal vector perpendicular to the segment;
                    // adding the previous one gives a combined side direction at inner corners.
                    Vector3 r = Vector3.Cross(direction, Vector3.up);
                    v1 = r + rotation;
                    rotation = r;
                }
                else
                    v1 = rotation; // Keep same rotation like last corner showed
                // Calculate line vertices
                float v1len = v1.magnitude;
                // Create line vertices
                vertices[j] = corners[i] - v1 * lineWidth / v1len;
                // With the line above, places the corner's two vertices lineWidth to either side
                // along normalized v1, so the ribbon is 2*lineWidth wide.
                vertices[j + 1] = corners[i] + v1 * lineWidth / v1len;
                vertexCount++;
                i++;
                j += 2;
            }
        }
    }

    void FillIndices()
    {
        int i = 0;
        int repeat = 0;
        // Per segment, vertices j and j+1 belong to one corner and j+2 and j+3 to the next.
        // Triangles (j,j+1,j+3) and (j+3,j+1,j+2) cover the quad, so 3 corners give 12 indices.
        for (int j = 0; j < 2 * (vertexCount - 1); j += 2)
        {
            indices[i + 0] = j + 0;
            indices[i + 1] = j + 1;
            indices[i + 2] = j + 3;
            indices[i + 3] = j + 3;
            indices[i + 4] = j + 1;
            indices[i + 5] = j + 2;

            i += 6;
        }
        // Unused slots point at vertex 0, making zero-area triangles, so the fixed-size index
        // array can be sent whole.
        for (int k = i; k < indices.Length; k++)
            indices[k] = repeat;
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i < vertexCount * 2; i++)
            Gizmos.DrawCube(vertices[i], Vector3.one * 0.1f);
    }
}
