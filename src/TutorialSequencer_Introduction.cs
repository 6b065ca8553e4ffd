/// <summary>
/// Opens the tutorial with three messages, then guides the first placement: a rules override is
/// set, index 1 is the only index left unlocked, and a gesture from the hand to the board loops
/// until a card is placed. Once a placement and then a draw have been counted, the override is
/// cleared and all three indices are unlocked.
/// </summary>
public class TutorialSequencer_Introduction : TutorialSequencer {
	protected override TutorialStep_Sequence CreateSequence() {
		return new TutorialStep_Sequence() {
            m_SubSteps = new TutorialStep[] {

                new TutorialStep_ShowMessage() { 
                    message = "Melvevia4 starts with this\nsimple card above in\nthe center of the board"
                },

                new TutorialStep_ShowMessage() {
                    message = "You can place new cards on the board\nAs long as the colors of the new\ncard matches the cards around"
                },

                new TutorialStep_ShowMessage() {
                    message = "Drag a card to the board"
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Zeroed so the waits below count only what happens from this step on; the
                        // hand setup and earlier play may have changed them.
                        ctx.m_CardsDrawn = 0;
                        ctx.m_CardsPlaced = 0;

                        // Indices 0 and 2 are locked, and index 1 only has its rotation locked, so
                        // the card the gesture points at, starting at x 0, is the one left free to
                        // drag.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.SetRulesOverride, new TutorialGameBoardRulesOverride() { x = 51, y = 50 });
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardRotationAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 2);
                    }
                },

                new TutorialStep_WaitAction() {
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(0f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(150f, 0f, 0f),
                    },
                    m_CompletionAction = (ctx) => ctx.m_CardsPlaced > 0
                },

                new TutorialStep_WaitAction() {
                    m_CompletionAction = (ctx) => ctx.m_CardsDrawn > 0
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Released only after the draw wait, so the next sequencer starts with all
                        // three indices unlocked.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.ClearRulesOverride);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 2);
                    }
                }
            }
        };
	}
}
