// Stand-in for Unity's NavMeshAgent: walks straight to its destination at its speed each frame (no mesh, no avoidance, no acceleration).
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_position;
        bool m_placed;
        Vector3 m_destination;
        bool m_hasPath;
        bool m_stopped;
        float m_remaining;
        Vector3 m_desiredVelocity;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;

        // The agent's last velocity; a value set is kept until the next step recomputes it.
        public Vector3 velocity { get; set; }

        public Vector3 desiredVelocity { get { return m_desiredVelocity; } }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool hasPath { get { return m_hasPath; } }
        public bool pathPending { get { return false; } }
        public bool isOnOffMeshLink { get { return false; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
        public NavMeshPathStatus pathStatus { get { return m_hasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
        public float remainingDistance { get { return m_hasPath ? m_remaining : 0f; } }
        public Vector3 pathEndPosition { get { return m_hasPath ? m_destination : Position; } }

        // The simulated position; moves the transform too when updatePosition is on.
        public Vector3 nextPosition
        {
            get { return Position; }
            set
            {
                m_position = value;
                m_placed = true;
                if (updatePosition) transform.position = value;
                UpdateRemaining();
            }
        }

        public Vector3 destination
        {
            get { return m_hasPath ? m_destination : Position; }
            set { SetDestination(value); }
        }

        Vector3 Position
        {
            get
            {
                if (!m_placed || updatePosition)
                {
                    m_position = transform.position;
                    m_placed = true;
                }
                return m_position;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!CheckOnNavMesh("SetDestination")) return false;
            m_destination = target;
            m_hasPath = true;
            UpdateRemaining();
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.SetStraight(Position, targetPosition);
            return true;
        }

        // Nothing blocks a straight line on the stand-in mesh.
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            return NavMesh.Raycast(Position, targetPosition, out hit, NavMesh.AllAreas);
        }

        public void ResetPath()
        {
            if (!CheckOnNavMesh("ResetPath")) return;
            m_hasPath = false;
            m_desiredVelocity = Vector3.zero;
        }

        public void Stop()
        {
            if (CheckOnNavMesh("Stop")) m_stopped = true;
        }

        public void Resume()
        {
            if (CheckOnNavMesh("Resume")) m_stopped = false;
        }

        public bool Warp(Vector3 newPosition)
        {
            m_hasPath = false;
            m_position = newPosition;
            m_placed = true;
            transform.position = newPosition;
            velocity = Vector3.zero;
            m_desiredVelocity = Vector3.zero;
            return true;
        }

        public void CompleteOffMeshLink()
        {
        }

        bool CheckOnNavMesh(string what)
        {
            if (isOnNavMesh) return true;
            Debug.LogError("\"" + what + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        // Within a hair of the stopping distance counts as there, so remainingDistance <= stoppingDistance holds on arrival.
        void UpdateRemaining()
        {
            if (!m_hasPath) return;
            float d = Vector3.Distance(Position, m_destination);
            m_remaining = d <= stoppingDistance + Arrived ? Mathf.Min(d, stoppingDistance) : d;
        }

        const float Arrived = 1e-4f;

        protected internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            Vector3 pos = Position;
            Vector3 step = Vector3.zero;
            m_desiredVelocity = Vector3.zero;
            if (m_hasPath && !m_stopped)
            {
                Vector3 to = m_destination - pos;
                float dist = to.magnitude;
                if (dist > stoppingDistance + Arrived)
                {
                    Vector3 dir = to / dist;
                    m_desiredVelocity = dir * speed;
                    float move = Mathf.Min(speed * dt, dist - stoppingDistance);
                    step = dir * move;
                    pos = dist - move <= stoppingDistance ? m_destination - dir * stoppingDistance : pos + step;
                }
            }
            m_position = pos;
            m_placed = true;
            velocity = dt > 0f ? step / dt : Vector3.zero;
            if (updatePosition) transform.position = pos;
            UpdateRemaining();
            Vector3 flat = new Vector3(step.x, 0f, step.z);
            if (updateRotation && flat.sqrMagnitude > 1e-10f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}
