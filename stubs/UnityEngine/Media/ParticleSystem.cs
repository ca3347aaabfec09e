// Stand-in for Unity's ParticleSystem: a real particle list (emitted by rate at the transform or a shape mesh's vertices, aged and moved each frame), play/stop state, and the main, emission and shape modules.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        ConeVolume = 8,
        Circle = 10,
        SingleSidedEdge = 12,
        MeshRenderer = 13,
        SkinnedMeshRenderer = 14,
        BoxShell = 15,
        BoxEdge = 16,
        Donut = 17,
        Rectangle = 18
    }

    public enum ParticleSystemMeshShapeType
    {
        Vertex = 0,
        Edge = 1,
        Triangle = 2
    }

    public class ParticleSystem : Component
    {
        // Serialized settings, edited through the module views below.
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartDelay = 0f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_ShapeEnabled = true;
        [SerializeField] ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] ParticleSystemMeshShapeType m_MeshShapeType = ParticleSystemMeshShapeType.Vertex;
        [SerializeField] Mesh m_ShapeMesh;

        // Runtime state.
        [System.NonSerialized] readonly List<Particle> m_Particles = new List<Particle>();
        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] bool m_Emitting;
        [System.NonSerialized] float m_Time;
        [System.NonSerialized] float m_DelayLeft;
        [System.NonSerialized] float m_EmitCredit;
        [System.NonSerialized] int m_EmittedCount;
        [System.NonSerialized] int m_LastUpdateFrame = -1;
        [System.NonSerialized] int m_PlayFrame = -1;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isPlaying { get { return (m_Playing && gameObject.activeInHierarchy && !Interrupted) || PlaysOnActivation; } }

        // Activated since its last update with playOnAwake: it plays from the activation, as in Unity, though the update
        // that starts it here is still to come.
        bool PlaysOnActivation
        {
            get { return m_PlayOnAwake && gameObject.activeInHierarchy && m_LastUpdateFrame < Time.frameCount - 1; }
        }

        // Deactivated since the last update, after the system started: the deactivation stopped it.
        bool Interrupted
        {
            get { return m_LastUpdateFrame >= 0 && m_LastUpdateFrame < Time.frameCount - 1 && m_PlayFrame <= m_LastUpdateFrame; }
        }
        public int particleCount { get { return m_Particles.Count; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0f, m_Duration); }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren)) system.PlaySelf();
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = false;
                system.m_Emitting = false;
                system.m_Time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) system.m_Particles.Clear();
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren)) system.m_Particles.Clear();
        }

        public bool IsAlive() { return IsAlive(true); }

        // Playing, or still holding live particles.
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.PlaysOnActivation || (!system.Interrupted && (system.m_Playing || system.m_Particles.Count > 0))) return true;
            }
            return false;
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Mathf.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, count);
            return count;
        }

        // Replaces the live particles; those given no lifetime left are dropped.
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
            {
                if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        void PlaySelf()
        {
            if (m_Playing) return;
            m_Playing = true;
            m_PlayFrame = Time.frameCount;
            m_Emitting = true;
            if (m_Time >= m_Duration) m_Time = 0f;
            m_DelayLeft = m_StartDelay.constant;
            m_EmitCredit = 0f;
        }

        // A system not updated last frame has just been activated: a deactivation in between stopped and
        // cleared what played before it, and playOnAwake starts it again, as Unity does on activation.
        void CheckActivated()
        {
            int frame = Time.frameCount;
            if (m_LastUpdateFrame != frame - 1)
            {
                if (Interrupted) Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                if (m_PlayOnAwake) PlaySelf();
            }
            m_LastUpdateFrame = frame;
        }

        protected internal override void EngineUpdate()
        {
            CheckActivated();
            float dt = Time.deltaTime * m_SimulationSpeed;

            // Particles only age and move in a straight line, with no other module acting on them;
            // positions are world-space and do not follow the transform after emission, as in
            // Unity's World simulation space rather than Local.
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }

            if (!m_Playing) return;
            if (m_Emitting)
            {
                float step = dt;
                if (m_DelayLeft > 0f)
                {
                    m_DelayLeft -= step;
                    step = m_DelayLeft < 0f ? -m_DelayLeft : 0f;
                    if (m_DelayLeft < 0f) m_DelayLeft = 0f;
                }
                if (step > 0f)
                {
                    float active = m_Loop ? step : Mathf.Min(step, m_Duration - m_Time);
                    // Only rate over time drives emission; Unity's bursts and rate over distance
                    // have no counterpart here.
                    if (m_EmissionEnabled)
                    {
                        m_EmitCredit += m_RateOverTime.constant * active;
                        int count = (int)m_EmitCredit;
                        m_EmitCredit -= count;
                        Emit(count);
                    }
                    m_Time += step;
                    if (m_Time >= m_Duration)
                    {
                        if (m_Loop && m_Duration > 0f) m_Time %= m_Duration;
                        else
                        {
                            m_Time = m_Duration;
                            m_Emitting = false;
                        }
                    }
                }
            }
            if (!m_Emitting && m_Particles.Count == 0) m_Playing = false;
        }

        /// <summary>
        /// Only the Mesh shape changes where particles start, taking vertices in turn by emission
        /// count and ignoring meshShapeType; every other shape emits at the transform's position,
        /// all particles moving along its forward axis at start speed, with none of Unity's cone,
        /// sphere or box spread.
        /// </summary>
        public void Emit(int count)
        {
            Transform t = transform;
            Vector3[] vertices = m_ShapeEnabled && m_ShapeMesh != null && m_ShapeType == ParticleSystemShapeType.Mesh
                ? m_ShapeMesh.vertices : null;
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                Vector3 position = t.position;
                if (vertices != null && vertices.Length > 0)
                    position = t.localToWorldMatrix.MultiplyPoint3x4(vertices[m_EmittedCount % vertices.Length]);
                Particle p = new Particle();
                p.position = position;
                p.velocity = t.forward * m_StartSpeed.constant;
                p.startLifetime = m_StartLifetime.constant;
                p.remainingLifetime = p.startLifetime;
                p.startSize = m_StartSize.constant;
                m_Particles.Add(p);
                m_EmittedCount++;
            }
        }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float remainingLifetime;
            public float startLifetime;
            public float startSize;
        }

        /// <summary>
        /// Only a constant is held; Unity's MinMaxCurve can also be a curve or a random range
        /// between two constants or two curves.
        /// </summary>
        [System.Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Unlike Unity's MainModule, startSize and simulationSpeed are not exposed, so they keep
        /// their serialized values.
        /// </summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
            public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
        }

        /// <summary>
        /// Unity's EmissionModule and ShapeModule have an enabled property; here there is none, so
        /// m_EmissionEnabled and m_ShapeEnabled keep their serialized values.
        /// </summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system) { m_System = system; }

            public ParticleSystemShapeType shapeType { get { return m_System.m_ShapeType; } set { m_System.m_ShapeType = value; } }
            public ParticleSystemMeshShapeType meshShapeType { get { return m_System.m_MeshShapeType; } set { m_System.m_MeshShapeType = value; } }
            public Mesh mesh { get { return m_System.m_ShapeMesh; } set { m_System.m_ShapeMesh = value; } }
        }
    }
}
