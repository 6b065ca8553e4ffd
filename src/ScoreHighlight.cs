using UnityEngine;

/// <summary>
/// Highlight shown on one dot of a scoring path. Given the side the path came in by and the side it
/// leaves by, it turns from one to the other over animationDuration (90 degrees about z per side
/// index, as ScoreUtility places score pops). It stays until a DestroyHighlight request.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class ScoreHighlight : MonoBehaviour, ScoreHightlightRequestBus.IHandler
{
    public float animationDuration = 0.3f;

    private float m_Turn;
    private float m_AppliedTurn;
    private float m_StartTime;
    private bool m_Turning;

    void OnEnable()
    {
        EBus<ScoreHightlightRequestBus.IHandler, ScoreHightlightRequestBus.Traits>.Connect(this);
    }

    void OnDisable()
    {
        EBus<ScoreHightlightRequestBus.IHandler, ScoreHightlightRequestBus.Traits>.Disconnect(this);
    }

    void Update()
    {
        if (!m_Turning)
            return;

        float t = animationDuration > 0f ? Mathf.Clamp01((Time.time - m_StartTime) / animationDuration) : 1f;
        // Rotates by what is left of the turn at t, so the highlight ends exactly on the leaving side.
        float turn = Mathf.Lerp(0f, m_Turn, t);
        transform.Rotate(0f, 0f, turn - m_AppliedTurn);
        m_AppliedTurn = turn;
        m_Turning = t < 1f;
    }

    public void SetSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Faces previousSide at once, then turns the short way to side; opposite sides turn half a
    /// circle counterclockwise. For example sides 3 then 0 turn +90 degrees.
    /// </summary>
    public void SetAnimationParams(int previousSide, int side)
    {
        int steps = ((side - previousSide) % 4 + 4) % 4;
        m_Turn = (steps == 3 ? -1 : steps) * 90f;
        m_AppliedTurn = 0f;
        m_StartTime = Time.time;
        m_Turning = true;
        transform.Rotate(0f, 0f, previousSide * 90f);
    }

    public void DestroyHighlight()
    {
        Destroy(gameObject);
    }
}
