/*
 * Plays the tutorial through Session's input commands, reading each message from the
 * TutorialMessageUISlot and acting only once its CanvasGroup is fully opaque. The first test
 * follows all twelve lessons and checks the final board, the scores and the released locks. The
 * second checks that clicks during fades, camera pans and wrong moves are ignored, and that each
 * lesson waits for its own action. One test reaches the tutorial through StartGame(tutorial:
 * true), the other through PlayButton and TutorialYesButton.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class TutorialTests
    {
        /// <summary>
        /// Reads the current tutorial text; with no message slot it fails on null, so callers that
        /// may run before the slot exists check Play.Find first, as the second test's Until does.
        /// </summary>
        static string Message => Play.Find<TutorialMessageUISlot>().transform.Find("TutorialMessageText").GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>
        /// The message's opacity; the tests treat 1 as fully faded in.
        /// </summary>
        static float Opacity => Play.Find<TutorialMessageUISlot>().GetComponent<CanvasGroup>().alpha;

        /// <summary>Waits for the message to be fully shown, then clicks it away.</summary>
        static void Read(Session session, string message)
        {
            // Matching by prefix lets lessons name only a message's opening words; waiting for
            // full opacity matters because clicks made during a fade are ignored.
            session.Until(() => Message.StartsWith(message) && Opacity >= 1f);
            session.Click("TutorialBackground", 0f);
        }

        [Fact]
        public void TheTutorialIsPlayedToItsEndByFollowingItsMessages() => Isolated.Run(() =>
        {
            var session = Play.Boot().StartGame(tutorial: true);
            var game = Play.Game;
            // Each message, then what it asks: drag the hand card at an index to a cell, or tap it (x -1).
            var lessons = new (string message, int index, int x, int y)[]
            {
                ("Melvevia4 starts with this", -1, 0, 0),
                ("You can place new cards on the board", -1, 0, 0),
                ("Drag a card to the board", 1, 51, 50),
                ("You can also rotate the cards", 1, -1, 0),
                ("If you close a sequence", -1, 0, 0),
                ("Drag this card to score 2 points", 1, 50, 49),
                ("Close two sequences of different", -1, 0, 0),
                ("Let's give it a try!", -1, 0, 0),
                ("First place this card", 2, 50, 48),
                ("Now rotate this card", 0, -1, 0),
                ("Lastly, place this card to score a double match", 0, 51, 49),
                ("Now you are ready to go!", -1, 0, 0),
            };
            foreach (var (message, index, x, y) in lessons)
            {
                Read(session, message);
                // Lessons with index -1 only need their message dismissed.
                if (index < 0) continue;
                session.Wait(0.5f);
                string card = game.hand.cards[index].name;
                // Run returns an empty string for a command it carries out; the card name is read
                // now because the index refers to the hand as it stands after earlier placements.
                Assert.Equal(string.Empty, session.Run(x < 0 ? "tap " + card : "drag " + card + " " + x + " " + y));
                // Taps are not checked here; a drag must leave that very card on its cell.
                if (x >= 0) Assert.Equal(card, game.board.GetCard(x, y).name);
            }
            session.Wait(1f);
            // Cells are listed in the order the lessons placed them, so each expected name lines
            // up with its drag.
            Assert.Equal(new[] { "Card3", "Card8", "Card6", "Card21" }, new[] { (51, 50), (50, 49), (50, 48), (51, 49) }.Select(p => game.board.GetCard(p.Item1, p.Item2).name));
            // Play.Text is passed as a method group, reading the four score fields as strings.
            Assert.Equal(new[] { "1", "1", "0", "011" }, new[] { "SingleScore", "DoubleScore", "TripleScore", "ScoreDisplay" }.Select(Play.Text));
            var overlay = Play.Find<TutorialManager>().GetComponent<CanvasGroup>();
            // The fade-out stops one frame short of transparent.
            Assert.True(overlay.alpha < 0.1f);
            // After the end the overlay no longer takes clicks, the camera is free, the game is in
            // PLAY and no hand card keeps a placement or rotation lock.
            Assert.False(overlay.blocksRaycasts);
            Assert.False(CameraController.blockCamera);
            Assert.Equal(MelveviaGame.GameState.PLAY, game.state);
            Assert.All(game.hand.cards, c => Assert.False(c.m_CardLock || c.m_CardRotationLock));
        });

        [Fact]
        public void TutorialMessagesSkipOnlyOnceShownAndLessonsAcceptOnlyTheirMove() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("PlayButton", 1f);
            session.Click("TutorialYesButton", 0f);
            // Waits up to 20 s for the slot to exist before reading Message, which would otherwise
            // fail on a missing slot.
            session.Until(() => Play.Find<TutorialMessageUISlot>() != null && Message.StartsWith("Melvevia4"), 20f);
            var game = Play.Game;
            // Saved so the test can show later that a pan during the tutorial leaves the camera
            // where it was.
            var camera = Camera.main.transform.position;
            // Still fading in: the click is ignored.
            session.Click("TutorialBackground", 1f);
            Assert.StartsWith("Melvevia4", Message);
            // This click lands after the fade-in and dismisses the first message, as the next
            // check shows.
            session.Click("TutorialBackground", 0.1f);
            // Fading out, then the next fading in: clicks are ignored.
            session.Click("TutorialBackground", 1f);
            Assert.StartsWith("You can place", Message);
            session.Run("pan 300 0");
            // A distance of 0 means the pan command did not move the camera.
            Assert.Equal(0f, Vector3.Distance(camera, Camera.main.transform.position));
            Read(session, "You can place");
            Read(session, "Drag a card");

            // The gesture loops from the hand to the cell until the move is made.
            var gesture = Session.Find("TutorialHand");
            int arrivals = 0;
            bool there = false;
            // 4.5 × 60 = 270 frames; counting only frames where the hand newly comes within 1 unit
            // of (150,0,0) expects two completed trips in that span.
            for (int frame = 0; frame < 4.5f * 60; frame++)
            {
                session.Frames(1);
                bool now = Vector3.Distance(gesture.transform.localPosition, new Vector3(150f, 0f, 0f)) < 1f;
                arrivals += now && !there ? 1 : 0;
                there = now;
            }
            Assert.Equal(2, arrivals);
            // Only the card at index 1, only on the lesson's cell.
            var locked = game.hand.cards[0];
            var home = locked.transform.localPosition;
            // The command itself succeeds (empty reply), but the locked card returns to where it
            // was.
            Assert.Equal(string.Empty, session.Run("drag " + locked.name + " 51 50"));
            Assert.Equal(0f, Vector3.Distance(home, locked.transform.localPosition));
            // Turning a card here does not count for the rotation lesson later.
            session.Click(locked.name, 0.3f);
            var card = game.hand.cards[1];
            // The cell (50,49) would match its neighbours, yet the drop is refused because the
            // lesson asks for (51,50).
            Assert.True(game.board.NeighboursMatch(50, 49, card));
            session.Run("drag " + card.name + " 50 49");
            Assert.Null(game.board.GetCard(50, 49));
            Assert.True(((GamePlayScreenBehaviours)ScreenBehaviours.current).invalidMoveMessage.activeSelf);
            session.Wait(1.5f);
            session.Run("drag " + card.name + " 51 50");
            Assert.Same(card, game.board.GetCard(51, 50));
            session.Wait(0.2f);
            // Once the move is made, the gesture image is fully transparent.
            Assert.Equal(0f, gesture.GetComponent<UnityEngine.UI.Image>().color.a);
            // The next lesson waits for the drawn card to land.
            session.Until(() => Message.StartsWith("You can also rotate"));
            // By the time the rotation message appears, the drawn card at index 1 is active in the
            // hand.
            Assert.True(game.hand.cards[1].gameObject.activeSelf);
            Read(session, "You can also rotate");
            // Three seconds without a tap leave the message up: the lesson waits for its own
            // action.
            session.Wait(3f);
            Assert.StartsWith("You can also rotate", Message);
            // Tapping card 1 completes the rotation lesson, even though card 0 was turned earlier.
            session.Click(game.hand.cards[1].name, 0f);
            Read(session, "If you close a sequence");
        });
    }
}
