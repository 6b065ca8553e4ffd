using UnityEngine;

/// <summary>
/// Circular throbber.
/// Creates a circular throbber, where the user can define a set of sprites some of them shown in a full cycle.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class CircularThrobber : UnityEngine.EventSystems.UIBehaviour {
    [SerializeField]
    [Tooltip("The sprites to be shown in a full cycle (in order)")]
    private Sprite[] m_Sprites;

    [SerializeField]
    [Tooltip("The amount of time for a full cycle (in seconds)")]
    private float m_Period = 1f;

    private UnityEngine.UI.Image m_ImageReference; ///< To use the image source whose texture will be updated.
    private float m_SpriteDuration; ///< Controls the duration of each sprite according to the period and the amount of sprites.
    private float m_ElapsedTime; ///< To accumulate the amount of time of each sprite visualization.
    private int m_CurrentSpriteIndex = 0; ///< Stores the current sprite index which is going to be used.

    protected override void Awake()
    {
        this.m_ImageReference = GetComponent<UnityEngine.UI.Image>();
        // Each sprite gets an equal share, e.g. a 1s period with 4 sprites gives 0.25s each. At
        // least one sprite is required, or indexing below throws.
        this.m_SpriteDuration = m_Period / m_Sprites.Length;
        m_ImageReference.sprite = m_Sprites[0];
    }

    // Update is called once per frame
    protected void Update()
    {
        this.m_ElapsedTime += Time.deltaTime;
        if (this.m_ElapsedTime >= m_SpriteDuration)
        {
            this.m_CurrentSpriteIndex++;
            // Leftover time is dropped, so one frame advances at most one sprite.
            this.m_ElapsedTime = 0;

            // Wraps back to the first sprite after the last.
            if (this.m_CurrentSpriteIndex == m_Sprites.Length)
                this.m_CurrentSpriteIndex = 0;

            m_ImageReference.sprite = m_Sprites[this.m_CurrentSpriteIndex];

        }
    }
}
