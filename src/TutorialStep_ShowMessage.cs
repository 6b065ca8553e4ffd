/// <summary>
/// Shows one message: on its first Tick it turns overlay input on, sets the text and fades the
/// message in over 0.3. From Showing it moves on only through ProcessSkipAction, which starts a 0.3
/// fade-out ending in Done; a skip in any other state is refused.
/// </summary>
public class TutorialStep_ShowMessage : TutorialStep {

    public string message;

    private enum State {
        None,
        FadingIn,
        Showing,
        FadingOut,
        Done
    }

    State m_State = State.None;

    TutorialUtils.TimeCounter m_TimeCounter = new TutorialUtils.TimeCounter(0);
    TutorialMessageUISlot m_MessageObject;

    public override void Tick(TutorialContext ctx) {
        base.Tick(ctx);

        m_TimeCounter.Tick();

        if (m_State == State.None) {
            var canvasGroup = ctx.GetMainCanvasGroup();
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;

            m_MessageObject = ctx.GetMessageObject();
            m_MessageObject.SetMessage(message);
            m_State = State.FadingIn;
            m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);
        }

        if (m_State == State.FadingIn) {
            float lerp = m_TimeCounter.Progress();
            m_MessageObject.SetOpacity(lerp);

            if (m_TimeCounter.IsDone()) {
                m_State = State.Showing;
                m_TimeCounter = new TutorialUtils.TimeCounter(5f);
            }
        }

        // Reached only through ProcessSkipAction; opacity falls as the counter progresses.
        if (m_State == State.FadingOut) {
            float lerp = m_TimeCounter.Progress();
            m_MessageObject.SetOpacity(1 - lerp);

            if (m_TimeCounter.IsDone()) {
                m_State = State.Done;
                m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);
            }
        }
        
    }

    public override bool IsDone() {
        return m_State == State.Done;
    }

    /// <summary>
    /// Always true, so while a message is up the enclosing sequence keeps the overlay interactive
    /// and blocking raycasts.
    /// </summary>
    public override bool IsInteractable() {
        return true;
    }

    public override bool ProcessSkipAction() {
        if (!base.ProcessSkipAction()) {
            return false;
        }

        // A skip during the fade-in or the fade-out returns false and changes nothing, so a click
        // cannot cut a fade short.
        if (m_State != State.Showing) {
            return false;
        }

        m_State = State.FadingOut;
        m_TimeCounter = new TutorialUtils.TimeCounter(0.3f);

        return true;
    }
}
