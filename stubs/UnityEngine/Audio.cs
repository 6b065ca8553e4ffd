// Stand-in for UnityEngine.AudioClip and AudioSource: playback is silent, but a source reports
// isPlaying for the clip's length after Play (or until Stop; looping stays on), one-shots included.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        bool m_Playing;
        float m_Offset, m_Start, m_OneShotEnd;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        // The playback position; set before Play, playback starts there.
        public float time { set { m_Offset = value; m_Start = Time.time; } }

        /// <summary>
        /// Unlike Unity, where isPlaying follows a real playing voice, nothing plays here:
        /// isPlaying is worked out from Time.time, so a clip that does not loop ends once game time
        /// passes its length.
        /// </summary>
        public bool isPlaying { get { return ClipPlaying() || Time.time < m_OneShotEnd; } }

        bool ClipPlaying()
        {
            if (m_Playing && (m_Clip == null || (!m_Loop && m_Offset + Time.time - m_Start >= m_Clip.length)))
            {
                m_Playing = false;
                m_Offset = 0f;
            }
            return m_Playing;
        }

        public void Play()
        {
            if (ClipPlaying()) m_Offset = 0f;
            m_Playing = m_Clip != null;
            m_Start = Time.time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Offset = 0f;
            m_OneShotEnd = 0f;
        }
    }
}
