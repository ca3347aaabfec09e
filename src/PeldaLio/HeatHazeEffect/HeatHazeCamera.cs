/*
 * Draws heat-haze meshes through a command buffer that runs on this camera after forward opaque
 * rendering. HeatHazeObject instances register themselves while the camera renders them.
 * OnPreRender then rebuilds the buffer: it copies the screen into a temporary texture, publishes
 * that copy and resolved depth as global textures, and draws each registered mesh with
 * hazeMaterial. The list is cleared after every rebuild, so objects must register again each
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace PeldaLio.HeatHazeEffect
{
    public class HeatHazeCamera : MonoBehaviour
    {
        CommandBuffer heatCommandBuffer;
        public Material hazeMaterial;
        List<HeatHazeObject> heatObjects = new List<HeatHazeObject>();

        public Camera camera { get; set; }

        // Use this for initialization
        void Start()
        {

            camera = GetComponent<Camera>();

            heatCommandBuffer = new CommandBuffer();
            heatCommandBuffer.name = "Heat Effect";

            // The buffer starts empty; OnPreRender fills it every frame.
            camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, heatCommandBuffer);
        }

        void OnEnable()
        {
            // On the first enable camera is still null and Start does the setup; later re-enables
            // rebuild the buffer that OnDisable disposed.
            if (camera != null && heatCommandBuffer == null)
            {
                heatCommandBuffer = new CommandBuffer();
                heatCommandBuffer.name = "Heat Effect";

                camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, heatCommandBuffer);
            }
        }

        void OnDisable()
        {
            camera.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, heatCommandBuffer);
            heatCommandBuffer.Dispose();
            heatCommandBuffer = null;
        }

        public void RegisterHeatObject(HeatHazeObject heatObject)
        {
            heatObjects.Add(heatObject);
        }

        void OnPreRender()
        {
            Matrix4x4[] localToWorldObjects = new Matrix4x4[heatObjects.Count];

            for (int i = 0; i < heatObjects.Count; i++)
            {
                localToWorldObjects[i] = heatObjects[i].transform.localToWorldMatrix;
            }

            int _TempGrabTextureID = Shader.PropertyToID("_ScreenCopyTexture");

            heatCommandBuffer.Clear();
            // The sizes -1, -1 give a texture the size of the camera's pixels, with no depth
            // buffer.
            heatCommandBuffer.GetTemporaryRT(_TempGrabTextureID, -1, -1, 0, FilterMode.Bilinear);
            // The shader samples this copy of what has been drawn so far, while the draws go to
            // the camera target.
            heatCommandBuffer.Blit(BuiltinRenderTextureType.CurrentActive, _TempGrabTextureID);
            heatCommandBuffer.SetRenderTarget(BuiltinRenderTextureType.CameraTarget);
            heatCommandBuffer.SetGlobalTexture("_GrabBlurTexture", _TempGrabTextureID);
            heatCommandBuffer.SetGlobalTexture("_CameraDepthTexture", BuiltinRenderTextureType.ResolvedDepth);

            MaterialPropertyBlock block = new MaterialPropertyBlock();

            for (int i = 0; i < heatObjects.Count; i++)
            {
                block.SetFloat("_Weight", heatObjects[i].Weight);
                block.SetVector("_Velocity", heatObjects[i].Velocity);
                // HeightAndWidth holds width in x and height in y.
                block.SetFloat("_Height", heatObjects[i].HeightAndWidth.y);
                block.SetFloat("_Width", heatObjects[i].HeightAndWidth.x);

                // One property block is reused, and all four values are set again before each
                // draw.
                heatCommandBuffer.DrawMesh(heatObjects[i].meshFilter.sharedMesh, localToWorldObjects[i], hazeMaterial, 0, 0, block);
            }

            // The release is recorded into the buffer, so it runs after the draws.
            heatCommandBuffer.ReleaseTemporaryRT(_TempGrabTextureID);

            // Objects that do not register again before the next OnPreRender are not drawn.
            heatObjects.Clear();
        }
    }

}
