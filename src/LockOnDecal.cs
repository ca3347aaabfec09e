/*
 * Draws a mesh with a decal material into the main camera's deferred G-buffer. OnWillRenderObject
 * creates the command buffer on first use and attaches it after the G-buffer pass unless one with
 * the same name is already attached. It then refills the buffer with one DrawMesh call. OnDisable
 * detaches and drops the buffer, so the next render after re-enabling builds a new one. OnEnable
 * only reattaches when a buffer still exists.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LockOnDecal : MonoBehaviour
{
    public Material decalMaterial;
    public Mesh mesh;

    public Camera mainCamera;

    private CommandBuffer buffer;

    private void OnDisable()
    {
        if (mainCamera != null)
        {
            mainCamera.RemoveCommandBuffer(CameraEvent.AfterGBuffer, buffer);
        }

        buffer = null;
    }

    private void OnEnable()
    {
        if (mainCamera != null && buffer != null)
        {
            mainCamera.AddCommandBuffer(CameraEvent.AfterGBuffer, buffer);
        }
    }

    private void InitCommandBuffer()
    {
        // Initialize Command Buffer
        if (buffer == null)
        {
            // Create a command buffer
            buffer = new CommandBuffer();
            buffer.name = "Lock-On";
        }

        if (mainCamera != null)
        {
            // Skip if it is already attached to the camera
            var commandBuffers = mainCamera.GetCommandBuffers(CameraEvent.AfterGBuffer);

            // Matching is by name, so a "Lock-On" buffer from any component counts as already
            // attached.
            foreach (var item in commandBuffers)
            {
                if (item.name == buffer.name)
                    return;
            }

            mainCamera.AddCommandBuffer(CameraEvent.AfterGBuffer, buffer);
        }
    }

    void OnWillRenderObject()
    {
        if (mainCamera == null)
            mainCamera = Camera.main;

        // This callback runs for each camera that renders the object; only the main camera gets
        // the decal commands.
        if (Camera.current != mainCamera)
            return;

        InitCommandBuffer();

        if (isActiveAndEnabled)
        {
            // Clean up our buffer
            buffer.Clear();
            
            // Albedo goes to GBuffer0, and emission goes to the camera target under HDR or to
            // GBuffer3 otherwise; depth comes from the camera target.
            RenderTargetIdentifier[] MRT =
            {
                BuiltinRenderTextureType.GBuffer0, // albedo (excluding alpha)
                mainCamera.hdr ? BuiltinRenderTextureType.CameraTarget : BuiltinRenderTextureType.GBuffer3, // Emissive (RGB)
            };

            // Setup
            buffer.SetRenderTarget(
                MRT,
                BuiltinRenderTextureType.CameraTarget);

            // Draws submesh 0 with shader pass 0, placed by this transform's matrix, the same
            // matrix the gizmo uses.
            buffer.DrawMesh(mesh,
                transform.localToWorldMatrix,
                decalMaterial,
                0,
                0);
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Shows the unit box spanned by this transform: a translucent fill at alpha 0.3 and an
        // outline at 0.5.
        Color gizmosColor = new Color(0, 0.7f, 1, 1);
        gizmosColor.a = 0.3f;

        Gizmos.color = gizmosColor;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);


        gizmosColor.a = 0.5f;
        Gizmos.color = gizmosColor;
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
    }
}
