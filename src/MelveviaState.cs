/*
 * Keeps shared round state behind static methods that forward to the first instance to wake, and
 * they do nothing when no instance exists. It tracks the type of the last move, the selected
 * boost, and the faint preview cards that hint boosts place on the board. It also keeps a stack of
 * snapshots: SaveCurrentState records the scores, a copy of the hand, and the placed card with its
 * slot, and Undo rolls back the newest snapshot's scores, hand and board slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class MelveviaState : MonoBehaviour
{
    public enum Move
    {
        NONE = 0,
        CARD,
        BOOST_BEST_PLAY,
        BOOST_EXTRA_CARDS,
        BOOST_ILUMINA,
        BOOST_NEXT_CARD,
        BOOST_UNDO,
        BOOST_VISION
    };

    public GameBoard board;
    public MelveviaGame game;
    public Hand hand;

    private Boost m_CurrentBoost;
    private bool m_UndoEnabled;

    /// <summary>
    /// One undo snapshot: the placed card, its board slot, the four score values, and a copy of the
    /// hand array at save time.
    /// </summary>
    private class State
    {
        public Card card;
        public int x;
        public int y;

        public int total_score;
        public int single_score;
        public int double_score;
        public int triple_score;
        public Card[] hand_card;

        public State(Card _card,int _x, int _y) { card = _card; x=_x; y=_y; }
    }

    List<State> m_StatesStack;

    private static Move _current_move;           // Current move type
    private static bool _had_valid_move;         // True if last move is valid
    
    ///
    /// Ilumina
    ///
    private List<Card> _ilumina_list;

    ///
    /// Best play
    ///
    private List<Card> _best_play_list;
    private const float BEST_PLAY_ALPHA = 0.5f;
    private const float ILUMINA_ALPHA = 0.4f;

    /// <summary>
    /// Only the first instance to Awake claims this; later instances build their own stack, but the
    /// static calls never reach them.
    /// </summary>
    static MelveviaState instance { get; set; }
    
    protected void Awake() {
        if (!instance) {
            instance = this;
        }

        m_StatesStack = new List<State> ();

        reset_move();
    }

    static public void Setup() {

        DisableUndo();
        reset_move();
    }

    // Before any move should be called reset_move
    static public void reset_move () {
        _had_valid_move = true;
        _current_move = Move.NONE;
    }

    // When make a move should be make sure to set it's type the same
    static public void current_move (Move move) {
        // A move counts as valid only when its type differs from the previous one. After
        // reset_move the type is NONE, so a first CARD is valid, and a second CARD with no reset
        // in between is not.
        _had_valid_move = _current_move != move;
        _current_move = move;
    }

    // Check if the move that has been made is valid, if we hadn't had a move we know it's valid
    static public bool had_valid_move () {
        return _had_valid_move;
    }

    /// <summary>
    /// Show visualization cards on the board, used for BestPlay and Ilumina boosts
    /// </summary>
    /// <param name="card"></param>
    static public void ShowHintCards(Card card)
    {
        if (!instance)
        {
            return;
        }
        Boost boost = instance.m_CurrentBoost;
        if (boost)
        {
            // Exact type comparison, so subclasses of these boosts match neither branch, yet any
            // selected boost still sends the broadcast.
            bool isIlumina = boost.GetType() == typeof(BoostIlumina);
            bool isBestPlay = boost.GetType() == typeof(BoostBestPlay);
            if (isIlumina)
            {
                instance._BeginIlumina(card);
            }
            else if (isBestPlay)
            {
                instance._BeginBestPlay(card);
            }

            // Notify others
            EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
                MelveviaStateBus.Events.OnShowHintCards);
        }
    }

    /// <summary>
    /// Mirrors ShowHintCards and destroys the preview copies for whichever boost is selected now.
    /// </summary>
    static public void HideHintCards()
    {
        if (!instance)
        {
            return;
        }
        Boost boost = instance.m_CurrentBoost;
        if (boost)
        {
            bool isIlumina = boost.GetType() == typeof(BoostIlumina);
            bool isBestPlay = boost.GetType() == typeof(BoostBestPlay);
            if (isIlumina)
            {
                instance._EndIlumina();
            }
            else if (isBestPlay)
            {
                instance._EndBestPlay();
            }

            // Notify others
            EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
                MelveviaStateBus.Events.OnHideHintCards);
        }
    }

    static public void SetCurrentBoost(Boost boost)
    {
        if (!instance)
        {
            return;
        }

        // Selecting the boost that is already current returns early, with no deselect and no
        // broadcast.
        if (instance.m_CurrentBoost == boost)
        {
            return;
        }

        // The previous boost is deselected only when it was not activated. The broadcast goes out
        // before the field changes, and null is accepted to clear the selection.
        if (instance.m_CurrentBoost && !instance.m_CurrentBoost.IsActivated())
        {
            instance.m_CurrentBoost.DeselectBoost();
        }

        // Notify others
        EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
            MelveviaStateBus.Events.OnBoostSelected, boost);

        instance.m_CurrentBoost = boost;
    }

    /// <summary>
    /// Broadcasts even with no instance, though the flag then stays unset and IsUndoEnabled returns
    /// false.
    /// </summary>
    static public void EnableUndo()
    {
        if (instance)
        {
            instance.m_UndoEnabled = true;
        }

        EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
            MelveviaStateBus.Events.OnUndoEnabled);
    }

    static public void DisableUndo()
    {
        if (instance)
        {
            instance.m_UndoEnabled = false;
        }

        // Notify others
        EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
            MelveviaStateBus.Events.OnUndoDisabled);
    }

    static public bool IsUndoEnabled()
    {
        return instance && instance.m_UndoEnabled;
    }

    static public void extra_cards () {
        if (instance) {
            instance._ExtraCards();
        }
    }

    static public bool has_enough_cards () {
        // True for more than three cards left: 4 gives true and 3 gives false.
        return instance && instance.hand.GetNumCardsLeft () > 3;
    }

    static public void begin_next_card () {
        if (instance) {
            instance._BeginNextCard ();
        }
    }

    static public void update_next_card () {
        if (instance) {
            instance._UpdateNextCard ();
        }
    }

    static public void end_next_card () {
        if (instance) {
            instance._EndNextCard ();
        }
    }

    static public void Undo () {

        if (instance) {
            instance._Undo();

            // Sent whenever an instance exists, including when _Undo found too few snapshots to
            // pop.
            EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
                MelveviaStateBus.Events.OnUndo);
        }
    }

    static public void SaveCurrentState (Card card, int x, int y) {

        if (instance) {
            instance._Save(card, x, y);
        }
    }

    private void _Undo(){
        int index = m_StatesStack.Count;
        // Pops only when two or more snapshots exist, so undo never removes the earliest saved
        // one; with three saved, the third is restored and removed.
        if (index > 1) {
            index--;

            State state = m_StatesStack[index];

            // Score display
            game.score.score = state.total_score;
            // Both intScore and the shown score go back to the snapshot total.
            game.intScore = state.total_score;
            game.scoreSingle = state.single_score;
            game.scoreDouble = state.double_score;
            game.scoreTriple = state.triple_score;
            game.UpdateMatchScores();

            // Hand Display and cards list
            if (hand.cards[state.card.handIndex] != null) {
                // The object now in the slot at the snapshot card's handIndex is destroyed before
                // the saved array replaces hand.cards.
                Destroy(hand.cards[state.card.handIndex].gameObject);
            } else {
                Debug.Log("[MelveviaState] No card at index " + state.card.handIndex + " to be destroyed.");                                
            }
            
            // The undone card is marked unplaced, and the saved hand copy becomes the current
            // array before hand.Undo and update_cards run on it.
            state.card.placed = false;
            hand.cards = state.hand_card;
            hand.Undo();
            hand.update_cards();

            state.card = null;
            state.hand_card = null;

            // Board display
            board.SetCard(state.x, state.y, null);

            // The board slot is emptied first, then the snapshot leaves the stack.
            m_StatesStack.RemoveAt(index);

            // Notify
            EBus<HandBus.IHandler, HandBus.Traits>.Broadcast(
                HandBus.Events.OnHandUndo);
        }
    }

    /// <summary>
    /// The hand array is copied with Clone, a shallow copy, so the snapshot holds the same Card
    /// objects in their order at save time. Saving also drops the current boost without deselecting
    /// it or broadcasting, and it turns undo on.
    /// </summary>
    private void _Save(Card card, int x, int y){
        State state = new State(card, x, y);
        state.total_score = game.intScore;
        state.single_score = game.scoreSingle;
        state.double_score = game.scoreDouble;
        state.triple_score = game.scoreTriple;
        state.hand_card = (Card[])hand.cards.Clone();

        m_StatesStack.Add(state);
        m_CurrentBoost = null;

        // Take opportunity to enable undo
        EnableUndo();

        // notify
        EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>.Broadcast(
            MelveviaStateBus.Events.OnCardPlaced);
    }

    private void _BeginNextCard()
    {
        hand.ShowNextCards ();
    }

    private void _UpdateNextCard()
    {
        hand.UpdateNextCards ();
    }

    private void _EndNextCard()
    {
        hand.HideNextCards ();
    }

    private void _ExtraCards()
    {
        hand.ExtraCards ();
    }

    private void _BeginBestPlay(Card card)
    {
        _best_play_list = _Visualize(card, new List<Card>(), BEST_PLAY_ALPHA, true);
    }

    /// <summary>
    /// Setting the list to null makes a second hide do nothing.
    /// </summary>
    private void _EndBestPlay()
    {
        _DestroyList(_best_play_list);
        _best_play_list = null;
    }

    private void _BeginIlumina(Card card)
    {
        _ilumina_list = _Visualize(card, new List<Card>(), ILUMINA_ALPHA, false);
    }

    private void _EndIlumina()
    {
        _DestroyList(_ilumina_list);
        _ilumina_list = null;
    }

    private List<Card> _Visualize(Card card, List<Card> list, float alpha, bool hasScore)
    {
        int matches = -1;
        int score = -1;
        List<GameBoard.Position> positions = board.FindValidPositions(card, hasScore);

        // With scoring, positions sort ascending by matches and then by score, so the last one is
        // the best. Nothing is shown when that best has no match or no score.
        if (hasScore && positions.Count > 0)
        {
            positions.Sort((a, b) => a.matches == b.matches ? a.score.CompareTo(b.score) : a.matches.CompareTo(b.matches));
            int bestIndex = positions.Count - 1;
            matches = positions[bestIndex].matches;
            score = positions[bestIndex].score;

            if (matches <= 0 || score <= 0)
            {
                return list;
            }
        }

        foreach (GameBoard.Position position in positions)
        {
            if (hasScore)
            {
                // Only positions that tie the best on both matches and score get a preview; from
                // (1,4), (2,3), (2,5) and (2,5), the two (2,5) spots are shown.
                if (position.matches != matches || position.score != score)
                {
                    continue;
                }
            }

            // Without scoring, every valid position gets a copy. Each copy is a clone of the given
            // card, placed at the spot and made translucent: alpha 0.5 for best play and 0.4 for
            // ilumina. The returned list is what the End methods destroy.
            Card visualizationCard = UnityEngine.Object.Instantiate(card);
            visualizationCard.slotX = position.x;
            visualizationCard.slotY = position.y;
            board.PlaceCard(visualizationCard, position.x, position.y);
            SpriteRenderer renderer = visualizationCard.GetComponent<SpriteRenderer>();
            Color col = renderer.color;
            col.a = alpha;
            renderer.color = col;
            list.Add(visualizationCard);
        }

        return list;
    }

    private void _DestroyList(List<Card> list)
    {
        // A null list, from hiding hints that were never shown, has nothing to destroy.
        if (list == null)
        {
            return;
        }
        foreach (Card card in list)
        {
            UnityEngine.Object.Destroy(card.gameObject);
        }
    }
}
