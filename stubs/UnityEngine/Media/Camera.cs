// Stand-in for Unity's Camera and GeometryUtility: a perspective projection from the transform and field of view, frustum planes and tests; command buffers kept per event; nothing is rendered.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        public bool allowHDR = true;

        [System.NonSerialized] readonly Dictionary<CameraEvent, List<CommandBuffer>> m_Buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        // The first enabled camera tagged "MainCamera" in an active GameObject.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        // The camera rendering right now; nothing renders in the stand-in, so there is none.
        public static Camera current { get { return null; } }

        public bool hdr
        {
            get { return allowHDR; }
            set { allowHDR = value; }
        }

        /// <summary>
        /// Whole target or screen size: the stub has no viewport rect, while Unity gives the size
        /// of the camera's rect in pixels.
        /// </summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>
        /// Read-only here, unlike Unity, where aspect can be set; a zero pixel size gives 16:9
        /// instead.
        /// </summary>
        public float aspect
        {
            get { return pixelWidth > 0 && pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f; }
        }

        /// <summary>
        /// Perspective only, as the stub has no orthographic mode; a point at a depth near 0 is
        /// divided by 1e-6 instead. A point straight ahead maps to the screen centre.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float tanV = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float ndcX = local.x / (z * tanV * aspect);
            float ndcY = local.y / (z * tanV);
            return new Vector3((ndcX + 1f) * 0.5f * pixelWidth, (ndcY + 1f) * 0.5f * pixelHeight, local.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (!m_Buffers.TryGetValue(evt, out list))
            {
                list = new List<CommandBuffer>();
                m_Buffers[evt] = list;
            }
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (m_Buffers.TryGetValue(evt, out list)) list.RemoveAll(b => b == buffer);
        }

        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            List<CommandBuffer> list;
            return m_Buffers.TryGetValue(evt, out list) ? list.ToArray() : new CommandBuffer[0];
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Plane[] planes = new Plane[6];
            CalculateFrustumPlanes(camera, planes);
            return planes;
        }

        // Unity's order: left, right, bottom, top, near, far; normals point into the frustum.
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            Transform t = camera.transform;
            Vector3 pos = t.position;
            Vector3 f = t.forward, r = t.right, u = t.up;
            float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanH = tanV * camera.aspect;
            planes[0] = new Plane((r + f * tanH).normalized, pos);
            planes[1] = new Plane((-r + f * tanH).normalized, pos);
            planes[2] = new Plane((u + f * tanV).normalized, pos);
            planes[3] = new Plane((-u + f * tanV).normalized, pos);
            planes[4] = new Plane(f, pos + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, pos + f * camera.farClipPlane);
        }

        // True unless the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (planes[i].GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }
}
