/*
 * Runs the in-game tutorial as a coroutine over a list of TutorialSequencer objects, ticking each
 * one's step tree once per frame against one shared TutorialContext. Awake builds the context from
 * the serialized UI slots, and the bus handlers below feed it counters (cards placed, cards drawn,
 * rotation, scores) that the steps' wait predicates read. When the GO message finishes showing,
 * four sequencers start in a fixed order, and background clicks are passed as skips to whichever
 * sequencer is running. During a run the overlay canvas group is faded in and the camera is
 * blocked; both are restored after the last sequencer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialManager : MonoBehaviour, MelveviaGameBus.IHandler, CardEventBus.IHandler, MessagesBus.IHandler, HandBus.IHandler {

    [SerializeField] private TutorialMessageUISlot m_MessageUISlot;
    [SerializeField] private TutorialGestureUISlot m_GestureUISlot;
    [SerializeField] private CanvasGroup m_CanvasGroup;
    [SerializeField] private Image m_Background;
    [SerializeField] private Button m_BackgroundButton;

    /// <summary>
    /// Assigned when the first run starts and never set back to null, so it also guards against
    /// starting a second run.
    /// </summary>
    Coroutine m_Coroutine;
    TutorialContext m_Context;
    /// <summary>
    /// The sequencer now being played; it is null between runs and during the closing fade, so
    /// background clicks do nothing then.
    /// </summary>
    TutorialSequencer m_TutorialSequencer;

	protected void Awake() {
        m_Context = new TutorialContext();
        m_Context.m_MainCanvasGroup = m_CanvasGroup;
        m_Context.m_MessageUISlot = m_MessageUISlot;
        m_Context.m_GestureUISlot = m_GestureUISlot;

        m_BackgroundButton.onClick.AddListener(OnBackgroundClicked);
	}

    protected void OnEnable() {
        EBus<MelveviaGameBus.IHandler, MelveviaGameBus.Traits>.Connect(this, null);
        EBus<CardEventBus.IHandler, CardEventBus.Traits>.Connect(this, null);
        EBus<MessagesBus.IHandler, MessagesBus.Traits>.Connect(this, null);
        EBus<HandBus.IHandler, HandBus.Traits>.Connect(this, null);
    }

    /// <summary>
    /// Disconnects in reverse order of OnEnable; a run cut short leaves the camera unblocked.
    /// </summary>
    protected void OnDisable() {
        CameraController.blockCamera = false;
        EBus<HandBus.IHandler, HandBus.Traits>.Disconnect(this, null);
        EBus<MessagesBus.IHandler, MessagesBus.Traits>.Disconnect(this, null);
        EBus<CardEventBus.IHandler, CardEventBus.Traits>.Disconnect(this, null);
        EBus<MelveviaGameBus.IHandler, MelveviaGameBus.Traits>.Disconnect(this, null);
    }

    protected void OnBackgroundClicked() {
        if (m_TutorialSequencer == null) {
            return;
        }

        // GetSequence builds the step tree lazily and caches it, so this is the same sequence the
        // coroutine is ticking; the skip goes down to its current substep.
        TutorialStep step = m_TutorialSequencer.GetSequence();
        if (step != null) {
            step.ProcessSkipAction();
        }
        else {
            Debug.LogError("[TutorialManager] TutorialSequencer doesn't have a TutorialStep_Sequence instance.");
        }
    }
	
	protected IEnumerator PlayTutorialSequencersCoroutine(TutorialSequencer[] tutorialSequencers) {

        // A null or empty list does nothing: the camera flag, the overlay flags and the alpha are
        // left untouched.
        if (tutorialSequencers == null || tutorialSequencers.Length == 0) {
            yield break;
        }

        CameraController.blockCamera = true;
        m_CanvasGroup.blocksRaycasts = true;
        m_CanvasGroup.interactable = true;

        // The overlay alpha follows the operation's progress over a duration of 0.2, so it fades
        // in before the first step runs.
        yield return new TutorialUtils.TaskOperation() {
            m_Duration = 0.2f,
            m_OnTickCb = (float progress) => { m_CanvasGroup.alpha = progress; }
        };

        // Sequencers run one after another, and each starts only when the previous sequence
        // reports IsDone. They all share m_Context, so counters left by one are still there for
        // the next unless its own actions reset them.
        foreach (TutorialSequencer tutorialSequencer in tutorialSequencers) {
            m_TutorialSequencer = tutorialSequencer;

            TutorialStep_Sequence step = tutorialSequencer.GetSequence();
            // One Tick per frame, because yield null resumes on the next frame, so a sequence
            // moves on by at most one substep per frame.
            while (!step.IsDone()) {
                step.Tick(m_Context);
                yield return null;
            }
        }

        // Cleared before the fade-out so background clicks during it are ignored.
        m_TutorialSequencer = null;

        yield return new TutorialUtils.TaskOperation() {
            m_Duration = 0.2f,
            m_OnTickCb = (float progress) => { m_CanvasGroup.alpha = 1.0f - progress; }
        };

        // Input and the camera are released only after the fade-out has finished.
        m_CanvasGroup.blocksRaycasts = false;
        m_CanvasGroup.interactable = false;
        CameraController.blockCamera = false;
	}

    public void PlayTutorialSequencers(TutorialSequencer[] sequencer) {
        // Only one run can exist, and because m_Coroutine is not cleared afterwards, every call
        // after the first returns here.
        if (m_Coroutine != null) {
            return;
        }

        m_Coroutine = StartCoroutine(PlayTutorialSequencersCoroutine(sequencer));
    }

    public void PlaySingleMatchTutorialSequence() {

    }

    void MelveviaGameBus.IHandler.OnSingleScore(int points) {
        // Counted once per single score; the points value is not used.
        m_Context.m_SingleScores++;
    }

    void MelveviaGameBus.IHandler.OnBonusScore(int points) {
        // A bonus of exactly 3 points counts as a double score, and any other bonus value counts
        // as a triple.
        if (points == 3) {
            m_Context.m_DoubleScores++;
        }
        else {
            m_Context.m_TripleScores++;
        }
    }

    /// <summary>
    /// CardEvent sends this only when the board took the dropped card, so each one is a placement.
    /// </summary>
    void CardEventBus.IHandler.OnCardDragEnded(Card card) {
        m_Context.m_CardsPlaced++;
    }

    void CardEventBus.IHandler.OnCardClickEnded(Card card) {
        // Any click-end on a card counts as a rotation; the rotate steps clear this flag before
        // they wait on it.
        m_Context.m_CardRotated = true;
    }

    void MessagesBus.IHandler.OnMessageShowComplete(Messages.MessageType messageType) {
        // Only the GO message starts the tutorial, and new sequencer instances are built here, so
        // each one gets a fresh step tree.
        if (messageType == Messages.MessageType.GO) {
            PlayTutorialSequencers(new TutorialSequencer[] {
                new TutorialSequencer_Introduction(),
                new TutorialSequencer_RotateCard(),
                new TutorialSequencer_SingleScore(),
                new TutorialSequencer_DoubleScore()
            });
        }
    }

    void HandBus.IHandler.OnHandSetup(int cardsOnHand, int cardsCount) {
        // A new hand resets the drawn counter; the sequencers also reset it before they wait on
        // draws.
        m_Context.m_CardsDrawn = 0;
    }

    void HandBus.IHandler.OnCardBack(Card card) {
        
    }

    void HandBus.IHandler.OnCardDrawStarted(Card card) {
        
    }

    void HandBus.IHandler.OnCardDrawFinished(Card card) {
        // The wait steps after each placement read this count, so the next instruction starts only
        // once a draw has finished.
        m_Context.m_CardsDrawn++;
    }

    void HandBus.IHandler.OnHandUndo() {
        
    }
}
