// Stand-in for Unity's CullingGroup: once a frame each sphere gets a distance band from the reference point and a visibility from the target camera's frustum, and changes are reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }

    /// <summary>
    /// Only index, hasBecomeInvisible and currentDistance are exposed; Unity's event also offers
    /// isVisible, wasVisible, hasBecomeVisible and previousDistance, which are stored here but have
    /// no getters.
    /// </summary>
    public struct CullingGroupEvent
    {
        readonly int m_Index;
        readonly bool m_IsVisible;
        readonly bool m_WasVisible;
        readonly int m_CurrentDistance;
        readonly int m_PreviousDistance;

        internal CullingGroupEvent(int index, bool isVisible, bool wasVisible, int currentDistance, int previousDistance)
        {
            m_Index = index;
            m_IsVisible = isVisible;
            m_WasVisible = wasVisible;
            m_CurrentDistance = currentDistance;
            m_PreviousDistance = previousDistance;
        }

        public int index { get { return m_Index; } }
        public bool hasBecomeInvisible { get { return !m_IsVisible && m_WasVisible; } }
        public int currentDistance { get { return m_CurrentDistance; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        static readonly List<CullingGroup> s_Groups = new List<CullingGroup>();

        BoundingSphere[] m_Spheres;
        int m_Count;
        float[] m_Distances = new float[0];
        Transform m_ReferenceTransform;
        bool[] m_Visible = new bool[0];
        int[] m_Bands = new int[0];

        public Camera targetCamera;
        public bool enabled = true;
        public StateChanged onStateChanged;

        public CullingGroup()
        {
            s_Groups.Add(this);
        }

        public void Dispose()
        {
            s_Groups.Remove(this);
            m_Spheres = null;
            m_Count = 0;
            onStateChanged = null;
        }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            m_Spheres = array;
        }

        // Spheres added by a larger count start invisible in band 0, so their first state is reported.
        public void SetBoundingSphereCount(int count)
        {
            if (count > m_Visible.Length)
            {
                Array.Resize(ref m_Visible, count);
                Array.Resize(ref m_Bands, count);
            }
            for (int i = m_Count; i < count; i++)
            {
                m_Visible[i] = false;
                m_Bands[i] = 0;
            }
            m_Count = count;
        }

        public void SetBoundingDistances(float[] distances)
        {
            m_Distances = distances != null ? (float[])distances.Clone() : new float[0];
        }

        public void SetDistanceReferencePoint(Transform transform)
        {
            m_ReferenceTransform = transform;
        }

        // Called by the player loop once per frame after LateUpdate.
        internal static void EngineUpdateAll()
        {
            foreach (CullingGroup group in s_Groups.ToArray())
            {
                if (group.enabled) group.Evaluate();
            }
        }

        internal static void DisposeAll()
        {
            foreach (CullingGroup group in s_Groups.ToArray()) group.Dispose();
        }

        void Evaluate()
        {
            if (m_Spheres == null) return;
            Vector3 reference = m_ReferenceTransform != null ? m_ReferenceTransform.position : Vector3.zero;
            Plane[] planes = targetCamera != null ? GeometryUtility.CalculateFrustumPlanes(targetCamera) : null;
            int count = Mathf.Min(m_Count, m_Spheres.Length);
            for (int i = 0; i < count; i++)
            {
                BoundingSphere sphere = m_Spheres[i];
                // Visibility is a frustum test alone, with none of the occlusion culling Unity can
                // apply; with no target camera every sphere counts as visible.
                bool visible = planes == null || InFrustum(planes, sphere);
                float distance = Mathf.Max(0f, Vector3.Distance(reference, sphere.position) - sphere.radius);
                int band = 0;
                while (band < m_Distances.Length && distance >= m_Distances[band]) band++;

                bool wasVisible = m_Visible[i];
                int previousBand = m_Bands[i];
                if (visible == wasVisible && band == previousBand) continue;
                m_Visible[i] = visible;
                m_Bands[i] = band;
                if (onStateChanged != null) onStateChanged(new CullingGroupEvent(i, visible, wasVisible, band, previousBand));
                if (m_Spheres == null || !enabled) return;
            }
        }

        static bool InFrustum(Plane[] planes, BoundingSphere sphere)
        {
            for (int p = 0; p < planes.Length; p++)
            {
                if (planes[p].GetDistanceToPoint(sphere.position) < -sphere.radius) return false;
            }
            return true;
        }
    }
}
