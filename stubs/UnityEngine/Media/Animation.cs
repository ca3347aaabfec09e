// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip: states play by name, their time advancing with deltaTime * speed over the clip length and wrapping per wrap mode; no curves are applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Seconds; settable here because the stand-in has no keyframes to measure.
        public float length { get; set; }

        /// <summary>
        /// The body is empty here, unlike Unity, which samples the clip at the given time and
        /// applies its animated properties to go.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; private set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();

        [System.NonSerialized] Dictionary<string, AnimationState> m_States;
        [System.NonSerialized] int m_LastUpdateFrame = -1;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return States().TryGetValue(name, out state) ? state : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Animations.Add(clip);
            States()[newName] = new AnimationState(newName, clip);
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled && isActiveAndEnabled;
        }

        // Plays the named state from where it is and stops the others, as Unity's Play does.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null || !isActiveAndEnabled) return false;
            foreach (AnimationState state in States().Values)
            {
                if (state != target && state.enabled)
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
            target.enabled = true;
            return true;
        }

        Dictionary<string, AnimationState> States()
        {
            if (m_States == null)
            {
                m_States = new Dictionary<string, AnimationState>();
                if (clip != null) m_States[clip.name] = new AnimationState(clip.name, clip);
                foreach (AnimationClip c in m_Animations)
                {
                    if (c != null && !m_States.ContainsKey(c.name)) m_States[c.name] = new AnimationState(c.name, c);
                }
            }
            return m_States;
        }

        protected internal override void EngineUpdate()
        {
            int frame = Time.frameCount;
            if (m_LastUpdateFrame != frame - 1 && playAutomatically && clip != null) Play(clip.name);
            m_LastUpdateFrame = frame;

            foreach (AnimationState state in States().Values)
            {
                if (!state.enabled) continue;
                state.time += Time.deltaTime * state.speed;
                float length = state.length;
                if (state.time < length) continue;
                WrapMode mode = state.wrapMode != WrapMode.Default ? state.wrapMode : wrapMode;
                if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && length > 0f) state.time %= length;
                else if (mode == WrapMode.ClampForever) state.time = length;
                else
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
        }
    }
}
