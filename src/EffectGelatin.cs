using UnityEngine;

/// <summary>
/// Gelatin wobble of the score display when a bonus lands: the scale squashes and stretches (wider
/// while shorter, then the other way) and settles over duration, ending on the scale it had when it
/// woke.
/// </summary>
public class EffectGelatin : MonoBehaviour
{
    public static EffectGelatin instance { get; private set; }

    public float duration = 0.5f;
    public float amount = 0.25f;

    // Full squash-and-stretch cycles played within duration.
    const float WOBBLES = 2f;

    private Vector3 m_RestScale;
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
        m_RestScale = transform.localScale;
    }

    /// <summary>
    /// Starts the wobble; a bonus landing during a wobble starts it again from where it is.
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
        Vector3 scale = m_RestScale;
        if (t >= 1f) {
            m_Playing = false;
        } else {
            // A sine that fades out linearly, so the wobble starts strong and dies down to rest.
            float squash = amount * (1f - t) * Mathf.Sin(t * WOBBLES * 360f * Mathf.Deg2Rad);
            scale.x *= 1f + squash;
            scale.y *= 1f - squash;
        }
        transform.localScale = scale;
    }
}
