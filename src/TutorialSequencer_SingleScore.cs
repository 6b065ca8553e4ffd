/// <summary>
/// Teaches the single score: a rules override is set and only index 1 can be dragged before two
/// messages explain the scoring. A gesture from x 0 in the hand up to the board loops until one
/// placement is counted. The sequence then waits for one draw, clears the override and unlocks all
/// three indices.
/// </summary>
public class TutorialSequencer_SingleScore : TutorialSequencer {
	protected override TutorialStep_Sequence CreateSequence() {
		return new TutorialStep_Sequence() {
            m_SubSteps = new TutorialStep[] {
                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Reset to 0 because the introduction left both counters at 1 or more,
                        // which would satisfy the waits below at once.
                        ctx.m_CardsDrawn = 0;
                        ctx.m_CardsPlaced = 0;

                        // Set before the messages rather than just before the gesture, so the
                        // override is already in force while the text is shown.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.SetRulesOverride, new TutorialGameBoardRulesOverride() { x = 50, y = 49 });
                        // Only the card at index 1 can be dragged, and it cannot be rotated.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 2);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardRotationAtIndex, 1);
                    }
                },

                new TutorialStep_ShowMessage() {
                    message = "If you close a sequence\nof triangles with the same color,\nyou score the sum of triangles\nin the sequence"
                },

                new TutorialStep_ShowMessage() {
                    message = "Drag this card to score 2 points"
                },

                new TutorialStep_WaitAction() {
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(0f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(0f, 150f, 0f),
                    },
                    m_CompletionAction = (ctx) => ctx.m_CardsPlaced >= 1
                },

                new TutorialStep_WaitAction() {
                    m_CompletionAction = (ctx) => ctx.m_CardsDrawn >= 1
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // The override stays until the draw after the placement has been counted;
                        // DoubleScore sets its own override when it needs one.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.ClearRulesOverride);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 2);
                    }
                },
            }
        };
	}
}
