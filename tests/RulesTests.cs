using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>The rules the jobs rest on: board scoring and placement, the buses, boost slots, timers, the cache.</summary>
    public class RulesTests
    {
        /// <summary>Card number n (Hand's numbering) turned rotation quarter-steps, made by the game's hand.</summary>
        static Card Make(int n, int rotation)
        {
            var card = Play.Game.hand.CreateCard(n);
            card.rotation = rotation;
            return card;
        }

        /// <summary>Plays card n at (x, y) through the board's rules; returns (matches, points).</summary>
        static (int, int) Put(int x, int y, int n, int rotation, GameBoard.DotPathCollection dots = null)
        {
            var card = Make(n, rotation);
            card.slotX = x;
            card.slotY = y;
            Assert.True(GameBoard.instance.PutCard(card, dots ?? new GameBoard.DotPathCollection(), out int matches, out int points));
            return (matches, points);
        }

        // Sides below are N W S E. The centre card 24 is 0 3 2 1; card 3 is 1 1 0 0 and each rotation
        // step moves every side one place on (rotation 1 of card 3: 0 1 1 0).
        [Fact]
        public void BoardScoresClosedPathsTurnsAndLinkedPairs() => Isolated.Run(() =>
        {
            Play.Boot().StartGame();
            var board = GameBoard.instance;
            void Lay(int x, int y, int n, int rotation) => board.SetCard(x, y, Make(n, rotation));

            // The tutorial's first move: card 3 east of the centre closes colour 1, but its north side
            // has that colour too, a linked pair whose other half is open: nothing scores.
            Assert.Equal((0, 0), Put(51, 50, 3, 0));
            // Card 8 (2 0 1 0) turned once shows 0 south onto the centre's north: one closed path of 2.
            Assert.Equal((1, 2), Put(50, 49, 8, 1));

            // Three closed sides around a four-coloured card: a triple of 2 points each.
            Lay(11, 30, 1, 1);
            Lay(10, 29, 17, 3);
            Lay(10, 31, 2, 0);
            Assert.Equal((3, 6), Put(10, 30, 24, 0));

            // The path enters card 9 (1 1 1 0) from the west; with colour 1 on both of its side edges
            // the left one (north) wins, and card 7 there closes it: 2 + turn 1 + 1.
            Lay(11, 40, 9, 0);
            Lay(11, 39, 7, 0);
            Assert.Equal((1, 4), Put(10, 40, 24, 0));
            // The same turn into an empty cell leaves the path open.
            Lay(11, 50, 3, 0);
            Assert.Equal((0, 0), Put(10, 50, 24, 0));

            // A ring of four cards 3: the new card's north and east (both colour 1, a linked pair) each
            // run round the ring back to it, 7 points each, scored as one match of 14. Each edge is
            // shown once, at its earliest step.
            Lay(21, 20, 3, 0);
            Lay(21, 19, 3, 1);
            Lay(20, 19, 3, 2);
            var dots = new GameBoard.DotPathCollection();
            Assert.Equal((1, 14), Put(20, 20, 3, 3, dots));
            Assert.Equal(8, dots.dots.Count);
            Assert.Equal(3, dots.largestPathLength);

            // A path caught in a ring that never leads back to the new card is cut after 30 steps and
            // scores nothing.
            Lay(40, 40, 9, 0);
            Lay(39, 40, 3, 3);
            Lay(39, 39, 3, 2);
            Lay(40, 39, 3, 1);
            Assert.Equal((0, 0), Put(40, 41, 1, 0));
            Assert.Contains("FORCE BREAK", Isolated.Log);
        });

        [Fact]
        public void BoardAcceptsMatchingNeighbouredSlotsAndTheTutorialOverrideNarrowsThem() => Isolated.Run(() =>
        {
            var session = Play.Boot().StartGame();
            var board = GameBoard.instance;
            var ones = Make(18, 0);

            Assert.True(board.NeighboursMatch(51, 50, ones));
            Assert.False(board.NeighboursMatch(50, 49, ones));
            Assert.True(board.NeighboursMatch(30, 30, ones));
            Assert.False(board.IsValidPlay(50, 50, ones));
            Assert.False(board.IsValidPlay(-1, 50, ones));
            Assert.False(board.IsValidPlay(100, 50, ones));
            // Matching but without a neighbour, and neighboured but not matching: refused, board unchanged.
            foreach (var (x, y) in new[] { (30, 30), (50, 49) })
            {
                ones.slotX = x;
                ones.slotY = y;
                Assert.False(board.PutCard(ones, new GameBoard.DotPathCollection(), out int ms, out int ps));
                Assert.Equal((0, 0), (ms, ps));
                Assert.Null(board.GetCard(x, y));
            }

            // Card 7 (1 0 1 0) fits next to the centre only turned; the search turns it and puts it back.
            var turned = Make(7, 0);
            Assert.True(board.HasValidPlay(new[] { null, turned }));
            Assert.Equal(0, turned.rotation);
            Assert.False(board.HasValidPlay(new Card[] { null }));

            GameBoardRequestBus.Broadcast(GameBoardRequestBus.Events.SetRulesOverride, new TutorialGameBoardRulesOverride { x = 50, y = 49 });
            Assert.False(board.IsValidPlay(51, 50, ones));
            Assert.False(board.IsValidPlay(50, 49, ones));
            Assert.True(board.IsValidPlay(50, 49, Make(0, 0)));
            Assert.True(board.HasValidPlay(new Card[0]));
            ones.slotX = 51;
            ones.slotY = 50;
            Assert.False(board.PutCard(ones, new GameBoard.DotPathCollection(), out _, out _));
            GameBoardRequestBus.Broadcast(GameBoardRequestBus.Events.ClearRulesOverride);
            Assert.False(board.HasValidPlay(new Card[0]));
            Assert.True(board.PutCard(ones, new GameBoard.DotPathCollection(), out _, out _));
            Assert.Same(ones, board.GetCard(51, 50));

            // Slots: row 0 is the top row; a slot's centre maps back to the slot, also when zoomed, and a
            // placed card is found at its slot.
            Vector3 first = board.GetCardPosition(0, 0), last = board.GetCardPosition(99, 99);
            Assert.True(first.x < 0 && first.y > 0);
            Assert.Equal(-first, last);
            session.Run("pinch 1.5");
            Assert.NotEqual(1f, board.transform.parent.localScale.x);
            foreach (var (x, y) in new[] { (0, 0), (99, 99), (51, 50), (7, 62) })
            {
                board.FindSlot(board.transform.parent.TransformPoint(board.GetCardPosition(x, y)), out int sx, out int sy);
                Assert.Equal((x, y), (sx, sy));
            }
            ones.slotX = ones.slotY = -1;
            board.FindSlot(ones);
            Assert.Equal((51, 50), (ones.slotX, ones.slotY));
            Assert.Equal(0f, Vector3.Distance(ones.transform.position, GameBoard.GetCardSlotWorldPosition(ones)), 4);
        });

        sealed class BoostListener : SelectedBoostsBehavioursBus.IHandler
        {
            public readonly List<string> Heard = new List<string>();
            public Action During;
            public void OnBoostSelected(BoostType boostType) { Heard.Add("+" + boostType); During?.Invoke(); }
            public void OnBoostUnselected(BoostType boostType) { Heard.Add("-" + boostType); During?.Invoke(); }
        }

        sealed class ScoreListener : MelveviaGameBus.IHandler
        {
            public int Points;
            public void OnSingleScore(int points) { Points += points; }
            public void OnBonusScore(int points) { Points += points; }
        }

        sealed class LoggedInProvider : SocialIdProviderRequestBus.IHandler
        {
            public void LoadUserInfo() { }
            public bool IsSocialIdProviderLoggedIn() { return true; }
            public string GetAccessToken() { return "other-token"; }
        }

        [Fact]
        public void BusesDeliverByAddressAndHandlerPolicy() => Isolated.Run(() =>
        {
            var session = Play.Boot();

            // Single handler per address: the provider already connected keeps answering, and
            // BroadcastResult hands back its value.
            SocialIdProviderRequestBus.Connect(new LoggedInProvider());
            SocialIdProviderRequestBus.BroadcastResult(out bool loggedIn, SocialIdProviderRequestBus.Events.IsSocialIdProviderLoggedIn);
            Assert.False(loggedIn);
            FacebookController.Login();
            session.Wait(0.5f);
            SocialIdProviderRequestBus.BroadcastResult(out loggedIn, SocialIdProviderRequestBus.Events.IsSocialIdProviderLoggedIn);
            SocialIdProviderRequestBus.BroadcastResult(out string token, SocialIdProviderRequestBus.Events.GetAccessToken);
            Assert.True(loggedIn);
            Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, token);

            // A single-address bus ignores the id it is given.
            var score = new ScoreListener();
            MelveviaGameBus.Connect(score, "one");
            MelveviaGameBus.Event("two", MelveviaGameBus.Events.OnBonusScore, 5);
            Assert.Equal(5, score.Points);

            // The pre-game panel raises its events at its own instance id; a second handler there (the
            // id boxed anew) hears them, one at another id does not.
            session.OpenPreGame();
            int panel = Play.Find<SelectedBoostsBehaviours>().gameObject.GetInstanceID();
            BoostListener same = new BoostListener(), other = new BoostListener(), late = new BoostListener();
            SelectedBoostsBehavioursBus.Connect(same, panel);
            SelectedBoostsBehavioursBus.Connect(other, panel + 1);
            session.Click("SelectBoostButton");
            Assert.Equal(new[] { "+ILUMINA" }, same.Heard);
            Assert.Empty(other.Heard);
            Assert.Equal("480", Play.Text("PreGameDiamondsText"));

            // Broadcast reaches every address; a handler that disconnects itself and connects another
            // mid-dispatch does not stop the handlers after it.
            same.During = () =>
            {
                SelectedBoostsBehavioursBus.Disconnect(same, panel);
                SelectedBoostsBehavioursBus.Connect(late, panel);
            };
            SelectedBoostsBehavioursBus.Broadcast(SelectedBoostsBehavioursBus.Events.OnBoostUnselected, BoostType.ILUMINA);
            session.Frames(1);
            Assert.Equal("500", Play.Text("PreGameDiamondsText"));
            Assert.Equal(new[] { "+ILUMINA", "-ILUMINA" }, same.Heard);
            Assert.Equal(new[] { "-ILUMINA" }, other.Heard);
            SelectedBoostsBehavioursBus.Event(panel, SelectedBoostsBehavioursBus.Events.OnBoostUnselected, BoostType.VISION);
            Assert.Equal("-VISION", late.Heard.Last());
            Assert.Equal(2, same.Heard.Count);
            Assert.Single(other.Heard);
        });

        [Fact]
        public void BoostSlotsHoldThreeAndRefillTheFirstEmptyOne() => Isolated.Run(() =>
        {
            Play.Boot();
            Assert.Equal(0, BoostManager.SelectBoost(BoostType.ILUMINA));
            Assert.Equal(1, BoostManager.SelectBoost(BoostType.VISION));
            Assert.Equal(2, BoostManager.SelectBoost(BoostType.UNDO));
            Assert.Equal(-1, BoostManager.SelectBoost(BoostType.NEXT_CARD));
            Assert.False(BoostManager.HasEmptySlot());
            Assert.False(BoostManager.IsSelected(BoostType.NEXT_CARD));

            Assert.Equal(1, BoostManager.UnselectBoost(BoostType.VISION));
            Assert.Equal(-1, BoostManager.UnselectBoost(BoostType.BEST_PLAY));
            Assert.True(BoostManager.HasEmptySlot());
            Assert.Equal(1, BoostManager.SelectBoost(BoostType.NEXT_CARD));
            Assert.Equal(new[] { BoostType.ILUMINA, BoostType.NEXT_CARD, BoostType.UNDO }, Enumerable.Range(0, 3).Select(BoostManager.GetSelectedBoostType));

            Assert.Equal(BoostType.EMPTY, BoostManager.GetSelectedBoostType(3));
            Assert.Equal(BoostType.EMPTY, BoostManager.GetSelectedBoostType(-1));
            Assert.Contains("[error] [BoostManagerComponent.GetSelectedBoostType] Invalid boost selection index: 3", Isolated.Log);

            BoostManager.UnselectAllBoosts();
            Assert.Equal(-1, BoostManager.UnselectBoost(BoostType.ILUMINA));
            Assert.Equal(0, BoostManager.SelectBoost(BoostType.UNDO));
        });

        [Fact]
        public void TimersFireOnceAtTheirSimulatedTime() => Isolated.Run(() =>
        {
            var session = Session.Start();
            int fired = 0;
            var timer = new TimerHandler();
            Assert.False(TimerManager.IsTimerSet(timer));
            TimerManager.SetTimer(timer, () => fired++, 0.5f);
            Assert.True(TimerManager.IsTimerSet(timer));
            session.Frames(15);
            Assert.Equal(0.25f, TimerManager.RemainingTime(timer), 2);
            session.Frames(13);
            Assert.Equal(0, fired);
            session.Frames(3);
            Assert.Equal(1, fired);
            Assert.False(TimerManager.IsTimerSet(timer));
            Assert.Equal(0f, TimerManager.RemainingTime(timer));

            // A cleared timer never fires; one whose callback throws is logged once and dropped, and a
            // timer due with it still fires.
            var cleared = new TimerHandler();
            TimerManager.SetTimer(cleared, () => fired += 100, 0.1f);
            TimerManager.ClearTimer(cleared);
            Assert.False(TimerManager.IsTimerSet(cleared));
            var throwing = new TimerHandler();
            TimerManager.SetTimer(throwing, () => throw new InvalidOperationException("timer callback failed"), 0.1f);
            TimerManager.SetTimer(new TimerHandler(), () => fired += 10, 0.1f);
            session.Wait(1f);
            Assert.Equal(11, fired);
            Assert.Single(Regex.Matches(Isolated.Log, "timer callback failed"));
            Assert.False(TimerManager.IsTimerSet(throwing));
            TimerManager.ClearTimer(null);
            Assert.Equal(0f, TimerManager.RemainingTime(null));

            // A callback may set its own timer again, directly or after clearing it, and one that
            // clears another timer due in the same frame keeps that one from firing.
            TimerHandler direct = new TimerHandler(), again = new TimerHandler(), first = new TimerHandler(), second = new TimerHandler();
            int directs = 0, clears = 0, pair = 0;
            void Direct() { if (++directs < 3) TimerManager.SetTimer(direct, Direct, 0.1f); }
            void Clear() { if (++clears < 3) { TimerManager.ClearTimer(again); TimerManager.SetTimer(again, Clear, 0.1f); } }
            TimerManager.SetTimer(direct, Direct, 0.1f);
            TimerManager.SetTimer(again, Clear, 0.1f);
            TimerManager.SetTimer(first, () => { pair++; TimerManager.ClearTimer(second); }, 0.1f);
            TimerManager.SetTimer(second, () => { pair++; TimerManager.ClearTimer(first); }, 0.1f);
            session.Wait(1f);
            Assert.Equal((3, 3, 1), (directs, clears, pair));
        });

        [Fact]
        public void CachedContentRoundTripsValuesAndTheProfilePhoto() => Isolated.Run(() =>
        {
            Play.Boot();
            Assert.False(CachedContent.IsCached("greeting"));
            Assert.Equal("none", CachedContent.LoadString("greeting", "none"));
            CachedContent.SaveString("greeting", "hello");
            Assert.True(CachedContent.IsCached("greeting"));
            Assert.Equal("hello", CachedContent.LoadString("greeting"));
            Assert.Equal(7, CachedContent.LoadInt("count", 7));
            CachedContent.SaveInt("count", 42);
            Assert.Equal(42, CachedContent.LoadInt("count", 7));
            CachedContent.SaveObject("payload", new GameplayScenePayload { playTutorial = true });
            Assert.True(CachedContent.LoadObject<GameplayScenePayload>("payload").playTutorial);

            // The profile photo is cached as PNG under its url and read back by a fresh profile.
            var texture = new Texture2D(128, 128);
            texture.ReadPixels(new UnityEngine.Rect(0, 0, 64, 128), 0, 0);
            Assert.False(CachedContent.IsSpriteCached("photo.png"));
            new UserInfo { photoUrl = "photo.png" }.photo = Sprite.Create(texture, new UnityEngine.Rect(0, 0, 128, 128), Vector2.zero);
            Assert.True(CachedContent.IsSpriteCached("photo.png"));
            var photo = new UserInfo { photoUrl = "photo.png" }.photo;
            Assert.Equal(texture.EncodeToPNG(), photo.texture.EncodeToPNG());
            // A photo of another size is read back whole.
            new UserInfo { photoUrl = "small.png" }.photo = Sprite.Create(new Texture2D(64, 48), new UnityEngine.Rect(0, 0, 64, 48), Vector2.zero);
            Assert.Equal(new UnityEngine.Rect(0, 0, 64, 48), new UserInfo { photoUrl = "small.png" }.photo.rect);
        });
    }
}
