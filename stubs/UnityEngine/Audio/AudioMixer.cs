// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup: no sound is mixed; a mixer keeps
// the values set on its exposed parameters. The host makes them with new AudioMixer() and
// new AudioMixerGroup(mixer) (the engine loads them from assets).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer)
        {
            audioMixer = mixer;
        }

        public AudioMixer audioMixer { get; private set; }
    }
}
