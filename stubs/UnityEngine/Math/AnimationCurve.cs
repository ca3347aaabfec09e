// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode: keys evaluated by Hermite interpolation of their tangents.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                SortKeys();
            }
        }

        void SortKeys()
        {
            // Stable insertion sort by time.
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe k = m_Keys[i];
                int j = i - 1;
                while (j >= 0 && m_Keys[j].time > k.time)
                {
                    m_Keys[j + 1] = m_Keys[j];
                    j--;
                }
                m_Keys[j + 1] = k;
            }
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
                return 0f;
            if (count == 1)
                return m_Keys[0].value;
            Keyframe first = m_Keys[0], last = m_Keys[count - 1];
            float duration = last.time - first.time;
            if (time < first.time)
                time = Wrap(time, first.time, duration, preWrapMode);
            else if (time > last.time)
                time = Wrap(time, first.time, duration, postWrapMode);
            if (time <= first.time)
                return first.value;
            if (time >= last.time)
                return last.value;
            int k = 0;
            while (k < count - 2 && m_Keys[k + 1].time <= time)
                k++;
            return Hermite(m_Keys[k], m_Keys[k + 1], time);
        }

        static float Wrap(float time, float start, float duration, WrapMode mode)
        {
            if (duration <= 0f)
                return start;
            if (mode == WrapMode.Loop)
                return start + Mathf.Repeat(time - start, duration);
            if (mode == WrapMode.PingPong)
                return start + Mathf.PingPong(time - start, duration);
            return time;
        }

        static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            // Plain cubic Hermite only; the key weights Unity applies to weighted tangents have no
            // counterpart in this stub.
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }
    }
}
