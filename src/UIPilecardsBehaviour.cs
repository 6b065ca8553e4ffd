using UnityEngine;
using UnityEngine.UI;

public class UIPilecardsBehaviour : UISlotBehaviour, HandBus.IHandler 
{
    [Tooltip("The positions from where the DrawCardActor should be spawnned at.")]
    [SerializeField]
    private GameObject m_CardSpawnPoint;

    [Tooltip("The object used to render the card's back.")]
    [SerializeField]
    private UnityEngine.EventSystems.UIBehaviour m_PilecardsBack;

    [Tooltip("The object used to render the pilecard's side.")]
    [SerializeField]
    private Image m_PilecardsSide;

    [Tooltip("The pilecards' width in pixels. This will be used in order to change the size of the pilecard when new cards are drawn.")]
    [SerializeField]
    private float m_PilecardWidthInPixels = 15f;

    // References for RectTransforms, which properties will be updated with respect to the cards' drawing.
    private RectTransform m_CardSpawnPointTransform;
    private RectTransform m_PilecardsBackTransform;

    // Private variables.
    private int m_CurrentCards = 0;  ///< Correnct amount of cards on hand.
    /// <summary>
    /// Starts at 24 until OnHandSetup replaces it. It is the divisor for offsets and fill, so it
    /// must be nonzero.
    /// </summary>
    private int m_TotalCards = 24;  ///< Total amount of cards for the main player.

    /// <summary>
    /// Hides the base Awake with new and calls it first, then caches the transforms used on every
    /// draw.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();
        // Initialize transforms.
        m_CardSpawnPointTransform = m_CardSpawnPoint.GetComponent<RectTransform>();
        m_PilecardsBackTransform = m_PilecardsBack.GetComponent<RectTransform>();
    }

    protected void OnEnable()
    {
        // Paired with Disconnect in OnDisable, so hand events reach this pile only while it is
        // enabled.
        EBus<HandBus.IHandler, HandBus.Traits>.Connect(this, null);
    }

    protected void OnDisable()
    {
        EBus<HandBus.IHandler, HandBus.Traits>.Disconnect(this, null);
    }

    /// <summary>
    /// The count is signed: +1 moves the pile back on a draw, -1 moves it forward on a return or
    /// undo.
    /// </summary>
    private void MovePilecardsBack(int cardsCount)
    {
        m_CurrentCards += cardsCount;

        // Calculates the total offset to be applied to the given RectTransforms.
        float totalOffset = (float)cardsCount / m_TotalCards;
        Vector3 movingOffset = new Vector3(totalOffset * m_PilecardWidthInPixels, 0, 0);

        // If pilecards won't be visible anymore, will be disabled.
        bool shouldBeActive = m_CurrentCards < m_TotalCards;
        m_PilecardsBack.gameObject.SetActive(shouldBeActive);
        m_PilecardsSide.gameObject.SetActive(shouldBeActive);

        // Apply required offset to UI elements (move back), also while hidden, so a card put back
        // after the last draw moves them to where they were.
        m_CardSpawnPointTransform.localPosition = m_CardSpawnPointTransform.localPosition + movingOffset;
        m_PilecardsBackTransform.localPosition = m_PilecardsBackTransform.localPosition + movingOffset;

        if (shouldBeActive)
        {
            // Set the current amount of cards. This will update the size of the pilecardsside.
            m_PilecardsSide.fillAmount = 1 - (float)m_CurrentCards/m_TotalCards;
        }
    }
    // From HandBus.IHandler
    public void OnHandSetup(int cardsOnHand, int cardsCount)
    {
        // Only stores the counts. Positions and fill stay as they are until the next draw or
        // return.
        m_CurrentCards = cardsOnHand;
        m_TotalCards = cardsCount;
    }

    public void OnCardDrawStarted(Card card)
    {
        // DrawCard has started.
        this.MovePilecardsBack(1);
    }

    /// <summary>
    /// The count already changed when the draw started, so nothing remains to do here.
    /// </summary>
    public void OnCardDrawFinished(Card card)
    {
    }

    public void OnCardBack(Card card)
    {
        // Card is back. Set pilecards forward.
        this.MovePilecardsBack(-1);
    }

    public void OnHandUndo()
    {
        // An undo returns one card to the pile, the same as OnCardBack.
        this.MovePilecardsBack(-1);
    }
}
