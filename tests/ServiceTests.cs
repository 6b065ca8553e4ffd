/*
 * Drives the booted game through Play and Session to check the pre-game diamond balance, the
 * screen stack's input blocker and how the shop, purchase and user-info services report failures.
 * Backend failures are provoked by setting GAMESPARKS_UNREACHABLE to "1" and ended by setting it
 * to null, so any step that needs the backend must come after the reset. Service callbacks write
 * into local lists, and the assertions compare those lists after Frames or Wait has given the
 * replies time to arrive. The account the assertions expect holds 500 diamonds and deck 0.
 */
using System;
using System.Collections.Generic;
using GameHost;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace GameTests
{
    /// <summary>The rules the menu's jobs rest on: pending balance, the screen stack, the services' error paths.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// Joins the message box's title and body with " | ", so one assertion checks both texts at
        /// once.
        /// </summary>
        static string Message() => Play.Text("MessageTitle") + " | " + Play.Text("MessageContent");

        static Session PreGame()
        {
            // Set before Play.Boot; PreGame's callers then find PreGameBehaviours after
            // PlayButton, while a tutorial test that boots without this pref is asked
            // TutorialYesButton instead.
            PlayerPrefs.SetInt("melvevia4.player.playetutorial", 1);
            var session = Play.Boot();
            session.Click("PlayButton", 1f);
            return session;
        }

        [Fact]
        public void PendingBalanceRefusesWhatItCannotPayAndOnlyPlayCommitsIt() => Isolated.Run(() =>
        {
            var session = PreGame();
            var diamonds = Play.Find<PreGameBehaviours>().GetComponent<DiamondsBehaviours>();
            // Worked numbers: the panel starts at 500, so spending 470 leaves 30 shown; 30 is
            // affordable and 31 is not, and a refused SubtractDiamonds(31) returns false and
            // leaves the 30 untouched.
            Assert.True(diamonds.SubtractDiamonds(470));
            Assert.Equal("30", Play.Text("PreGameDiamondsText"));
            Assert.True(diamonds.HasEnoughDiamonds(30));
            Assert.False(diamonds.HasEnoughDiamonds(31));
            Assert.False(diamonds.SubtractDiamonds(31));
            Assert.Equal("30", Play.Text("PreGameDiamondsText"));

            // Best Play costs 40: shown as too dear and not selected.
            session.Click("NextBoostButton");
            Assert.Equal(new Color(1f, 0.3f, 0.3f, 1f), Session.Find("BoostPrice").GetComponent<UnityEngine.UI.Text>().color);
            session.Click("SelectBoostButton");
            Assert.False(BoostManager.IsSelected(BoostType.BEST_PLAY));
            Assert.Equal("30", Play.Text("PreGameDiamondsText"));
            session.Click("PreviousBoostButton");
            session.Click("SelectBoostButton");
            // Going back to the previous boost and selecting it takes the pending balance from 30
            // to 10, so that boost costs 20.
            Assert.Equal("10", Play.Text("PreGameDiamondsText"));

            // Closing the panel commits nothing; a new panel starts from the backend's balance.
            session.Click("PreGameCloseButton", 1f);
            // Closing the panel sent nothing, so the backend's own figure is still the starting
            // 500.
            Assert.Equal(500, Backend.UserInfoService.userInfo.numDiamonds);
            session.Click("PlayButton", 1f);
            Assert.Equal("500", Play.Text("PreGameDiamondsText"));
            Assert.False(BoostManager.IsSelected(BoostType.ILUMINA));

            // A commit the server refuses keeps the spending pending and the backend's balance as
            // it was; the next commit saves it.
            diamonds = Play.Find<PreGameBehaviours>().GetComponent<DiamondsBehaviours>();
            diamonds.SubtractDiamonds(470);
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            diamonds.CommitChanges();
            // Three frames pass so the refused commit's outcome is in place before the tuple
            // check.
            session.Frames(3);
            Assert.Equal((500, "30"), (Backend.UserInfoService.userInfo.numDiamonds, Play.Text("PreGameDiamondsText")));
            // The refused commit kept the 470 pending, so 31 is still unaffordable.
            Assert.False(diamonds.HasEnoughDiamonds(31));
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            diamonds.CommitChanges();
            session.Frames(3);
            // The backend now holds 30 = 500 - 470, matching the display.
            Assert.Equal((30, "30"), (Backend.UserInfoService.userInfo.numDiamonds, Play.Text("PreGameDiamondsText")));
        });

        [Fact]
        public void ScreenOnTopBlocksTheOneBelowUntilTheBlockExpiresOrTheTopCloses() => Isolated.Run(() =>
        {
            var session = PreGame();
            var menu = Play.Find<MainMenuController>();
            var blocker = menu.inputBlocker.gameObject;
            // Opening the pre-game panel makes it ScreenBehaviours.current and raises the menu's
            // input blocker, which is still up after the click's wait and gone 1.2 s later.
            Assert.IsType<PreGameBehaviours>(ScreenBehaviours.current);
            Assert.True(blocker.activeSelf);
            session.Wait(1.2f);
            Assert.False(blocker.activeSelf);

            session.Click("PreGameCloseButton", 1f);
            Assert.Same(menu, ScreenBehaviours.current);
            // After only 0.2 s the blocker is up; closing the panel 0.7 s later returns current to
            // the menu and drops the blocker sooner than the first part's 1.2 s wait needed.
            session.Click("PlayButton", 0.2f);
            Assert.True(blocker.activeSelf);
            session.Click("PreGameCloseButton", 0.7f);
            Assert.Same(menu, ScreenBehaviours.current);
            Assert.False(blocker.activeSelf);

            // The longer of two blocks wins.
            menu.BlockInput(4f);
            // Worked: blocks of 4 s then 1 s; at 2.5 s the 1 s block has passed but the 4 s one
            // still holds, and at 2.5 + 1.6 = 4.1 s both have ended.
            menu.BlockInput(1f);
            session.Wait(2.5f);
            Assert.True(blocker.activeSelf);
            // Session.Run reports a click the blocker swallowed instead of performing it.
            Assert.StartsWith("blocked by InputBlocker", session.Run("click PlayButton"));
            session.Wait(1.6f);
            Assert.False(blocker.activeSelf);
        });

        [Fact]
        public void ItemsShopFailuresLeaveDecksAndDiamondsAsTheyWere() => Isolated.Run(() =>
        {
            var errors = new List<Backend.ItemsShopService.ErrorType>();
            // Called before Play.Boot this fails as not initialized; after boot, deck 9 has no
            // price entry, so the two errors arrive in that order.
            Backend.ItemsShopService.BuyDeck(1, null, (id, message, type) => errors.Add(type));
            var session = Play.Boot();
            Backend.ItemsShopService.BuyDeck(9, null, (id, message, type) => errors.Add(type));
            Assert.Equal(new[] { Backend.ItemsShopService.ErrorType.ServiceNotInitialized, Backend.ItemsShopService.ErrorType.DeckPriceEntryNotLoaded }, errors);

            session.Click("DecksMarketButton", 2f);
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            // With the backend unreachable, buying the second item ends, after MessageOkButton, in
            // the connection-failure message.
            session.Click("ItemActionButton2", 1f);
            session.Click("MessageOkButton", 3f);
            Assert.Equal("Connection failure! | No diamonds was taken\nfrom your account.", Message());
            // The deck list is still only [0] and the balance 500: the failed buy changed neither.
            Assert.Equal(new[] { 0 }, Backend.UserInfoService.userInfo.decks);
            Assert.Equal(500, Backend.UserInfoService.userInfo.numDiamonds);
        });

        [Fact]
        public void PurchaseServiceFailsBeforeInitForUnknownProductsAndKeepsAnUnsavedPurchasePending() => Isolated.Run(() =>
        {
            var errors = new List<string>();
            void Buy(string id) => Backend.PurchaseService.BuyProduct(id, null, (product, message, type, reason) => errors.Add(type + " " + reason));
            // Polls one frame at a time until the backend reports initialized; purchasing is not
            // ready yet, as the first error shows.
            var session = Session.Start();
            while (!Backend.IsInitialized()) session.Frames(1);
            Buy("diamonds_100");
            session.Wait(5f);
            // After 5 s purchasing is ready, so an id outside the catalogue now fails as not found
            // instead.
            Buy("diamonds_999");
            Assert.Equal(new[] { "UnityPurchasingNotInialized PurchasingUnavailable", "ProductNotFoundOrNotAvailable ProductUnavailable" }, errors);

            // Paid, but the diamonds cannot be saved: the purchase stays pending at the store.
            session.Click("DiamondsMarketButton", 2f);
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            // The next purchase completes on the store's side while the backend is unreachable, so
            // saving its diamonds fails.
            StandInStore.CompleteNextPurchase();
            session.Click("ItemActionButton1", 3f);
            Assert.Equal("Sync problems! | Please check you connection.", Message());
            session.Click("MessageOkButton", 2f);
            // A second try of the same product is refused because the first purchase is still
            // pending.
            session.Click("ItemActionButton1", 3f);
            Assert.Equal("Purchase failed! | There is a pending request\nto this purchase already.", Message());

            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            // Even with the backend back and the items reloaded, the balance stays 500: reloading
            // did not credit the pending purchase.
            Backend.UserInfoService.LoadItems();
            session.Frames(3);
            Assert.Equal(500, Backend.UserInfoService.userInfo.numDiamonds);
        });

        [Fact]
        public void BackendErrorsReachTheCallersAndARefusedFacebookConnectIsAnError() => Isolated.Run(() =>
        {
            // The backend is unreachable from boot on, so the user's info never loads.
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            var session = Session.Start();
            session.Wait(5f);
            var failures = new List<string>();
            // Both callbacks write to failures: success adds "loaded" and failure adds its
            // message, so the later count of 2 with "timeout" in each shows both calls failed and
            // neither succeeded.
            Backend.UserInfoService.LoadItems(() => failures.Add("loaded"), failures.Add);
            session.Frames(2);
            // Without the user's info the shops do not open; the menu says so.
            Play.Find<MainMenuController>().ShowDecksMarket();
            session.Wait(1f);
            Assert.Equal("Try again later | Decks market\nunavailable!", Message());
            session.Click("MessageOkButton", 1f);

            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            // BackendStateButton is pressed while the backend is reachable; the variable is set
            // again straight after, so AddCurrency fails like LoadItems did.
            session.Click("BackendStateButton", 1f);
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            Backend.UserInfoService.AddCurrency(10, () => failures.Add("saved"), failures.Add);
            session.Frames(2);
            Assert.Equal(2, failures.Count);
            Assert.All(failures, failure => Assert.Contains("timeout", failure));

            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            // An empty token makes the connect fail: the state becomes Error, the failure is
            // logged and the BackendState animator shows Retry.
            Backend.AddFacebookLogin("");
            session.Wait(2f);
            Assert.Equal(Backend.State.Error, Backend.CurrentState);
            Assert.Contains("[error] [Backend] Failed to facebook authenticate", Isolated.Log);
            Assert.Equal("Retry", Session.Find("BackendState").GetComponent<Animator>().CurrentState);
        });
    }
}
