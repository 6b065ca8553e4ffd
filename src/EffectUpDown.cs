using UnityEngine;

/// <summary>
/// Short hop of the score display when a single point lands: up by amount and back down over
/// duration, ending on the position it had when it woke.
/// </summary>
public class EffectUpDown : MonoBehaviour
{
    public static EffectUpDown instance { get; private set; }

    public float duration = 0.2f;
    public float amount = 0.3f;

    private Vector3 m_RestPosition;
    private float m_StartTime;
    private bool m_Playing;

    /// <summary>
    /// The first instance becomes the shared one reached by enable.
    /// </summary>
    void Awake()
    {
        if (instance == null) {
            instance = this;
        }
        m_RestPosition = transform.localPosition;
    }

    /// <summary>
    /// Starts the hop; a point landing during a hop starts it again from where it is.
    /// </summary>
    public static void enable()
    {
        if (instance) {
            instance.m_StartTime = Time.time;
            instance.m_Playing = true;
        }
    }

    void Update()
    {
        if (!m_Playing)
            return;

        float t = duration > 0f ? (Time.time - m_StartTime) / duration : 1f;
        Vector3 position = m_RestPosition;
        if (t >= 1f) {
            m_Playing = false;
        } else {
            // Half a sine wave: 0 at the start, amount halfway, 0 again at the end.
            position.y += amount * Mathf.Sin(t * 180f * Mathf.Deg2Rad);
        }
        transform.localPosition = position;
    }
}
