/*
 * Animates a score sprite that appears beside a card and, over animationDuration seconds, either
 * grows and then fades while rising, or flies along a Hermite curve toward a projected score
 * position, and then destroys itself. SetPosition must be called first. It places the object, aims
 * the curve and calls Setup, which resets the clock, plays the sound, raises OnScoreDone and draws
 * the first frame. Update then feeds the clamped progress through Animate. Both animation paths
 * lock cards through CardState, and AnimationDone unlocks them.
 */
using UnityEngine;

public class ScoreSingle : MonoBehaviour {

    public delegate void ScoreDone(int points);
    /// <summary>
    /// Raised with 1 point from Setup, so it fires when the animation starts rather than when it
    /// ends.
    /// </summary>
    public static event ScoreDone OnScoreDone;

    [Header("General Settings")]
    public float minSize = 1f;
    public float maxSize = 2f;
    public float distanceFromCardCenter = 2f;

    [Header("Animation Settings")]

    public float animationDuration = 1f;
    public AnimationCurve animationSpeedCurve = AnimationCurve.Linear (0f, 0f, 1f, 1f);

    public TrailRenderer trailRendererRef;

    public enum AnimationType {
        Fade, Spline
    }
    public AnimationType animationType;

    [Tooltip("The hermite curve to be used in the animation.")]
    public HermiteCurve hermiteCurve;
    [Tooltip("Minimal adjustment along the X axis, in the Hermite Curve.")]
    public float minHermite = 0.5f;
    [Tooltip("Maximal adjustment along the X axis, in the Hermite Curve.")]
    public float maxHermite = 1f;

    SpriteRenderer m_SpriteRenderer;

    enum AnimPhase {
        NONE,
        UPING,
        FADING,
        DONE
    }

    float m_ElapsedTime;

    Vector3 m_SourcePosition;
    Vector3 m_TargetPosition;
    bool m_Done = false;
    /// <summary>
    /// The phase is written after each frame's work, so each frame acts on the phase chosen the
    /// frame before. NONE, the default, does nothing on the first call.
    /// </summary>
    AnimPhase m_AnimPhase;

    protected void Start () {
        m_SpriteRenderer = transform.GetComponent<SpriteRenderer> ();

        // Bends the curve sideways by a random amount between minHermite and maxHermite, to a
        // random side, so repeated scores take different paths.
        hermiteCurve.scale.x = Random.Range (minHermite, maxHermite) * MathUtils.GetRandomSign ();

        if (trailRendererRef) {
            trailRendererRef.sortingLayerID = m_SpriteRenderer.sortingLayerID;
            // One sorting order below the sprite, so the trail draws behind it.
            trailRendererRef.sortingOrder = m_SpriteRenderer.sortingOrder - 1;
        }

    }

    void Setup () {
        m_ElapsedTime = 0f;

        GetComponent <AudioSource>().Play();

        if (OnScoreDone != null) {
            OnScoreDone (1);
        }

        // Draws the progress-0 frame at once. For Fade this only moves the phase from NONE to
        // UPING.
        Animate (0f);
    }

    protected void Update () {
        m_ElapsedTime += Time.deltaTime;
        // InverseLerp clamps to 0..1. With a 2 s duration, 0.5 s elapsed gives 0.25, and anything
        // past 2 s stays 1.
        float perc = Mathf.InverseLerp (0f, animationDuration, m_ElapsedTime);
        Animate (perc);
    }

    void Animate (float perc) {
        switch (animationType) {
            case AnimationType.Fade:
                FadeAnimate (perc);
                break;
            case AnimationType.Spline:
                SplineAnimate (animationSpeedCurve.Evaluate(perc));
                break;
            default:
                break;
        }
    }

    void SetAlpha (SpriteRenderer sp, float alpha) {
        Color color = sp.color;
        color.a = alpha;
        sp.color = color;
    }

    void FadeAnimate (float perc) {
        switch (m_AnimPhase) {
            case AnimPhase.UPING:
                CardState.Locked ();
                // perc * 2 makes the growth finish at half time. Lerp clamps, so perc 0.25 gives
                // the midpoint size and perc 0.5 gives maxSize.
                transform.localScale = Vector3.one * Mathf.Lerp (minSize, maxSize, perc * 2);
                break;

            case AnimPhase.FADING:
                CardState.Locked ();
                // Alpha falls from 1 at perc 0.5 to 0 at perc 1; at 0.75 it is 0.5. The sprite
                // also rises 0.05 units every frame, so how far it climbs depends on frame rate.
                SetAlpha (m_SpriteRenderer, 1 - 2 * (perc - 0.5f));
                var tp = transform.position;
                tp.y += .05f;
                transform.position = tp;
                break;

            case AnimPhase.DONE:
                AnimationDone ();
                break;
            default:
                break;
        }

        // DONE is set when perc reaches 1 but is acted on in the next frame's switch.
        if (perc >= 1f) {
            m_AnimPhase = AnimPhase.DONE;
        } else if (perc >= 0.5f) {
            m_AnimPhase = AnimPhase.FADING;
        } else if (perc >= 0f) {
            m_AnimPhase = AnimPhase.UPING;
        }

    }

    public void SplineAnimate (float perc) {
        transform.position = hermiteCurve.EvaluateWS(perc);

        transform.localScale = Vector3.one * Mathf.Lerp (minSize, maxSize, perc);

        if (m_AnimPhase == AnimPhase.DONE) {
            AnimationDone ();
        }

        if (perc >= 1f) {
            m_AnimPhase = AnimPhase.DONE;
        }
    }

    void AnimationDone () {
        CardState.Unlocked ();
        SetAlpha (m_SpriteRenderer, 0f);

        // Destroy is requested only once even if AnimationDone runs again before the object is
        // gone. The unlock and the zero alpha are repeated on each such call.
        if (!m_Done) {
            m_Done = true;
            Destroy (gameObject);
        }
    }

    public void SetPosition (Card card, int side, Vector3 scorePosition) {
        m_Done = false;
        MelveviaGameMode mode = GameplayStatics.GetGameMode<MelveviaGameMode> ();

        // side picks one of four directions around the card. Side 1 rotates up by 90 degrees about
        // Z, giving an offset of (-distanceFromCardCenter, 0, 0).
        float angle = side * 90;
        var axisRotation = Quaternion.Euler (0f, 0f, angle);
        var direction = axisRotation * (Vector3.up * distanceFromCardCenter);
        transform.position = card.transform.position;
        // The offset is added to the local position, so it is measured in the parent's space.
        transform.localPosition += direction;
        transform.localRotation = Quaternion.Euler (0f, 0f, side * 90 + 190f);

        m_SourcePosition = transform.position;
        hermiteCurve.position = m_SourcePosition;

        m_TargetPosition = mode.ProjectPositionOnGameLayer (scorePosition, GameLayer.BoardLayer);

        if (animationType == AnimationType.Spline) {
            Vector3 p = m_TargetPosition - m_SourcePosition;
            hermiteCurve.length = p.magnitude;
            // The curve length is set to the source-to-target distance, and its up axis is aimed
            // along that line.
            hermiteCurve.orientation = Quaternion.LookRotation (transform.forward, p);
        }

        Setup ();

    }

}
