/// <summary>
/// Runs its sub-steps in array order, ticking only the current one each call and moving past it
/// once it reports IsDone, at most one sub-step per Tick. After each sub-step tick it sets the main
/// canvas group's input flags from that step's IsInteractable, and it passes skips to the current
/// sub-step. A null array counts as done.
/// </summary>
public class TutorialStep_Sequence : TutorialStep {

    public TutorialStep[] m_SubSteps;
    int m_CurrentStepIdx;

    public override void Tick(TutorialContext ctx) {
        base.Tick(ctx);

        if (IsDone()) {
            return;
        }

        TutorialStep step = m_SubSteps[m_CurrentStepIdx];

        step.Tick(ctx);

        var isInteractable = step.IsInteractable();

        var canvasGroup = ctx.m_MainCanvasGroup;
        canvasGroup.blocksRaycasts = isInteractable;
        canvasGroup.interactable = isInteractable;

        AdvanceToNextSubstep();
    }

    public override bool IsDone() {
        return m_SubSteps == null || m_CurrentStepIdx >= m_SubSteps.Length;
    }

    public override bool ProcessSkipAction() {
        if (IsDone()) {
            return false;
        }

        TutorialStep currentStep = m_SubSteps[m_CurrentStepIdx];
        return currentStep.ProcessSkipAction();
    }

    protected void AdvanceToNextSubstep() {
        TutorialStep currentStep = m_SubSteps[m_CurrentStepIdx];
        if (currentStep.IsDone()) {
            m_CurrentStepIdx++;
        }
    }
}
