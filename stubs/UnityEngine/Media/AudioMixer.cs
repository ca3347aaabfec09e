// Stand-in for Unity's AudioMixer and AudioMixerGroup: exposed float parameters are kept and read back.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Floats.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
