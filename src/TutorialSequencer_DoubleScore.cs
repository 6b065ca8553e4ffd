/// <summary>
/// Teaches the double match through two guided placements: first the card at hand index 2 is placed
/// unrotated, then the card at index 0 is rotated and placed. Each placement sets a board rules
/// override, shows a looping hand gesture until m_CardsPlaced reaches 1, and then waits for
/// m_CardsDrawn to reach 1. Hand locks are broadcast again at every stage, so each stage decides
/// for itself which indices can move. The last action clears the override and unlocks all three
/// indices before the closing message.
/// </summary>
public class TutorialSequencer_DoubleScore : TutorialSequencer {
	protected override TutorialStep_Sequence CreateSequence() {
		return new TutorialStep_Sequence() {
            m_SubSteps = new TutorialStep[] {

                new TutorialStep_Action() {
                    // Both counters are zeroed because the waits below count from this point, and
                    // TutorialManager keeps incrementing them across sequencers.
                    m_Action = (TutorialContext ctx) => {
                        ctx.m_CardsDrawn = 0;
                        ctx.m_CardsPlaced = 0;

                        // Indices 0 and 1 are locked, and index 2 is unlocked with its rotation
                        // locked, so index 2 is the card to drag, in its current orientation.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 2);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardRotationAtIndex, 2);
                    }
                },

                new TutorialStep_ShowMessage() {
                    message = "Close two sequences of different\ncolors to score a double match"
                },

                new TutorialStep_ShowMessage() {
                    message = "Let's give it a try!"
                },

                new TutorialStep_ShowMessage() {
                    message = "First place this card"
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Set right after the instruction messages and just before the gesture;
                        // its x and y differ from the override used for the second placement.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.SetRulesOverride, new TutorialGameBoardRulesOverride() { x = 50, y = 48 });
                    }
                },

                new TutorialStep_WaitAction() {
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(190f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(0f, 310f, 0f),
                    },
                    m_CompletionAction = (ctx) => ctx.m_CardsPlaced >= 1
                },

                new TutorialStep_WaitAction() {
                    m_CompletionAction = (ctx) => ctx.m_CardsDrawn >= 1
                },

                new TutorialStep_ShowMessage() {
                    message = "Now rotate this card"
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Cleared just before the rotate wait, so a click from earlier in the
                        // tutorial cannot satisfy it.
                        ctx.m_CardRotated = false;

                        // All three indices are locked while index 0 gets its rotation unlocked;
                        // the gesture for this wait starts at x -190 and moves only 10 units down,
                        // so it stays over that card.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardRotationAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 2);
                    }
                },

                new TutorialStep_WaitAction() {
                    m_CompletionAction = (ctx) => ctx.m_CardRotated,
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(-190f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(-190f, -710f, 0f),
                    }
                },

                new TutorialStep_ShowMessage() {
                    message = "Lastly, place this card to score a double match"
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Zeroed again so the second placement and its draw count from 0, since
                        // the first placement left both counters at 1 or more.
                        ctx.m_CardsPlaced = 0;
                        ctx.m_CardsDrawn = 0;

                        // This override replaces the first one for the second placement. Across
                        // the sequencers, a gesture's source x pairs with the one draggable index:
                        // -190 with index 0, 0 with index 1 and 190 with index 2.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.SetRulesOverride, new TutorialGameBoardRulesOverride() { x = 51, y = 49 });
                        // Index 0, now rotated, is the only unlocked index, and its rotation is
                        // locked again so the orientation chosen above stays as it is.
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardRotationAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.LockCardAtIndex, 2);
                    }
                },

                new TutorialStep_WaitAction() {
                    m_SubStep = new TutorialStep_HandGesture() {
                        sourcePosition = new UnityEngine.Vector3(-190f, -700f, 0f),
                        targetPosition = new UnityEngine.Vector3(190f, 190f, 0f),
                    },
                    m_CompletionAction = (ctx) => ctx.m_CardsPlaced >= 1
                },

                new TutorialStep_WaitAction() {
                    m_CompletionAction = (ctx) => ctx.m_CardsDrawn >= 1
                },

                new TutorialStep_Action() {
                    m_Action = (TutorialContext ctx) => {
                        // Runs only after the second draw has been counted, so no index is
                        // unlocked while the tutorial is still waiting on the hand.
                        EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>.Broadcast(GameBoardRequestBus.Events.ClearRulesOverride);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 0);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 1);
                        EBus<HandRequestBus.IHandler, HandRequestBus.Traits>.Broadcast(HandRequestBus.Events.UnlockCardAtIndex, 2);
                    }
                },

                new TutorialStep_ShowMessage() {
                    message = "Now you are ready to go!\nHave fun!"
                },
            }
        };
	}
}
