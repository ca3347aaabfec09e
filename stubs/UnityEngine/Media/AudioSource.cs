// Stand-in for Unity's AudioSource: a clip plays for its length (time advancing with unscaled time and pitch, held while AudioListener.pause), loops keep playing, one-shots overlap.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public bool ignoreListenerPause;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public float spatialBlend;
        public float spread;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public int priority = 128;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup;

        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] float m_Time;
        [System.NonSerialized] float m_Delay;
        [System.NonSerialized] int m_LastUpdateFrame = -1;
        [System.NonSerialized] int m_PlayFrame = -1;
        [System.NonSerialized] readonly List<float> m_OneShots = new List<float>();

        public bool isPlaying
        {
            get { return isActiveAndEnabled && !Interrupted && (m_Playing || m_OneShots.Count > 0); }
        }

        // Disabled since the last update, after the sound started: the disable silenced it.
        bool Interrupted
        {
            get { return m_LastUpdateFrame >= 0 && m_LastUpdateFrame < Time.frameCount - 1 && m_PlayFrame <= m_LastUpdateFrame; }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Max(0f, value); }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(m_Time * clip.frequency) : 0; }
            set { m_Time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null || !isActiveAndEnabled)
            {
                if (clip == null) Debug.LogWarning("PlayDelayed: AudioSource \"" + name + "\" has no AudioClip.");
                return;
            }
            m_Playing = true;
            m_PlayFrame = Time.frameCount;
            m_Time = 0f;
            m_Delay = Mathf.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// In this stub volumeScale is ignored, whereas Unity plays the one-shot at that scale of
        /// the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_OneShots.Add(clip.length);
            m_PlayFrame = Time.frameCount;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            m_Delay = 0f;
            m_OneShots.Clear();
        }

        // A source not updated last frame has just been enabled (or its object activated): a disable in between
        // silenced what played before it, and playOnAwake starts the clip, as Unity does on enable.
        void CheckEnabled()
        {
            int frame = Time.frameCount;
            if (m_LastUpdateFrame != frame - 1)
            {
                if (Interrupted) Stop();
                if (playOnAwake && clip != null && !m_Playing) Play();
            }
            m_LastUpdateFrame = frame;
        }

        protected internal override void EngineUpdate()
        {
            CheckEnabled();
            if (AudioListener.pause && !ignoreListenerPause) return;
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);

            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i] -= dt;
                if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
            }

            if (!m_Playing) return;
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay > 0f) return;
                dt = -m_Delay;
                m_Delay = 0f;
            }
            float length = clip != null ? clip.length : 0f;
            m_Time += dt;
            if (m_Time < length) return;
            if (loop && length > 0f)
            {
                m_Time %= length;
            }
            else
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }
    }

    public class AudioClip : Object
    {
        int m_Samples;
        int m_Channels = 1;
        int m_Frequency = 44100;

        public int frequency { get { return m_Frequency; } }
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = Mathf.Max(0, lengthSamples);
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            return clip;
        }

        /// <summary>
        /// Always returns true here without loading anything, whereas Unity loads the clip's audio
        /// data and reports whether that succeeded.
        /// </summary>
        public bool LoadAudioData()
        {
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }

    public enum AudioSpeakerMode
    {
        Mono = 1,
        Stereo = 2,
        Quad = 3,
        Surround = 4,
        Mode5point1 = 5,
        Mode7point1 = 6,
        Prologic = 7
    }

    [System.Serializable]
    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public static class AudioSettings
    {
        static AudioConfiguration s_Config = new AudioConfiguration
        {
            speakerMode = AudioSpeakerMode.Stereo,
            dspBufferSize = 1024,
            sampleRate = 48000,
            numRealVoices = 32,
            numVirtualVoices = 512
        };

        /// <summary>
        /// Returns the fixed values set above, whereas Unity reports the audio system's current
        /// configuration.
        /// </summary>
        public static AudioConfiguration GetConfiguration()
        {
            return s_Config;
        }
    }
}
