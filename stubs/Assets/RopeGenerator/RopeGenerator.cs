// Stand-in for WelnoLio's RopeGenerator: MakeOne hangs a chain of segment objects, each a child of the one above, sharing one generated mesh.
using UnityEngine;
using WelnoLio.RopeGenerator.MeshGenerator;

namespace WelnoLio.RopeGenerator
{
    public class RopeGenerator
    {
        public float Length = 1f;
        public float Radius = 0.05f;
        public float SegmentLength = 0.5f;

        readonly RopeMeshGenerator meshGenerator;
        readonly Material material;
        readonly GameObject parent;

        public RopeGenerator(RopeMeshGenerator meshGenerator, Material material, GameObject parent)
        {
            this.meshGenerator = meshGenerator;
            this.material = material;
            this.parent = parent;
        }

        // The rope hangs down (-Y) from the parent; returns its top segment.
        public GameObject MakeOne()
        {
            int count = Mathf.Max(1, Mathf.CeilToInt(Length / SegmentLength));
            float segment = Length / count;
            Mesh mesh = meshGenerator.Generate(segment, Radius);
            Transform above = parent.transform;
            GameObject top = null;
            for (int i = 0; i < count; i++)
            {
                GameObject go = new GameObject("Segment" + i);
                go.transform.SetParent(above, false);
                go.transform.localPosition = i == 0 ? Vector3.zero : new Vector3(0f, -segment, 0f);
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                go.AddComponent<MeshRenderer>().sharedMaterial = material;
                if (top == null)
                {
                    top = go;
                }
                above = go.transform;
            }
            return top;
        }
    }
}
