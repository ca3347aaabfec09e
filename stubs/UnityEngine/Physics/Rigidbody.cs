// Stand-in for Unity's Rigidbody: values kept, forces change the velocity, sleeps when its energy is under the threshold; nothing moves by physics.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    public class Rigidbody : Component
    {
        Vector3 m_velocity;
        bool m_sleeping;

        public Vector3 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; m_sleeping = false; }
        }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float sleepThreshold { get; set; } = 0.005f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: force = force * (Time.fixedDeltaTime / m); break;
                case ForceMode.Acceleration: force = force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: force = force / m; break;
            }
            // The velocity changes at once here, whereas Unity applies an added force in its next
            // physics step, so there the velocity read straight after AddForce has not changed
            // yet.
            velocity = m_velocity + force;
        }

        public bool IsSleeping()
        {
            return m_sleeping;
        }

        public void WakeUp()
        {
            m_sleeping = false;
        }

        // A body whose mass-normalized kinetic energy stays below sleepThreshold for a step falls asleep.
        protected internal override void EngineFixedUpdate()
        {
            if (isKinematic || m_sleeping) return;
            if (0.5f * m_velocity.sqrMagnitude < sleepThreshold)
            {
                m_velocity = Vector3.zero;
                m_sleeping = true;
            }
        }
    }
}
