/*
 * Marks a mesh as a heat-haze source. It strips its own renderer of materials, shadows and probes.
 * It then registers itself with the HeatHazeCamera on each camera that renders it, which draws its
 * mesh with these parameters.
 */
using UnityEngine;

namespace PeldaLio.HeatHazeEffect
{
    public class HeatHazeObject : MonoBehaviour
    {
        public float Weight = 0.005f;
        public Vector2 Velocity = new Vector2(0, -1);
        public Vector2 HeightAndWidth = new Vector2(1, 1);

        public Material mat;
        public MeshFilter meshFilter;

        void Start()
        {
            // This is read before the renderer's materials are emptied below.
            mat = GetComponent<Renderer>().sharedMaterial;
            meshFilter = GetComponent<MeshFilter>();

            var m_Renderer = GetComponent<MeshRenderer>();
            m_Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            m_Renderer.receiveShadows = false;
            m_Renderer.materials = new Material[] { };
            m_Renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            m_Renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        }

        void OnWillRenderObject()
        {
            // This runs for each camera rendering the object, so only cameras that carry a
            // HeatHazeCamera draw it.
            if (Camera.current != null)
            {
                var heatHazeCamera = Camera.current.GetComponent<HeatHazeCamera>();

                if (heatHazeCamera != null)
                {
                    heatHazeCamera.RegisterHeatObject(this);
                }
            }
        }
    }
}
