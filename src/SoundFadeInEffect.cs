/*
 * Raises the AudioSource's volume along a curve over m_TotalDuration seconds, then removes this
 * component. Awake removes it at once if no time is left.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundFadeInEffect : MonoBehaviour
{
    public AnimationCurve m_SoundVolumeCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    public float m_TotalDuration = 5.0f;
    public float m_CurrentDuration = 0.0f;

    private AudioSource m_AudioSource;
    
    // life cycle events
    
    protected void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();

        // This check works even when m_CurrentDuration is preset past the total.
        if (m_TotalDuration - m_CurrentDuration <= Mathf.Epsilon)
        {
            DestroyImmediate(this);
        }
    }

    protected void Update()
    {
        m_CurrentDuration += Time.deltaTime;

        // Example: with a total of 5 and 2.5 seconds elapsed, t is 0.5, and the default linear
        // curve gives a volume of 0.5.
        float normalizedTime = Mathf.Clamp01(m_CurrentDuration / m_TotalDuration);

        m_AudioSource.volume = m_SoundVolumeCurve.Evaluate(normalizedTime);

        // The last frame still applies the curve's end value before the component is removed.
        if (normalizedTime >= 1.0f)
        {
            Destroy(this);
        }
    }
}
