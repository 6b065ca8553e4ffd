using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's hand (one card per slot, null for an empty slot) and the draw pile of card
/// numbers, top first. Hand cards are children of this object, which must have a unit scale.
/// </summary>
public class Hand : MonoBehaviour, HandRequestBus.IHandler
{
    /// <summary>
    /// Sides of each card number, packed as Card.GetSides reads them (2 bits each: N, W, S, E).
    /// Cards 0 to 23 are every way to colour four sides with three colours, up to rotation; card
    /// 24, the centre card, has four colours (N 0, E 1, S 2, W 3).
    /// </summary>
    static readonly int[] CARD_SIDES = { 0, 1, 2, 5, 6, 9, 10, 17, 18, 21, 22, 25, 26, 34, 37, 38, 41, 42, 85, 86, 90, 102, 106, 170, 108 };

    /// <summary>
    /// Deal (slots 0 to 2) and pile with the tutorial. Introduction: card 3 (slot 1) fits east of
    /// the centre unrotated, without scoring. The next card, 8, rotated once closes 2 points north
    /// of the centre. Card 6 (slot 2) fits north of it without scoring; card 21 (slot 0) rotated
    /// once then closes two colours, at its west and its south.
    /// </summary>
    static readonly int[] TUTORIAL_ORDER = { 21, 3, 6, 8, 0, 1, 2, 4, 5, 7, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 22, 23 };

    [Tooltip("Card prefab: Card, CardEvent, SpriteRenderer and BoxCollider2D.")]
    [SerializeField] private Card m_CardPrefab;
    [SerializeField] private DrawCardActor m_DrawCardActorPrefab;
    [SerializeField] private PutbackCardActor m_PutbackCardActorPrefab;

    [Tooltip("One slot per hand card, left to right; the hand holds as many cards as there are slots.")]
    [SerializeField] private Transform[] m_CardSlots;

    [Tooltip("Where drawn cards fly from and put back cards fly to (the pile's spawn point).")]
    [SerializeField] private Transform m_CardSpawnPoint;

    [Tooltip("Preview of the coming pile cards, first is the next one.")]
    [SerializeField] private CardPreviewUISlot[] m_NextCardSlots;

    [SerializeField] private EffectExtraCards m_ExtraCardsEffect;

    [Tooltip("The size in world space that a hand card must occupy.")]
    [SerializeField] private float m_CardWorldSpaceSize = 1.5f;

    public Card[] cards { get; set; }

    private List<int> m_Pile = new List<int>();
    private List<Card> m_Drawn = new List<Card>();  ///< Cards drawn after moves, latest last.
    private List<DrawCardActor> m_Flights = new List<DrawCardActor>();
    private bool m_ShowingNextCards;

    private static float s_CardScale = 1f;
    private static int s_SortingOrder;

    protected void OnEnable()
    {
        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Connect(this, null);
    }

    protected void OnDisable()
    {
        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Disconnect(this, null);
    }

    public static float CardScale()
    {
        return s_CardScale;
    }

    /// <summary>
    /// Draws the dragged card above every card ordered before it.
    /// </summary>
    public static void PutLastCard(GameObject card)
    {
        card.GetComponent<SpriteRenderer>().sortingOrder = ++s_SortingOrder;
    }

    /// <summary>
    /// Builds the pile of the 24 cards other than the centre card (shuffled, or in the tutorial
    /// order) and deals one card per slot at once.
    /// </summary>
    public void Setup(bool tutorialEnabled)
    {
        CardState.Init();
        s_CardScale = m_CardWorldSpaceSize / DeckManager.GetSelectedDeck().cardBackSprite.bounds.size.x;

        m_Pile.Clear();
        if (tutorialEnabled)
        {
            m_Pile.AddRange(TUTORIAL_ORDER);
        }
        else
        {
            // Inserting each card at a random place gives every order the same chance.
            for (int value = 0; value < Card.N_TOTAL_CARD - 1; value++)
                m_Pile.Insert(Random.Range(0, m_Pile.Count + 1), value);
        }
        int cardsCount = m_Pile.Count;

        cards = new Card[m_CardSlots.Length];
        for (int i = 0; i < cards.Length; i++)
            DrawToSlot(i);
        update_cards();
        HideNextCards();

        HandBus.Broadcast(HandBus.Events.OnHandSetup, cards.Length, cardsCount);
    }

