using System;
using TutorialUtils;

public class TutorialStep_WaitAction : TutorialStep
{
    public TutorialStep m_SubStep;  // The given tutorial step will be processed.
    public Func<TutorialContext, bool> m_CompletionAction;  // If completed, tutorial step is done.

    private bool m_Done;
    private bool m_Skipped;

    public override void Tick(TutorialContext ctx)
    {
        base.Tick(ctx);
        if (m_SubStep != null)
        {
            m_SubStep.Tick(ctx);
        }

        // The sub step ticks every frame, even after the condition is met, so it can finish the
        // skip that IsDone waits for.
        if (m_Skipped) return;

        // A null completion action completes the step on its first tick.
        m_Done = m_Done || m_CompletionAction == null || m_CompletionAction(ctx);
        if (m_Done)
        {
            // Process sub step as skipped; a skip it refuses (mid-fade) is asked again next tick.
            m_Skipped = m_SubStep == null || m_SubStep.ProcessSkipAction();
        }
    }

    public override bool IsDone()
    {
        return m_Done && (m_SubStep == null || m_SubStep.IsDone());
    }
}
