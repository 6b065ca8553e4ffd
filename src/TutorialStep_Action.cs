/*
 * Runs m_Action on its first Tick; because IsDone is always true, a sequence moves past it right
 * away.
 */
using System;

public class TutorialStep_Action : TutorialStep {

    public Action<TutorialContext> m_Action;

	public override void Tick(TutorialContext ctx) {
        base.Tick(ctx);

        if (m_Action != null) {
            m_Action(ctx);
        }
	}

    public override bool IsDone() {
        return true;
    }
}
