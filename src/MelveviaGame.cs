/*
 * Runs one round of card placing as a state machine advanced from Update. SETUP deals the hand and
 * the centre card, MSG_READY_GO waits for the GO message, and PLAY waits for a dragged or
 * autoplayed card. A successful placement records its matches, points and dot paths. SCORE then
 * plays the dot animations, BONUS adds extra points for double and triple matches, and CHECK_NEXT
 * either deals another card or ends the round. Two totals are kept: intScore rises at once, while
 * the shown score rises as the score animations report completion.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MelveviaGame : MonoBehaviour
{
    // the scene to go when back to menu
    const string menuLevel = "MainScreen-2.0";

    public GameBoard board;
    public Hand hand;
    public ScoreDisplay score;
    public Messages messages;

    public GameObject S_score;
    public GameObject D_score;
    public GameObject T_score;

    /// <summary>
    /// Bonus added to intScore for a two-match placement; triple_points is the bonus for three
    /// matches.
    /// </summary>
    public int double_points = 3;

    public int triple_points = 15;

    // values from last move
    GameBoard.DotPathCollection lastDots;
    int lastMatches;
    int lastScore;
    Card lastCard;
    bool gameOver;

    /// <summary>
    /// Running total that changes as soon as a move scores and that undo saves and restores; the
    /// on-screen score is kept separately in score.score.
    /// </summary>
    public int intScore;
    public int scoreSingle;
    public int scoreDouble;
    public int scoreTriple;

    public enum GameState
    {
        NONE,
        SETUP,
        MSG_READY_GO,
        PLAY,
        SCORE,
        BONUS,
        CHECK_NEXT,
        GAME_OVER
    }
    public GameState state;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialManager m_TutorialManagePrefab;

    GameState prevState;
    float stateTimeStart;
    /// <summary>
    /// Seconds since the state last changed. Update resets the start time on each change, so the
    /// handlers use it to wait out animations.
    /// </summary>
    float stateTime {
        get { return Time.time - stateTimeStart; }
    }

    public void OnCardDrag(Card card)
    {
        // Over the hand area the board's shadow is hidden; elsewhere the board shows it for this
        // card.
        if (UIHand.OverlapsWS(card.transform.position))
        {
            board.HideShadow();
        }
        else
        {
            board.ShowShadow(card);
        }
    }

    /// <summary>
    /// Returns whether the card was placed, which is false for a null card or when the board
    /// rejects the spot. FindSlot runs first because the neighbour check reads the card's slotX and
    /// slotY.
    /// </summary>
    public bool OnCardDragEnd(Card card)
    {
        board.HideShadow();
        if (card == null)
        {
            return false;
        }

        board.FindSlot(card);
        card.hasNeighbour = board.HasNeighbour(card.slotX, card.slotY);
        return MakeMove(card);
    }

    /// <summary>
    /// On success the move type is reported as CARD, the card leaves the hand at its handIndex, the
    /// results are kept for the scoring states, and the machine enters SCORE. On failure nothing
    /// changes.
    /// </summary>
    bool MakeMove(Card card)
    {
        int matches, points;
        var dots = new GameBoard.DotPathCollection();
        if (board.PutCard(card, dots, out matches, out points))
        {
            MelveviaState.current_move(MelveviaState.Move.CARD);

            hand.RemoveCard(card.handIndex);
            lastCard = card;
            lastMatches = matches;
            lastScore = points;
            lastDots = dots;
            state = GameState.SCORE;

            return true;
        }
        return false;
    }

    protected void Start()
    {
        // set higher frame rate for better animations
        Application.targetFrameRate = 60;

        // subcribe to global events
        CardEvent.Setup();
        CardEvent.OnCardDrag += OnCardDrag;
        CardEvent.OnCardDragEnd += OnCardDragEnd;

        ScoreBonus.OnScoreDone += HandleOnBonusDone;
        ScoreSingle.OnScoreDone += HandleOnScoreDone;

        // setup normal state/prevState so that Setup will run
        prevState = GameState.NONE;
        // Setup itself switches to MSG_READY_GO, so the SETUP state lasts a single frame.
        state = GameState.SETUP;
        scoreSingle = 0;
        scoreDouble = 0;
        scoreTriple = 0;
        UpdateMatchScores();

        Debug.Log("GAME STARTED");
    }

    /// <summary>
    /// Removes the same four handlers so the static events keep no reference to a destroyed game.
    /// </summary>
    protected void OnDestroy()
    {
        CardEvent.OnCardDrag -= OnCardDrag;
        CardEvent.OnCardDragEnd -= OnCardDragEnd;
        ScoreBonus.OnScoreDone -= HandleOnBonusDone;
        ScoreSingle.OnScoreDone -= HandleOnScoreDone;
    }

    /// <summary>
    /// Adds one to the shown score per call and ignores points, because the move's points already
    /// went into intScore when SCORE began.
    /// </summary>
    void HandleOnScoreDone(int points)
    {        
        score.score ++;
        EffectUpDown.enable();
        EBus<MelveviaGameBus.IHandler, MelveviaGameBus.Traits>.Broadcast(
                    MelveviaGameBus.Events.OnSingleScore, 1);
    }

    /// <summary>
    /// The tutorial flag is read before the hand is set up because hand.Setup takes it. A
    /// four-sided card is then placed in the centre as the starting card, and MelveviaState.Setup
    /// clears undo and the move tracking.
    /// </summary>
    void Setup()
    {
        bool tutorialEnabled = ShouldPlayTutorial();

        board.Setup();
        hand.Setup(tutorialEnabled);
        Card card = hand.CreateCard(Card.CARD_VALUE_4SIDED);
        board.PutInCenter(card);
        state = GameState.MSG_READY_GO;
        gameOver = false;
        MelveviaState.Setup();
    }

    /// <summary>
    /// True only when the payload casts, asks for the tutorial, and the prefab is assigned. The
    /// tutorial manager is created here as a side effect.
    /// </summary>
    bool ShouldPlayTutorial()
    {
        var tutorialEnabled = false;
        GameplayScenePayload payload = ScenePayload.Cast<GameplayScenePayload>(LoadingScreen.LoadingScreenParams.payload);
        if (payload == null)
        {
            Debug.LogError("[MelveviaGame] Error: Failed to cast payload!");
        }
        else if (payload.playTutorial) 
        {
            tutorialEnabled = true;
        }

        if (tutorialEnabled)
        {
            if (m_TutorialManagePrefab != null)
            {
                 Instantiate(m_TutorialManagePrefab);
            }
            else
            {
                Debug.LogError("[MelveviaGame] Error: Tutorial Manager Prefab is invalid");
                tutorialEnabled = false;
            }
        }

        return tutorialEnabled;
    }

    /// <summary>
    /// Adds the full bonus to the shown score, unlike the single-score handler, which adds one.
    /// </summary>
    void HandleOnBonusDone(int points)
    {
        score.score += points;
        score.Punch();
        EffectGelatin.enable();
        EBus<MelveviaGameBus.IHandler, MelveviaGameBus.Traits>.Broadcast(
                    MelveviaGameBus.Events.OnBonusScore, points);
    }


    /// <summary>
    /// Acts only on entry. The state then stays MSG_READY_GO until the GO message's callback starts
    /// the music and switches to PLAY.
    /// </summary>
    void MessageReadyGo(bool enter)
    {
        if (!enter)
        {
            return;
        }
        messages.ShowMessage(Messages.MessageType.READY, null);
        messages.ShowMessage(Messages.MessageType.GO, 
            delegate() {
                ScreenBehaviours.current.PlayBackgroundMusic(false);
                state = GameState.PLAY;
        });
    }

    /// <summary>
    ///  Used by the quick debug button to make an automatic, optimized move
    /// </summary>
    public void Autoplay()
    {
        if (state != GameState.PLAY)
        {
            return;
        }

        // find the valid position with most neighbours for all cards in hand
        GameBoard.Position bestPosition = null;
        Card bestCard = null;
        for (int i = 0; i < hand.cards.Length; i++)
        {
            var card = hand.cards[i];
            if (card == null)
            {
                continue;
            }

            var positions = board.FindValidPositions(card, false);
            if (positions.Count <= 0)
            {
                continue;
            }

            // Sorts by neighbour count, highest first, so the first entry is this card's best
            // spot.
            positions.Sort((x, y) => y.neighbours.CompareTo(x.neighbours));

            var position = positions[0];

            // The strict comparison keeps the earlier card in the hand when two cards tie.
            if (bestPosition == null || position.neighbours > bestPosition.neighbours)
            {
                bestPosition = position;
                bestCard = card;

                card.slotX = position.x;
                card.slotY = position.y;
            }
        }

        // make the move
        if (bestPosition != null)
        {
            // The neighbour flag is set before MakeMove so PutCard can read it, as after a drag.
            bestCard.hasNeighbour = board.HasNeighbour(bestCard.slotX, bestCard.slotY);
            MakeMove(bestCard);
        }
    }

    /// <summary>
    /// Nothing to do each frame; PLAY ends when a drag or Autoplay makes a move through MakeMove.
    /// </summary>
    void Play(bool enter)
    {
    }

    void Score(bool enter)
    {
        var matches = lastMatches;
        if (enter)
        {
            // On entry with matches, input is blocked for as long as the dot animation for the
            // longest path takes, and lastScore goes into intScore at once.
            if (matches > 0)
            {
                ScreenBehaviours.current.BlockInput(board.GetSingleScoreAnimationDuration(lastDots.largestPathLength));
                board.ShowDots(lastDots, score.transform.position);
                intScore += lastScore;
                Messages.MessageType message;
                switch (matches)
                {
                case 1: message = Messages.MessageType.SINGLE_MATCH; scoreSingle ++; break;
                case 2: message = Messages.MessageType.DOUBLE_MATCH; scoreDouble ++; break;
                case 3: message = Messages.MessageType.TRIPLE_MATCH; scoreTriple ++; break;
                // A match count above three returns without a message or label update, though
                // later frames still move on to BONUS.
                default: return;
                }                
                messages.ShowMessage(message, null);
                UpdateMatchScores();

            }
            else {
                // A move with no match skips the animations and the bonus entirely.
                state = GameState.CHECK_NEXT;
            }
        }
        else
        {
            // check if done playing dot animations (if any)
            if (matches > 0 && stateTime >= board.GetSingleScoreAnimationDuration(lastDots.largestPathLength))
            {
                // Uses the same duration that blocked input on entry.
                state = GameState.BONUS;
            }
        }
    }

    /// <summary>
    /// Copies the three counters into the Text component on each score object, so each of those
    /// objects must have one.
    /// </summary>
    public void UpdateMatchScores( ) {
        S_score.GetComponent<Text>().text = scoreSingle.ToString();
        D_score.GetComponent<Text>().text = scoreDouble.ToString();
        T_score.GetComponent<Text>().text = scoreTriple.ToString();
    }

    void Bonus(bool enter)
    {
        if (enter)
        {
            ScreenBehaviours.current.BlockInput(board.GetBonusScoreAnimationDuration(lastMatches));

            // check if it the last will show bonus
            int bonus;
            // Only two or three matches earn a bonus; for example, a double adds double_points
            // (initially 3) to intScore. Any other count returns with no bonus, but later frames
            // still wait out the bonus duration.
            switch (lastMatches)
            {
            case 2:
                bonus = double_points;
                break;
            case 3:
                bonus = triple_points;
                break;
            default:
                return;
            }

            intScore += bonus;

            board.ShowBonusDot(lastCard, lastMatches, bonus, score.transform.position);
        }
        else
        {
            // Check if we are still playing a message
            bool playingScoreMessage = 
                messages.IsPlayingMessage(Messages.MessageType.SINGLE_MATCH) ||
                messages.IsPlayingMessage(Messages.MessageType.DOUBLE_MATCH) ||
                messages.IsPlayingMessage(Messages.MessageType.TRIPLE_MATCH);

            // Wait for all animations to end before moving forward
            if (stateTime >= board.GetBonusScoreAnimationDuration(lastMatches) && !playingScoreMessage)
            {
                state = GameState.CHECK_NEXT;
            }
        }
    }

    void CheckNext(bool enter)
    {
        if (enter)
        {
            // Decided once, on entry: the round ends when the hand is empty or none of its cards
            // fits anywhere.
            gameOver = hand.IsEmpty() || !board.HasValidPlay(hand.cards);
        }

        if (!gameOver)
        {
            // The switch back to PLAY happens in the entry frame itself, and a card is drawn if
            // HasCardsLeft reports any.
            state = GameState.PLAY;

            // create a new random card
            if (hand.HasCardsLeft())
            {
                hand.WithdrawNextCard();
            }
        }
        else
        {
            // The ending waits more than one second in this state; entering at 10.0 s moves to
            // GAME_OVER on the first frame after 11.0 s.
            if (stateTime > 1.0f)
            {
                state = GameState.GAME_OVER;
            }
        }
    }

    void GameOver(bool enter)
    {
        if (enter)
        {
            // GoToMenu is the WELL_DONE message's callback, so the menu scene loads from that
            // message.
            messages.ShowMessage(Messages.MessageType.WELL_DONE, GoToMenu);
        }
    }

    void GoToMenu()
    {
        SceneManager.LoadScene(menuLevel);
    }

    void Update()
    {
        // check for state changes
        var stateChanged = prevState != state;
        // prevState is updated before the handler runs. A state set inside a handler therefore
        // counts as entered on the next frame, and its enter flag is true for that one call.
        prevState = state;

        if (stateChanged)
        {
            Debug.Log("GAME STATE = " + state);
            stateTimeStart = Time.time;
        }

        switch (state)
        {
        case GameState.SETUP:
            Setup();
            break;
        case GameState.MSG_READY_GO:
            MessageReadyGo(stateChanged);
            break;
        case GameState.PLAY:
            Play(stateChanged);
            break;
        case GameState.SCORE:
            Score(stateChanged);
            break;
        case GameState.BONUS:
            Bonus(stateChanged);
            break;
        case GameState.CHECK_NEXT:
            CheckNext(stateChanged);
            break;
        case GameState.GAME_OVER:
            GameOver(stateChanged);
            break;
        }
    }
}
