// Stand-in for Unity's NavMesh queries: every point is on the mesh (Walkable, or the area of a volume marked on it), paths are straight [start, end] lines (agents take the off-mesh links marked on them), raycasts hit nothing.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        internal Vector3[] m_corners = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        // A copy, as in Unity.
        public Vector3[] corners
        {
            get { return (Vector3[])m_corners.Clone(); }
        }

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, m_corners.Length);
            for (int i = 0; i < n; i++) results[i] = m_corners[i];
            return n;
        }

        public void ClearCorners()
        {
            m_corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }

        internal void SetStraight(Vector3 start, Vector3 end)
        {
            m_corners = new[] { start, end };
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public struct OffMeshLinkData
    {
        public bool valid { get; internal set; }
        public bool activated { get; internal set; }
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        const int WalkableArea = 0;

        public static int GetAreaFromName(string areaName)
        {
            switch (areaName)
            {
                case "Walkable": return 0;
                case "Not Walkable": return 1;
                case "Jump": return 2;
                case "SafeArea": return 3;
                default: return -1;
            }
        }

        // The point asked is on the mesh (Walkable, or the area marked there); it is found when the filter includes that area.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            int mask = 1 << StandIn.NavMeshMarks.AreaAt(sourcePosition, WalkableArea);
            if ((areaMask & mask) == 0 || maxDistance < 0f)
            {
                hit = new NavMeshHit { position = Vector3.positiveInfinity, normal = Vector3.zero, distance = float.PositiveInfinity };
                return false;
            }
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = mask, hit = true };
            return true;
        }

        // Nothing blocks a straight line: no hit, and the hit reports the target point, as Unity does then.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1 << WalkableArea, hit = false };
            return false;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if ((areaMask & (1 << WalkableArea)) == 0)
            {
                path.ClearCorners();
                return false;
            }
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
    }
}

namespace StandIn
{
    // What a scene marks on its NavMesh, set by the host or a test and cleared by Engine.Reset:
    // - areas, as a NavMeshModifierVolume marks them: a point inside a marked box is of its area (the last marked wins),
    //   elsewhere Walkable;
    // - off-mesh links (start to end), as an OffMeshLink marks them: an agent whose straight walk passes the start of a
    //   link that brings it nearer its destination steps onto it there.
    public static class NavMeshMarks
    {
        const float Reach = 0.1f;

        static readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnityEngine.Bounds, int>> s_areas =
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnityEngine.Bounds, int>>();
        static readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnityEngine.Vector3, UnityEngine.Vector3>> s_links =
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UnityEngine.Vector3, UnityEngine.Vector3>>();

        public static void Area(UnityEngine.Bounds volume, int area)
        {
            s_areas.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Bounds, int>(volume, area));
        }

        public static void Link(UnityEngine.Vector3 start, UnityEngine.Vector3 end)
        {
            s_links.Add(new System.Collections.Generic.KeyValuePair<UnityEngine.Vector3, UnityEngine.Vector3>(start, end));
        }

        public static void Clear()
        {
            s_areas.Clear();
            s_links.Clear();
        }

        internal static int AreaAt(UnityEngine.Vector3 point, int otherwise)
        {
            for (int i = s_areas.Count - 1; i >= 0; i--)
            {
                if (s_areas[i].Key.Contains(point)) return s_areas[i].Value;
            }
            return otherwise;
        }

        // The first link whose start lies within reach of the step [from, to] and whose end is nearer the destination.
        internal static bool LinkOnTheWay(UnityEngine.Vector3 from, UnityEngine.Vector3 to, UnityEngine.Vector3 destination, out UnityEngine.Vector3 start, out UnityEngine.Vector3 end)
        {
            foreach (var link in s_links)
            {
                UnityEngine.Vector3 step = to - from;
                float t = step.sqrMagnitude > 0f ? UnityEngine.Mathf.Clamp01(UnityEngine.Vector3.Dot(link.Key - from, step) / step.sqrMagnitude) : 0f;
                if (UnityEngine.Vector3.Distance(from + step * t, link.Key) <= Reach
                    && (link.Value - destination).sqrMagnitude < (link.Key - destination).sqrMagnitude)
                {
                    start = link.Key;
                    end = link.Value;
                    return true;
                }
            }
            start = end = UnityEngine.Vector3.zero;
            return false;
        }
    }
}