    /// <summary>
    /// value is the card number, 0 to 24; the card gets its packed sides and its deck face.
    /// </summary>
    public Card CreateCard(int value)
    {
        Card card = Instantiate(m_CardPrefab);
        card.name = "Card" + value;
        card.value = CARD_SIDES[value];
        card.sprite = DeckManager.GetSelectedDeck().cardSprites[value];
        return card;
    }

    public void RemoveCard(int handIndex)
    {
        cards[handIndex] = null;
    }

    public bool IsEmpty()
    {
        foreach (Card card in cards)
        {
            if (card != null)
                return false;
        }
        return true;
    }

    public bool HasCardsLeft()
    {
        return m_Pile.Count > 0;
    }

    public int GetNumCardsLeft()
    {
        return m_Pile.Count;
    }

    /// <summary>
    /// The pile's top card goes to the first empty slot. It stays hidden while a DrawCardActor
    /// flies it there from the spawn point.
    /// </summary>
    public void WithdrawNextCard()
    {
        int slot = System.Array.IndexOf(cards, null);
        if (slot < 0 || m_Pile.Count == 0)
            return;

        Card card = DrawToSlot(slot);
        PutInSlot(card);
        card.gameObject.SetActive(false);
        m_Drawn.Add(card);

        DrawCardActor actor = Fly(m_DrawCardActorPrefab, card);
        m_Flights.Add(actor);
        actor.onComplete = (SplineFollowerActor follower) => {
            m_Flights.Remove(actor);
            card.gameObject.SetActive(true);
            HandBus.Broadcast(HandBus.Events.OnCardDrawFinished, card);
        };

        SoundManager.CardDrawed();
        HandBus.Broadcast(HandBus.Events.OnCardDrawStarted, card);
    }

    /// <summary>
    /// Called once MelveviaState has restored the hand saved before the undone move. The card drawn
    /// after that move is not in it: it goes back on top of the pile and flies back there. When the
    /// pile was empty no card was drawn, and the latest drawn card is still in the hand.
    /// </summary>
    public void Undo()
    {
        int last = m_Drawn.Count - 1;
        if (last < 0 || System.Array.IndexOf(cards, m_Drawn[last]) >= 0)
            return;

        Card card = m_Drawn[last];
        m_Drawn.RemoveAt(last);
        StopFlight(card);
        m_Pile.Insert(0, CardNumber(card));
        Fly(m_PutbackCardActorPrefab, card);
    }

