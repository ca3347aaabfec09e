// Stand-in for Unity's NavMesh queries: every point is on a walkable mesh, paths are straight [start, end] lines, raycasts hit nothing.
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

        // The point asked is on the mesh (Walkable); it is found when the filter includes that area.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            int mask = 1 << WalkableArea;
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
