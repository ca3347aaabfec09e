// Stand-in for Unity's NavMeshAgent: walks straight to its destination at its speed each frame (no mesh, no avoidance, no acceleration), taking the off-mesh links marked on the way.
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
        bool m_onLink;
        OffMeshLinkData m_link;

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

        /// <summary>
        /// Any active and enabled agent counts as placed, whereas Unity's agent must also stand on
        /// a NavMesh.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool hasPath { get { return m_hasPath; } }
        /// <summary>
        /// Paths are ready at once here, whereas Unity's agent computes them over later frames and
        /// reports true until then.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool isOnOffMeshLink { get { return m_onLink; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return m_onLink ? m_link : new OffMeshLinkData(); } }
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

        /// <summary>
        /// The target is kept exactly as given, whereas Unity's agent first moves it to the nearest
        /// point on the NavMesh.
        /// </summary>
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

        /// <summary>
        /// This always returns true, whereas Unity's Warp returns false when no NavMesh lies near
        /// the position.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            m_hasPath = false;
            m_onLink = false;
            m_position = newPosition;
            m_placed = true;
            transform.position = newPosition;
            velocity = Vector3.zero;
            m_desiredVelocity = Vector3.zero;
            return true;
        }

        // Leaves the link at its end; the walk goes on from there.
        public void CompleteOffMeshLink()
        {
            if (!m_onLink) return;
            m_onLink = false;
            m_position = m_link.endPos;
            m_placed = true;
            if (updatePosition) transform.position = m_link.endPos;
            UpdateRemaining();
        }

        bool CheckOnNavMesh(string what)
        {
            if (isOnNavMesh) return true;
            Debug.LogError("\"" + what + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        // The straight distance left to the destination.
        void UpdateRemaining()
        {
            if (!m_hasPath) return;
            m_remaining = Vector3.Distance(Position, m_destination);
        }

        const float Arrived = 1e-4f;

        protected internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            Vector3 pos = Position;
            Vector3 from = pos;
            Vector3 step = Vector3.zero;
            m_desiredVelocity = Vector3.zero;
            if (m_onLink)
            {
                // On a link it waits to be moved across, unless it crosses by itself at its speed.
                if (autoTraverseOffMeshLink)
                {
                    Vector3 across = Vector3.MoveTowards(pos, m_link.endPos, speed * dt);
                    step = across - pos;
                    pos = across;
                    if (pos == m_link.endPos) m_onLink = false;
                }
            }
            else if (m_hasPath && !m_stopped)
            {
                Vector3 to = m_destination - pos;
                float dist = to.magnitude;
                if (dist > stoppingDistance + Arrived)
                {
                    Vector3 dir = to / dist;
                    m_desiredVelocity = dir * speed;
                    // Whole steps, as Unity's agent moves: the step that enters the stopping distance ends a little inside it.
                    float move = Mathf.Min(speed * dt, dist);
                    step = dir * move;
                    pos = move >= dist ? m_destination : pos + step;
                    Vector3 linkStart, linkEnd;
                    if (StandIn.NavMeshMarks.LinkOnTheWay(from, pos, m_destination, out linkStart, out linkEnd))
                    {
                        step = linkStart - from;
                        pos = linkStart;
                        m_onLink = true;
                        m_link = new OffMeshLinkData { valid = true, activated = true, startPos = linkStart, endPos = linkEnd };
                    }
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