    /// <summary>
    /// Lays every hand card out at its slot, also a card coming back from the board.
    /// </summary>
    public void update_cards()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i] == null)
                continue;

            cards[i].handIndex = i;
            PutInSlot(cards[i]);

            Transform shadow = cards[i].transform.Find("Shadow");
            if (shadow)
                Destroy(shadow.gameObject);
        }
    }

    public void ShowNextCards()
    {
        m_ShowingNextCards = true;
        UpdateNextCards();
    }

    public void UpdateNextCards()
    {
        Deck deck = DeckManager.GetSelectedDeck();
        for (int i = 0; i < m_NextCardSlots.Length; i++)
        {
            bool visible = m_ShowingNextCards && i < m_Pile.Count;
            m_NextCardSlots[i].gameObject.SetActive(visible);
            if (visible)
                m_NextCardSlots[i].cardImage.sprite = deck.cardSprites[m_Pile[i]];
        }
    }

    public void HideNextCards()
    {
        m_ShowingNextCards = false;
        UpdateNextCards();
    }

    /// <summary>
    /// Every hand card goes to the bottom of the pile and the top cards take their slots. The old
    /// cards slide out and the new ones in with EffectExtraCards; cards stay locked until it ends.
    /// </summary>
    public void ExtraCards()
    {
        List<int> oldValues = new List<int>();
        List<GameObject> oldCards = new List<GameObject>();
        List<GameObject> newCards = new List<GameObject>();
        for (int i = 0; i < cards.Length && m_Pile.Count > 0; i++)
        {
            Card old = cards[i];
            if (old == null)
                continue;

            StopFlight(old);
            old.gameObject.SetActive(true);
            oldValues.Add(CardNumber(old));
            oldCards.Add(old.gameObject);
            HandBus.Broadcast(HandBus.Events.OnCardBack, old);

            Card card = DrawToSlot(i);
            PutInSlot(card);
            newCards.Add(card.gameObject);
            HandBus.Broadcast(HandBus.Events.OnCardDrawStarted, card);
        }
        m_Pile.AddRange(oldValues);
        // Undo is off after extra cards, and the old cards are gone.
        m_Drawn.Clear();
        UpdateNextCards();

        EffectExtraCards.obj_old = oldCards.ToArray();
        EffectExtraCards.obj_new = newCards.ToArray();
        EffectExtraCards.starting();
        CardState.Locked();
        StartCoroutine(EndExtraCards(newCards));
    }

    /// <summary>
    /// The effect hides final_place when it starts and shows it again, with the new cards, when
    /// it ends.
    /// </summary>
    IEnumerator EndExtraCards(List<GameObject> newCards)
    {
        yield return null;
        while (!m_ExtraCardsEffect.final_place.activeSelf)
            yield return null;

        update_cards();
        CardState.Unlocked();
        foreach (GameObject card in newCards)
            HandBus.Broadcast(HandBus.Events.OnCardDrawFinished, card.GetComponent<Card>());
    }

    Card DrawToSlot(int slot)
    {
        Card card = CreateCard(m_Pile[0]);
        m_Pile.RemoveAt(0);
        card.handIndex = slot;
        cards[slot] = card;
        return card;
    }

    void PutInSlot(Card card)
    {
        card.transform.SetParent(transform);
        card.transform.position = m_CardSlots[card.handIndex].position;
        card.transform.rotation = Quaternion.Euler(0f, 0f, card.rotation * 90f);
        card.transform.localScale = Vector3.one * s_CardScale;
    }

    /// <summary>
    /// A DrawCardActor flies from the spawn point to the card's slot; a PutbackCardActor flies the
    /// same spline backwards.
    /// </summary>
    DrawCardActor Fly(DrawCardActor prefab, Card card)
    {
        DrawCardActor actor = Instantiate(prefab);
        actor.transform.SetParent(transform, false);
        actor.transform.localScale = Vector3.one * s_CardScale;
        actor.SetSourcePosition(m_CardSpawnPoint.position);
        actor.SetTargetPosition(m_CardSlots[card.handIndex].position);
        actor.card = card;
        actor.faceSprite = card.sprite;
        actor.backSprite = DeckManager.GetSelectedDeck().cardBackSprite;
        actor.FixPosition();
        return actor;
    }

    void StopFlight(Card card)
    {
        DrawCardActor actor = m_Flights.Find((DrawCardActor a) => a.card == card);
        if (actor != null)
        {
            m_Flights.Remove(actor);
            Destroy(actor.gameObject);
        }
    }

    static int CardNumber(Card card)
    {
        return System.Array.IndexOf(CARD_SIDES, card.value);
    }

    // From HandRequestBus.IHandler
    void HandRequestBus.IHandler.LockCardRotationAtIndex(int index)
    {
        if (cards[index])
            cards[index].m_CardRotationLock = true;
    }

    void HandRequestBus.IHandler.UnlockCardRotationAtIndex(int index)
    {
        if (cards[index])
            cards[index].m_CardRotationLock = false;
    }

    void HandRequestBus.IHandler.LockCardAtIndex(int index)
    {
        if (cards[index])
            cards[index].m_CardLock = true;
    }

    void HandRequestBus.IHandler.UnlockCardAtIndex(int index)
    {
        if (cards[index])
            cards[index].m_CardLock = false;
    }

    Vector3 HandRequestBus.IHandler.GetPositionByIndex(int index)
    {
        return m_CardSlots[index].position;
    }
}
