/*
 * Drives the whole game through a booted session from the GameHost harness, with each test wrapped
 * in Isolated.Run: it clicks named buttons, runs text commands such as drag, tap, pan and pinch,
 * and polls conditions with Until. Start seeds UnityEngine.Random before opening the pre-game
 * panel, so a seed gives the same deal on every run and the asserts on card names and counts can
 * hold. The helpers build single moves from that. Find searches hand cards and their rotations for
 * a scored slot, Make pans, turns and drags the card there, Autoplay falls back to them when the
 * button places nothing, and Ready waits until the next move may start. Tests check board, hand
 * and pile state, screen text, boost labels and button interactivity, and the CardState rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using State = MelveviaGame.GameState;

namespace GameTests
{
    public class GameplayTests
    {
        /// <summary>A hand card, the rotation it needs and a board slot where it may go.</summary>
        sealed class Move
        {
            public Card card;
            /// <summary>
            /// Quarter turns from 0 to 3, as card.rotation holds them; Make taps the card until its
            /// rotation equals this.
            /// </summary>
            public int rotation;
            public GameBoard.Position at;
        }

        /// <summary>Boots, seeds the shuffle and plays through the pre-game panel, clicking its buttons in between.</summary>
        static Session Start(int seed, params string[] preGameClicks)
        {
            var session = Play.Boot();
            // Seeding after Boot and before the pre-game panel fixes the shuffle, so the same seed
            // deals the same cards and the asserts on names and counts in the tests hold.
            UnityEngine.Random.InitState(seed);
            session.OpenPreGame();
            // Clicked in the given order, 0.2 s apart; the boost tests pass the select and next
            // buttons here so their boosts are bought before the game starts.
            foreach (var name in preGameClicks) session.Click(name, 0.2f);
            session.Click("PreGamePlayButton", 1f);
            // Play.Game stays null until the game scene exists, hence the null check before the
            // state is read.
            session.Until(() => Play.Game != null && Play.Game.state == State.PLAY);
            return session;
        }

        /// <summary>Waits until the player may move again: cards drawn, input unblocked.</summary>
        static void Ready(Session session)
        {
            // GAME_OVER is also accepted, so the last move does not wait out the 20 s limit.
            // Because && binds tighter than ||, the three PLAY conditions form one group: every
            // non-empty hand slot must be active (the drawn card has appeared) and the input
            // blocker must be off.
            session.Until(() => Play.Game.state == State.GAME_OVER || Play.Game.state == State.PLAY
                && Play.Game.hand.cards.All(c => c == null || c.gameObject.activeSelf)
                && !ScreenBehaviours.current.inputBlocker.gameObject.activeSelf, 20f);
        }

        /// <summary>The first hand card, rotation and valid slot (scored) that pass the test.</summary>
        static Move Find(Func<GameBoard.Position, bool> test)
        {
            // Empty hand slots are null and are skipped, as they are once the pile runs out.
            foreach (var card in Play.Game.hand.cards.Where(c => c != null))
            {
                // The finally block restores this rotation, so a search leaves the hand as it was,
                // even when it returns a match.
                int saved = card.rotation;
                try
                {
                    for (int r = 0; r < 4; r++)
                    {
                        // (saved + 4 - r) % 4 tries the current rotation first, then one quarter
                        // back per step; from saved 1 it gives 1, 0, 3, 2. Since a tap turns a
                        // card a quarter backwards, r is the number of taps Make will need.
                        card.rotation = (saved + 4 - r) % 4;
                        // Passing true asks for scored positions, so each carries matches and
                        // score for the test to filter on.
                        var at = Play.Game.board.FindValidPositions(card, true).FirstOrDefault(test);
                        // The move records the rotation that was found, not the saved one that
                        // finally puts back.
                        if (at != null) return new Move { card = card, rotation = card.rotation, at = at };
                    }
                }
                finally { card.rotation = saved; }
            }
            // Null when no hand card fits any slot in any rotation.
            return null;
        }

        /// <summary>Pans the slot into view, taps the card round to the move's rotation and drags it there.</summary>
        static void Make(Session session, Move move)
        {
            var board = Play.Game.board;
            // The slot's board position goes through the board's parent transform, which pan and
            // pinch move and scale, into world space and then into screen pixels.
            Vector2 slot = Camera.main.WorldToScreenPoint(board.transform.parent.TransformPoint(board.GetCardPosition(move.at.x, move.at.y)));
            // This delta brings the slot to half the screen width and 60% of its height; for
            // example, a slot seen at (100, 300) on an 800 by 600 screen gives a delta of (300,
            // 60).
            var delta = new Vector2(Screen.width * 0.5f, Screen.height * 0.6f) - slot;
            // The pan command takes whole pixels, so the delta is truncated. After the pan the
            // card is clicked until its rotation matches; each click turns it a quarter back, so
            // at most three clicks are needed.
            session.Run("pan " + (int)delta.x + " " + (int)delta.y);
            while (move.card.rotation != move.rotation) session.Click(move.card.name, 0.3f);
            // An empty answer means the command acted; the tap test shows that a miss answers "not
            // hit: " and the name.
            Assert.Equal(string.Empty, session.Run("drag " + move.card.name + " " + move.at.x + " " + move.at.y));
        }

        /// <summary>
        /// Cards still to play are those in the pile plus the non-null ones in hand. A placement
        /// lowers the sum by one whether or not a card is drawn after it.
        /// </summary>
        static int CardsToPlay => Play.Game.hand.GetNumCardsLeft() + Play.Game.hand.cards.Count(c => c != null);

        /// <summary>One move by the Autoplay button, or by hand when it finds none for the cards as they are turned.</summary>
        static void Autoplay(Session session)
        {
            int before = CardsToPlay;
            session.Click("AutoplayButton", 0f);
            // The count is read straight after a click with no wait. If it has not changed, no
            // card was placed, so Make plays the first slot Find gives in any rotation.
            if (CardsToPlay == before) Make(session, Find(p => true));
            Ready(session);
        }

        /// <summary>
        /// BoostLabel1 to BoostLabel3 are the text counters of the three boost buttons, such as
        /// "1/2".
        /// </summary>
        static string Label(int slot) => Play.Text("BoostLabel" + slot);

        static bool Clickable(int slot) => Session.Find("BoostButton" + slot).GetComponent<UnityEngine.UI.Button>().IsInteractable();

        /// <summary>Presses a hand card, returns the hint cards shown on the board meanwhile (slot and alpha), releases it.</summary>
        static List<(int, int, float)> HintsWhilePressing(Session session, Card card)
        {
            var point = Session.ScreenPoint(card.gameObject);
            // Touch and mouse state are both set at the card's screen point before the down event,
            // and both are cleared after the up event.
            Engine.SetTouches(point);
            Engine.SetMouse(point, true);
            Engine.Pointer(card.gameObject, "down");
            // Two frames let the hint cards appear before they are collected.
            session.Frames(2);
            // Hint cards are the board copies named after the pressed card with "(Clone)"
            // appended.
            var hints = Engine.Objects().Select(go => go.GetComponent<Card>()).Where(c => c != null && c.name == card.name + "(Clone)").ToList();
            // Slot and sprite alpha are copied now, while the hint objects still exist; the
            // returned list holds values, not the cards.
            var shown = hints.Select(h => (h.slotX, h.slotY, h.GetComponent<SpriteRenderer>().color.a)).ToList();
            Engine.Pointer(card.gameObject, "up");
            Engine.SetTouches();
            Engine.SetMouse(point, false);
            session.Wait(0.3f);
            // Assert.True(h == null) is used rather than Assert.Null because a destroyed object is
            // still a reference; only the == overload of UnityEngine.Object reports it as null.
            Assert.All(hints, h => Assert.True(h == null));
            return shown;
        }

        [Fact]
        public void AGameGoesFromTheDealToGameOverAndBackToTheMainMenu() => Isolated.Run(() =>
        {
            var session = Start(3);
            var game = Play.Game;
            // With seed 3, the centre slot 50,50 holds Card24.
            Assert.Equal("Card24", game.board.GetCard(50, 50).name);
            // Three hand cards plus 21 in the pile make 24 cards to play, which is why the loop
            // below expects exactly 24 moves.
            Assert.Equal(3, game.hand.cards.Count(c => c != null && c.name != "Card24"));
            Assert.Equal(21, game.hand.GetNumCardsLeft());
            var dealt = new HashSet<string>(game.hand.cards.Select(c => c.name));
            int moves = 0;
            while (game.state == State.PLAY)
            {
                Autoplay(session);
                moves++;
                // Each autoplay places one card, so a game that is stuck fails here instead of
                // looping forever.
                Assert.True(moves <= 24);
                // Collects the name of every card that passes through the hand; 24 distinct names
                // at the end means each card was drawn once.
                foreach (var card in game.hand.cards.Where(c => c != null)) dealt.Add(card.name);
            }
            Assert.Equal(24, moves);
            Assert.Equal(24, dealt.Count);
            Assert.True(game.hand.IsEmpty());
            Assert.Equal(0, game.hand.GetNumCardsLeft());
            // The final score is shown with three digits, so 42 reads "042".
            session.Until(() => Session.ScreenText().Contains("text MessageText: Well Done"));
            Assert.Equal(game.intScore.ToString("D3"), Play.Text("ScoreDisplay"));
            // The game then returns by itself to a main screen, which is the only loaded scene.
            session.Until(() => Engine.LoadedScenes().SequenceEqual(new[] { "MainScreen-2.0" }));
            Assert.NotNull(Session.Find("PlayButton"));
        });

        [Fact]
        public void AValidDragPlacesTheCardAndDrawsAnotherAnInvalidOneSendsItBack() => Isolated.Run(() =>
        {
            var session = Start(1);
            var game = Play.Game;
            // Home positions of the hand slots, used to check that a rejected card goes back and
            // that a drawn card takes the emptied slot.
            var slots = game.hand.cards.Select(c => c.transform.localPosition).ToArray();
            var card = game.hand.cards[0];
            var shake = Camera.main.GetComponent<CameraEffects.ShakeCameraEffect>();
            var start = Camera.main.transform.position;
            var message = ((GamePlayScreenBehaviours)ScreenBehaviours.current).invalidMoveMessage;
            // West of the centre card is never valid: its west side has the colour no other card has.
            Assert.Equal(string.Empty, session.Run("drag " + card.name + " 49 50"));
            // A rejected drag shakes the camera, shows the invalid-move message and logs it, and
            // leaves both hand and board unchanged.
            Assert.True(shake.isPlaying);
            Assert.True(message.activeSelf);
            Assert.Contains("INVALID CARD PLACEMENT", Isolated.Log);
            Assert.Equal(slots[0], card.transform.localPosition);
            Assert.Same(card, game.hand.cards[0]);
            Assert.Null(game.board.GetCard(49, 50));
            // By 1.2 s the message has closed.
            session.Wait(1.2f);
            Assert.False(message.activeSelf);
            // Each shake, whichever noise it picks, ends where the camera began.
            for (int again = 0; again < 2; again++)
            {
                // This is checked before each new drag and once more after the loop, so three
                // shakes in all must each return the camera to within 4 decimal places of its
                // start.
                Assert.Equal(0f, Vector3.Distance(start, Camera.main.transform.position), 4);
                session.Run("drag " + card.name + " 49 50");
                session.Wait(1.2f);
            }
            Assert.Equal(0f, Vector3.Distance(start, Camera.main.transform.position), 4);

            var move = Find(p => true);
            // The slot index is kept so the card drawn into the same slot can be looked up after
            // the placement.
            int index = move.card.handIndex;
            Make(session, move);
            Assert.Same(move.card, game.board.GetCard(move.at.x, move.at.y));
            Assert.True(move.card.placed);
            Assert.Equal(move.rotation, move.card.rotation);
            Ready(session);
            var drawn = game.hand.cards[index];
            Assert.NotSame(move.card, drawn);
            Assert.Equal(slots[index], drawn.transform.localPosition);
            // One card left the pile for the hand: there were 21, now there are 20.
            Assert.Equal(20, game.hand.GetNumCardsLeft());
        });

        [Fact]
        public void TappingAHandCardTurnsItAQuarterBackwards() => Isolated.Run(() =>
        {
            var session = Start(1);
            var card = Play.Game.hand.cards[1];
            var home = card.transform.localPosition;
            int[] before = new int[4], after = new int[4];
            card.GetSides(before);
            // A single tap turns rotation 0 into 3, and the transform to 270 degrees about z.
            Assert.Equal(string.Empty, session.Run("tap " + card.name));
            session.Wait(0.3f);
            card.GetSides(after);
            Assert.Equal(3, card.rotation);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 270f), card.transform.rotation) < 0.1f);
            // A quarter back shifts the sides by one place: after[i] is before[i + 1], wrapping
            // round, so the side that was at index 1 is now at index 0.
            Assert.Equal(new[] { before[1], before[2], before[3], before[0] }, after);
            Assert.Equal(home, card.transform.localPosition);
            Assert.Same(card, Play.Game.hand.cards[1]);
            // A card on the board has its collider off: a tap does not reach it.
            Assert.Equal("not hit: Card24", session.Run("tap Card24"));
            // The centre card keeps rotation 0.
            Assert.Equal(0, Play.Game.board.GetCard(50, 50).rotation);
        });

        [Fact]
        public void SingleDoubleAndTripleMatchesScoreTheirPathsAndBonus() => Isolated.Run(() =>
        {
            var session = Start(6);
            var game = Play.Game;
            var display = Session.Find("ScoreDisplay").transform;
            var rest = display.localPosition;
            // Each entry pairs a match count with its bonus points (15, 3 and 0), the counter
            // label that goes up and the message shown. The list order decides which kind is tried
            // first when the hand allows several.
            var todo = new List<(int matches, int bonus, string counter, string message)> { (3, 15, "TripleScore", "Triple Match"), (2, 3, "DoubleScore", "Double Match"), (1, 0, "SingleScore", "Single Match") };
            for (int moves = 0; todo.Count > 0; moves++)
            {
                // If 24 moves pass or the game ends before all three kinds are made, the test
                // fails with the name of the first kind still missing.
                Assert.True(moves < 24 && game.state == State.PLAY, "no " + todo[0].message);
                // This is the first kind the hand can make now. When there is none, the default
                // tuple has matches 0 and the move is left to Autoplay.
                var (matches, bonus, counter, message) = todo.FirstOrDefault(t => Find(p => p.matches == t.matches) != null);
                if (matches == 0)
                {
                    Autoplay(session);
                    continue;
                }
                todo.RemoveAll(t => t.matches == matches);
                var move = Find(p => p.matches == matches);
                // Score and the counter's value from before the move.
                int score = game.intScore, count = int.Parse(Play.Text(counter)), highlights = 0;
                float rise = 0f, squash = 0f;
                bool said = false;
                Make(session, move);
                // Polls until the game is back in PLAY with the shown score caught up. Meanwhile
                // it records the most highlights seen at once, how high the display rose, how far
                // its x scale moved from 1, and whether the message appeared.
                session.Until(() =>
                {
                    highlights = Math.Max(highlights, Engine.Objects().Count(go => go.GetComponent<ScoreHighlight>() != null));
                    rise = Math.Max(rise, display.localPosition.y - rest.y);
                    squash = Math.Max(squash, Math.Abs(display.localScale.x - 1f));
                    said |= Session.ScreenText().Contains("text MessageText: " + message);
                    return game.state == State.PLAY && Play.Text("ScoreDisplay") == game.intScore.ToString("D3");
                });
                // The score rises by the slot's scored points plus the bonus; a double on a slot
                // worth 7 adds 7 + 3 = 10.
                Assert.Equal(score + move.at.score + bonus, game.intScore);
                Assert.Equal((count + 1).ToString(), Play.Text(counter));
                Assert.True(said);
                // There must be at least two highlights per match, and none may be left
                // afterwards.
                Assert.True(highlights >= 2 * matches);
                Assert.DoesNotContain(Engine.Objects(), go => go.GetComponent<ScoreHighlight>() != null);
                Assert.True(rise > 0f);
                // The display squashes only for moves that carry a bonus, so a single match never
                // squashes it.
                Assert.Equal(bonus > 0, squash > 0f);
                Ready(session);
            }
        });

        [Fact]
        public void MessagesWaitTheirTurnButOneShownOnCompletionComesAtOnceWithItsCallback() => Isolated.Run(() =>
        {
            var session = Play.Boot().StartGame();
            var messages = Play.Find<Messages>();
            var done = new List<string>();
            // Returns the first line of the screen dump that shows message text, or null while no
            // message is up.
            string Shown() => Session.ScreenText().Split('\n').FirstOrDefault(line => line.StartsWith("text MessageText: "));
            // Each message takes 1.6 s: opening, showing, closing.
            messages.ShowMessage(Messages.MessageType.SINGLE_MATCH, () => messages.ShowMessage(Messages.MessageType.DOUBLE_MATCH, () => done.Add("double")));
            messages.ShowMessage(Messages.MessageType.TRIPLE_MATCH, () => messages.ShowMessage(Messages.MessageType.WELL_DONE, () => done.Add("well done")));
            // At 2 s the Single message, shown from 0 to 1.6 s, is over, and Double, shown from
            // its callback, has gone ahead of the Triple queued earlier.
            session.Wait(2f);
            Assert.Equal("text MessageText: Double Match", Shown());
            // Double has ended and its callback has run; Triple, the message queued earlier, shows
            // now.
            session.Wait(1.6f);
            Assert.Equal(("text MessageText: Triple Match", "double"), (Shown(), string.Join(" ", done)));
            session.Wait(1.6f);
            // Well Done, shown from Triple's callback, follows at once.
            Assert.Equal("text MessageText: Well Done", Shown());
            session.Wait(1.6f);
            // With the queue empty there is no message text, and both final callbacks have run in
            // order.
            Assert.Equal((null, "double well done"), (Shown(), string.Join(" ", done)));
        });

        [Fact]
        public void IluminaBestPlayAndVisionBoughtBeforeTheGameWorkFromTheirButtons() => Isolated.Run(() =>
        {
            var session = Start(30, "SelectBoostButton", "SelectBoostButton", "NextBoostButton", "SelectBoostButton");
            var board = Play.Game.board;
            // Vision counts every card on the board, the centre card included.
            Assert.Equal(new[] { "0/3", "0/3", "1/24" }, new[] { Label(1), Label(2), Label(3) });
            // A card with more than one valid slot, so the hint lists compared below are not
            // trivial and Best play can show fewer slots than Ilumina.
            var card = Play.Game.hand.cards.First(c => board.FindValidPositions(c).Count > 1);
            // No boost is selected yet, so pressing shows no hints.
            Assert.Empty(HintsWhilePressing(session, card));

            // Ilumina: every slot where the pressed card fits.
            session.Click("BoostButton1");
            Assert.Equal("1/2", Label(1));
            Assert.False(Clickable(1));
            MelveviaState.HideHintCards();
            // Ilumina hints every valid slot at alpha 0.4, in the order FindValidPositions returns
            // them.
            var valid = board.FindValidPositions(card).Select(p => (p.x, p.y, 0.4f)).ToList();
            Assert.Equal(valid, HintsWhilePressing(session, card));

            // Best play: only the slots that score the most (the press turned that card, so take another).
            session.Click("BoostButton2");
            Assert.Equal("1/2", Label(2));
            card = Play.Game.hand.cards.First(c => c != card && board.FindValidPositions(c).Count > 1);
            var scored = board.FindValidPositions(card, true);
            // Best means the highest match count first, then the highest score among those slots.
            // For example, slots with (matches, score) of (2, 6), (2, 9) and (1, 12) give only (2,
            // 9), shown at alpha 0.5.
            int matches = scored.Max(p => p.matches), points = scored.Where(p => p.matches == matches).Max(p => p.score);
            var best = scored.Where(p => p.matches == matches && p.score == points).Select(p => (p.x, p.y, 0.5f)).ToList();
            // Makes sure the check means something: some slot scores a match and Best play hides
            // at least one slot.
            Assert.True(matches > 0 && best.Count < scored.Count);
            Assert.Equal(best, HintsWhilePressing(session, card));

            // Vision counts the cards played; a placement ends the hint boosts.
            session.Click("BoostButton3");
            Make(session, Find(p => true));
            Ready(session);
            // One more card on the board and one fewer to play, so 1/24 becomes 2/23.
            Assert.Equal("2/23", Label(3));
            // Both hint boosts can be clicked again after the placement.
            Assert.True(Clickable(1) && Clickable(2));
            Assert.Empty(HintsWhilePressing(session, Play.Game.hand.cards[0]));
        });

        [Fact]
        public void NextCardExtraCardsAndUndoBoughtBeforeTheGameWorkFromTheirButtons() => Isolated.Run(() =>
        {
            var session = Start(2, "NextBoostButton", "NextBoostButton", "SelectBoostButton", "NextBoostButton", "SelectBoostButton", "SelectBoostButton");
            var game = Play.Game;
            var hand = game.hand;
            Assert.Equal(new[] { "0/3", "0/3", "0/3" }, new[] { Label(1), Label(2), Label(3) });
            // Undo cannot be clicked before any move has been made.
            Assert.False(Clickable(3));

            // Next card shows the pile's next three cards.
            session.Click("BoostButton2");
            Assert.Equal("1/2", Label(2));
            // Sprite names of the three preview slots; none of these cards is in hand yet.
            var coming = Enumerable.Range(1, 3).Select(i => Session.Find("NextCard" + i).GetComponent<CardPreviewUISlot>().cardImage.sprite.name).ToArray();
            Assert.Empty(coming.Intersect(hand.cards.Select(c => c.sprite.name)));

            // Extra cards: those three replace the hand, the old ones go under the pile.
            var old = hand.cards.ToArray();
            // No wait is passed here; Ready and the Until below cover the swap animation.
            session.Click("BoostButton1", 0f);
            Ready(session);
            // The old hand objects are destroyed, which shows through the == null overload.
            session.Until(() => old.All(c => c == null));
            Assert.Equal(coming, hand.cards.Select(c => c.sprite.name));
            // The pile count stays at 21: three cards came off it and three went back under it.
            Assert.Equal(21, hand.GetNumCardsLeft());
            Assert.Equal("1/2", Label(1));
            Assert.False(Clickable(3));

            // A scoring move, then undo: score, counters, board and hand as before, the drawn card back on the pile.
            var before = hand.cards.ToArray();
            var homes = before.Select(c => c.transform.localPosition).ToArray();
            // A single match makes the score nonzero, so the undo below can be seen to bring it
            // back to 0.
            var move = Find(p => p.matches == 1);
            Make(session, move);
            Ready(session);
            // The next-card preview is hidden once a card is placed.
            Assert.False(Play.Find<CardPreviewUISlot>().gameObject.activeSelf);
            Assert.True(game.intScore > 0 && Clickable(3));
            Assert.Equal("1", Play.Text("SingleScore"));
            // The card drawn into the played card's slot; undo must destroy it.
            var drawn = hand.cards[move.card.handIndex];
            session.Click("BoostButton3");
            Assert.Equal("1/2", Label(3));
            Assert.False(Clickable(3));
            Assert.Equal(0, game.intScore);
            Assert.Equal("000", Play.Text("ScoreDisplay"));
            Assert.Equal("0", Play.Text("SingleScore"));
            Assert.Null(game.board.GetCard(move.at.x, move.at.y));
            Assert.Equal(before, hand.cards);
            // Each hand card must be back within 0.001 of its home position.
            Assert.All(homes.Zip(hand.cards), p => Assert.True(Vector3.Distance(p.First, p.Second.transform.localPosition) < 0.001f));
            Assert.False(move.card.placed);
            Assert.True(drawn == null);
            // The count is 21 again because the drawn card went back on the pile.
            Assert.Equal(21, hand.GetNumCardsLeft());
        });

        [Fact]
        public void PanningMovesTheBoardWithTheFingerAndPinchingZoomsIt() => Isolated.Run(() =>
        {
            // A tutorial left in the middle of a lesson leaves the camera free for the next game.
            var session = Play.Boot().StartGame(tutorial: true);
            session.Wait(0.5f);
            // Three taps on the tutorial background, then menu, exit and confirm, leave the
            // tutorial mid-lesson; each click waits 1.2 s.
            foreach (var name in new[] { "TutorialBackground", "TutorialBackground", "TutorialBackground", "MenuButton", "ExitButton", "ExitConfirmButton" })
                session.Click(name, 1.2f);
            session.Wait(2f);
            session.Click("PlayButton", 1f);
            session.Click("PreGamePlayButton", 1f);
            session.Until(() => Play.Game != null && Play.Game.state == State.PLAY);
            var centre = Play.Game.board.GetCard(50, 50).transform;
            var board = Play.Game.board.transform.parent;
            Vector3 Seen() => Camera.main.WorldToScreenPoint(centre.position);
            Assert.Equal(string.Empty, session.Run("pinch 1.5"));
            Assert.Equal(1.5f, board.localScale.x, 2);
            session.Run("pinch 4");
            // The scale follows the pinch but stops at 2, so pinch 4 ends at 2.
            Assert.Equal(2f, board.localScale.x, 2);
            var before = Seen();
            Assert.Equal(string.Empty, session.Run("pan 200 -100"));
            // A pan moves the centre card on screen by the same number of pixels, within 2.
            Assert.InRange(Seen().x - before.x, 198f, 202f);
            Assert.InRange(Seen().y - before.y, -102f, -98f);
            // The board cannot be pushed out of sight: some card stays on screen.
            session.Run("pan -5000 0");
            // Here the check is that the centre card itself stays within the screen width.
            Assert.InRange(Seen().x, 0f, Screen.width);
        });

        [Fact]
        public void TheGameplayMenuSharesAScreenshotAndExitsToTheMainMenu() => Isolated.Run(() =>
        {
            var session = Start(1);
            session.Click("MenuButton", 1.2f);
            session.Click("ShareButton", 0.5f);
            // Share first writes a screenshot to the persistent data path.
            string file = Application.persistentDataPath + "/D4_Screenshot.png";
            var png = File.ReadAllBytes(file);
            // These are the eight PNG signature bytes. The IHDR width and height follow big-endian
            // at offsets 16 to 19 and 20 to 23; only their low two bytes are compared, which is
            // enough below 65536 pixels.
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
            Assert.Equal(Screen.width, png[18] << 8 | png[19]);
            Assert.Equal(Screen.height, png[22] << 8 | png[23]);
            session.Click("ShareConfirmButton");
            // Confirming hands the file to the share call, which logs its type and byte length,
            // and then hides the publish panel.
            Assert.Contains("NativeShare: share " + file + " (image/*, " + png.Length + " bytes)", Isolated.Log);
            Assert.False(Play.Find<ShareScreenCanvasBehaviours>().transform.Find("SharePublish").gameObject.activeSelf);
            Assert.NotNull(Session.Find("ScoreDisplay"));

            session.Click("MenuButton", 1.2f);
            session.Click("ExitButton", 1.2f);
            session.Click("ExitCancelButton");
            // Cancel closes the exit dialog, so its confirm button is no longer found and
            // Session.Find throws.
            Assert.Throws<ArgumentException>(() => Session.Find("ExitConfirmButton"));
            session.Click("MenuButton", 1.2f);
            session.Click("ExitButton", 1.2f);
            session.Click("ExitConfirmButton");
            session.Until(() => Engine.LoadedScenes().SequenceEqual(new[] { "MainScreen-2.0" }));
        });

        [Fact]
        public void ThePileKeepsItsOrderThroughExtraCardsAndUndoUntilItRunsOut() => Isolated.Run(() =>
        {
            var session = Start(3, "NextBoostButton", "NextBoostButton", "SelectBoostButton", "NextBoostButton", "SelectBoostButton", "SelectBoostButton");
            var hand = Play.Game.hand;
            // Before any move, a valid move is already recorded.
            Assert.True(MelveviaState.had_valid_move());
            var old = hand.cards.Select(c => c.name).ToList();
            // Extra cards swaps the hand for the next three cards, and the old three go under the
            // pile.
            session.Click("BoostButton1");
            Ready(session);
            var drawn = new List<string>();
            // Plays until the pile is empty, noting the name of each newly drawn card.
            for (int moves = 0; hand.HasCardsLeft(); moves++)
            {
                var held = hand.cards.Select(c => c.name).ToList();
                Autoplay(session);
                drawn.AddRange(hand.cards.Select(c => c.name).Except(held));
                // Two card moves in a row: the second does not count as a valid move.
                Assert.Equal(moves == 0, MelveviaState.had_valid_move());
                // Extra cards needs more than three cards in the pile when a card is placed, before the draw.
                Assert.Equal(hand.GetNumCardsLeft() + 1 > 3, Clickable(1));
            }
            Assert.Equal(21, drawn.Count);
            // 21 draws empty the pile, and the last three are the swapped-out hand cards in their
            // original order, since they went under the pile.
            Assert.Equal(old, drawn.Skip(18));

            // With the pile empty no card is drawn; undo gives the card back and leaves the pile alone.
            var before = hand.cards.ToArray();
            Autoplay(session);
            // With no draw, the hand drops from three cards to two.
            Assert.Equal(2, hand.cards.Count(c => c != null));
            session.Click("BoostButton3");
            Assert.True(MelveviaState.had_valid_move());
            // Undo restores all three cards and marks a valid move again; with nothing left to
            // undo, the undo button cannot be clicked.
            Assert.Equal(before, hand.cards);
            Assert.All(hand.cards, c => Assert.True(c.gameObject.activeSelf));
            Assert.Equal(0, hand.GetNumCardsLeft());
            Assert.False(Clickable(3));
            Autoplay(session);
            // A new placement makes undo clickable again.
            Assert.True(Clickable(3));
        });

        [Fact]
        public void ABoostIsChargedOnSelectionRefundedWhenSwappedAndSpentOnceUsed() => Isolated.Run(() =>
        {
            var session = Start(30, "SelectBoostButton", "SelectBoostButton");
            session.Click("BoostButton2");
            // Selecting charges the boost at once: 0/3 becomes 1/2 and its button is disabled.
            Assert.Equal("1/2", Label(2));
            Assert.False(Clickable(2));
            // Choosing another boost before the first is used gives the first one back.
            session.Click("BoostButton1");
            Assert.Equal(new[] { "1/2", "0/3" }, new[] { Label(1), Label(2) });
            Assert.True(Clickable(2));
            Assert.False(Clickable(1));
            // A placement ends a selection that was never used, without refund.
            Autoplay(session);
            Assert.Equal("1/2", Label(1));
            Assert.True(Clickable(1));
            // Once used (hints shown) another choice does not refund it.
            session.Click("BoostButton1");
            Assert.NotEmpty(HintsWhilePressing(session, Play.Game.hand.cards.First(c => Play.Game.board.FindValidPositions(c).Count > 0)));
            session.Click("BoostButton2");
            // Boost 1 keeps its second charge (2/1), and boost 2 is now charged (1/2).
            Assert.Equal(new[] { "2/1", "1/2" }, new[] { Label(1), Label(2) });
            Assert.True(Clickable(1));
            session.Click("BoostButton1");
            // A third use leaves boost 1 with none, so after the placement it stays unclickable
            // while boost 2 is free again.
            Assert.Equal("3/0", Label(1));
            Autoplay(session);
            Assert.False(Clickable(1));
            Assert.True(Clickable(2));
        });

        [Fact]
        public void CardStateAllowsOneInteractionAtATime() => Isolated.Run(() =>
        {
            // CardState is used through static calls, so Init resets it before the checks.
            CardState.Init();
            CardState.Unlocked();
            Assert.True(CardState.IsIdle() && CardState.CanDrag());
            CardState.Locked();
            // Locked blocks dragging while the card is idle.
            Assert.True(CardState.IsLocked() && !CardState.CanDrag());
            CardState.Unlocked();
            // A press may turn into a drag, which nothing can lock or start again.
            CardState.BeginClick();
            CardState.Locked();
            Assert.True(CardState.IsClicking() && CardState.CanDrag());
            // BeginDrag takes a context, null here; EndDrag sets it back to null.
            CardState.BeginDrag(null);
            CardState.Locked();
            // Locked has no effect during a drag, and a drag also counts as moving.
            Assert.True(CardState.IsDragging() && CardState.IsMoving() && !CardState.CanDrag());
            CardState.EndDrag();
            Assert.True(CardState.IsIdle() && CardState.context == null);
            CardState.BeginMove(null);
            // A move on its own is not a drag, but it still blocks starting one.
            Assert.True(CardState.IsMoving() && !CardState.IsDragging() && !CardState.CanDrag());
            CardState.EndMove(null);
            Assert.True(CardState.IsIdle());
        });
    }
}
