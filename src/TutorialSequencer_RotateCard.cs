/// <summary>
/// Teaches rotation: after one message, every index is locked but index 1 gets its rotation
/// unlocked, and a gesture over that card loops until m_CardRotated turns true. TutorialManager
/// sets that flag on any card click-end. Two actions then unlock index 1 and, on the next frame,
/// all three indices.
/// </summary>
public class TutorialSequencer_RotateCard : TutorialSequencer {
	protected override TutorialStep_Sequence CreateSequence() {
		return new TutorialStep_Sequence() {
            m_SubSteps = new TutorialStep[] {

                new TutorialStep_ShowMessage() {
                    message = "You can also rotate the cards in\nyour hand by clicking on them"
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Cleared before the wait so clicks made during the introduction cannot
                        // complete it at once.
                        ctx.m_CardRotated = false;
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 1);
                        // The gesture for this wait moves only from y -700 to -710 at x 0, so the
                        // hand stays over the card at index 1 instead of travelling to the board.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardRotationAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 2);
                    }
                },

                new TutorialStep_WaitAction() { 
                    m_CompletionAction = (ctx) => ctx.m_CardRotated,
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(0f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(0f, -710f, 0f),
                    }
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // The sequence advances one substep per frame, so this unlock and the full
                        // unlock below happen on consecutive frames, and index 1 is unlocked in
                        // both.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 1);
                    }
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 2);
                    }
                },
            }
        };
	}
}
