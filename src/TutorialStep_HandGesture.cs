/*
 * Animates a hand pointer from sourcePosition to targetPosition through a state machine: fade in
 * over 0.3, move over 1, fade out over 0.3, then a 0.3 pause before starting again when loop is
 * set. While loop is true IsDone never returns true, so a looping gesture ends only through
 * ProcessSkipAction.
 */
using UnityEngine;
public class TutorialStep_HandGesture : TutorialStep {

    private enum State {
        None,
        FadingIn,
        Moving,
        FadingOut,
        Done
    }

    State m_State = State.None;

    public Vector3 sourcePosition;
    public Vector3 targetPosition;
    public bool loop = true;

    TutorialUtils.TimeCounter m_TimeCounter = new TutorialUtils.TimeCounter(0);
    TutorialGestureUISlot m_GestureObject;

	public override void Tick(TutorialContext ctx) {
        base.Tick(ctx);

        // Ticked before the state checks; each stage replaces the counter with a new one set to
        // its own duration.
        m_TimeCounter.Tick();

        // The checks are separate ifs rather than else-if, so one Tick can pass through several
        // states: for example, None sets things up and FadingIn applies its first opacity in the
        // same call.
        if (m_State == State.None) {
            var canvasGroup = ctx.GetMainCanvasGroup();
            // Overlay input is switched off here, but TutorialStep_Sequence sets both flags again
            // from IsInteractable after this Tick returns.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;

            m_GestureObject = ctx.GetGestureObject();
            m_GestureObject.SetOpacity(0.0f);
            m_GestureObject.MoveHandTo(sourcePosition);
            m_State = State.FadingIn;
            m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);
        }

        if (m_State == State.FadingIn) {
            float lerp = m_TimeCounter.Progress();
            m_GestureObject.SetOpacity(lerp);

            if (m_TimeCounter.IsDone()) {
                m_State = State.Moving;
                m_TimeCounter = new TutorialUtils.TimeCounter(1f);
            }
        }

        if (m_State == State.Moving) {
            float lerp = m_TimeCounter.Progress();
            // Linear interpolation: with the introduction's path from (0,-700) to (150,0), a
            // progress of 0.5 puts the hand at (75,-350).
            m_GestureObject.MoveHandTo(Vector3.Lerp(sourcePosition, targetPosition, lerp));

            if (m_TimeCounter.IsDone()) {
                m_State = State.FadingOut;
                m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);
            }
        }

        if (m_State == State.FadingOut) {
            float lerp = m_TimeCounter.Progress();
            m_GestureObject.SetOpacity(1f - lerp);

            if (m_TimeCounter.IsDone()) {
                m_State = State.Done;
                m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);
            }
        }

        if (m_State == State.Done) {
            if (loop) {
                if (m_TimeCounter.IsDone()) {
                    // Going back to None reruns the setup, which puts the hand at sourcePosition
                    // again at zero opacity.
                    m_State = State.None;
                }
            }
        }
	}

    public override bool IsDone() {
        return !loop && m_State == State.Done;
    }

    public override bool ProcessSkipAction() {
        loop = false;
        // Forcing Done with loop off makes IsDone true at once, and the hand is hidden with no
        // fade.
        m_State = State.Done;
        m_GestureObject.SetOpacity(0.0f);
        return true;
    }
}
