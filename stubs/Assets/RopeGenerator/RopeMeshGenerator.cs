// Stand-in for WelnoLio's rope mesh generators: the abstract generator and the open cylinder of Sides faces.
using UnityEngine;

namespace WelnoLio.RopeGenerator.MeshGenerator
{
    public abstract class RopeMeshGenerator
    {
        // A mesh for one segment, from y = 0 down to y = -length.
        public abstract Mesh Generate(float length, float radius);
    }

    public class RopeMeshCylinderGenerator : RopeMeshGenerator
    {
        public int Sides = 6;

        public override Mesh Generate(float length, float radius)
        {
            int sides = Mathf.Max(3, Sides);
            Vector3[] vertices = new Vector3[sides * 2];
            int[] triangles = new int[sides * 6];
            for (int i = 0; i < sides; i++)
            {
                float angle = i * Mathf.PI * 2f / sides;
                Vector3 ring = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
                vertices[i] = ring;
                vertices[i + sides] = ring + new Vector3(0f, -length, 0f);

                int next = (i + 1) % sides;
                int t = i * 6;
                triangles[t] = i;
                triangles[t + 1] = next;
                triangles[t + 2] = i + sides;
                triangles[t + 3] = next;
                triangles[t + 4] = next + sides;
                triangles[t + 5] = i + sides;
            }
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
            return mesh;
        }
    }
}
