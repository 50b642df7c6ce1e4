/*
 * Checks which configured popup a trigger opens, and when it may open again. Opened reproduces the
 * manager's choice without showing anything, while the buy test wires a scene so the real
 * OpenPopups shows its popups. ServerClockAhead moves time forward by handing the time syncer a
 * server reply with a later clock, which advances daily frequencies and countdowns. Each test
 * starts from a fresh GameHarness lobby.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J12: which configured popup a trigger opens, by its conditions, frequency and timer.
    /// </summary>
    public class PopupTests
    {
        [Fact]
        public void J12_LoginOpensTheStarterPack_OnceADay_UntilAFirstDeposit()
        {
            var game = GameHarness.InLobby();
            var starterPack = game.PopupsManager.PopupInstances.First(p => p.Config.Id == "101");

            Assert.Equal("101", Opened(game, "login"));
            // Opening starts the pack's one-hour countdown; the range lets the clock tick a second
            // before the read.
            Assert.InRange(starterPack.SecondsLeft(), 3599, 3600);
            // The same trigger asked again at once opens nothing, because the pack is held back
            // for the rest of the day.
            Assert.Null(Opened(game, "login"));

            ServerClockAhead(24 * 3600);
            // After a full day the countdown reads 0 and login offers the pack again.
            Assert.Equal(0, starterPack.SecondsLeft());
            Assert.Equal("101", Opened(game, "login"));

            // Buying offer 1 through the storage counts as the first deposit, so from then on
            // login no longer opens the pack, even a day later.
            game.PlayerStorage.ApplyShopOffer(Lobby.Offer(game, "1"));
            ServerClockAhead(24 * 3600);
            Assert.Null(Opened(game, "login"));
        }

        [Fact]
        public void J12_ABalanceTrigger_OpensItsPopup_BelowItsValue_FromItsLevel_OnceASession()
        {
            var game = GameHarness.InLobby();

            Assert.Null(Opened(game, "bingoCreditsBelowX"));
            // Lowering bingo credits by 20 still opens nothing while the player's level is below
            // the popup's level.
            game.PlayerStorage.DecreaseBingoCredits(20);
            Assert.Null(Opened(game, "bingoCreditsBelowX"));
            // The player's data comes back at level 2.
            var player = game.PlayerStorage.GetPlayerData();
            player.Experience = 100;
            game.PlayerStorage.ApplyPlayer(player);
            // At level 2 and with the lowered balance, popup 102 opens; asked again in the same
            // session, it does not.
            Assert.Equal("102", Opened(game, "bingoCreditsBelowX"));
            Assert.Null(Opened(game, "bingoCreditsBelowX"));

            // A trigger the configuration lacks opens nothing.
            Assert.False(GameHarness.Run(game.PopupsManager.OpenPopups("backToLobby")).Value);
        }

        [Fact]
        public void J12_TheStarterPacksBuyAction_ReachesItsOffer_AndThePurchaseFailsUnpaid()
        {
            var game = GameHarness.InLobby();
            WiredScene.Sounds();
            var priceNew = WiredScene.UI<Text>();
            var coinsView = WiredScene.UI<LayoutElement>();
            var widget = WiredScene.Wired<StarterPackOfferWidget>("StarterPackOffer",
                ("oldTextGo", new GameObject("OldText")), ("priceCoinGo", new GameObject("PriceCoin")),
                ("newPriceRt", WiredScene.UI<Image>().rectTransform), ("priceWas", WiredScene.UI<Text>()), ("priceNew", priceNew),
                ("coinsImageText", WiredScene.Digits()), ("bingoCreditsImageText", WiredScene.Digits()), ("coinsView", coinsView),
                ("bingoCreditsView", WiredScene.UI<LayoutElement>()), ("boostersView", WiredScene.UI<LayoutElement>()),
                ("daubAlertView", WiredScene.UI<LayoutElement>()), ("horizontalLayoutGroup", WiredScene.UI<HorizontalLayoutGroup>()));
            var pack = WiredScene.Wired<BaseConfigurablePopup>("StarterPack", ("type", "starter_pack"), ("offerWidgets", new BaseOfferWidget[] { widget }));
            var failed = WiredScene.Wired<PurchaseFailedPopup>("PurchaseFailed",
                ("tryAgainButton", WiredScene.UI<Button>()), ("supportButton", WiredScene.UI<Button>()));
            WiredScene.Popups(pack, failed, WiredScene.Wired<DejavuPopup>("Popup.Dejavu"),
                WiredScene.Wired<WhoopsiePopup>("Popup.Whoopsie"), WiredScene.Wired<ChaChingPopup>("Popup.Chaching"));

            // The task is not awaited here: it stays open while the pack and then the
            // failed-purchase popup are on screen, and it is read only after both close.
            var opening = game.PopupsManager.OpenPopups("login");
            Assert.True(FrameLoop.RunUntil(() => pack.ShowState == ShowStateType.Visible, 5));
            Assert.Equal("1.99", priceNew.text);
            Assert.True(coinsView.gameObject.activeSelf);
            // Pressing buy starts the real-money purchase, which ends unpaid and brings up the
            // PurchaseFailed popup.
            widget.OnBuyButtonPressed();
            Assert.True(FrameLoop.RunUntil(() => failed.ShowState == ShowStateType.Visible, 5));
            failed.OnCloseButtonPress();

            Assert.False(GameHarness.Run(opening).Value);
            Assert.Equal(2, ((FakeFetcher)GameApp.Fetcher).PaymentStatuses[1]);
            // The balance stays at the lobby's starting 43 coins, so nothing was granted.
            Assert.Equal(43, game.PlayerStorage.CoinsBalance);
        }

        /// <summary>
        /// The popup PopupsManager.OpenPopups would show: the first, by priority, whose TryOpen
        /// passes for the trigger's entries. Showing it needs the scene's PopupsContainer.
        /// </summary>
        private static string Opened(GameLogic game, string trigger)
        {
            var triggers = game.AppFetcher.GameConfiguration.Triggers.FindAll(t => t.TriggerName == trigger);
            // The empty dictionary and null are passed as they are; the order of PopupInstances
            // decides which of the passing popups is returned.
            var popup = game.PopupsManager.PopupInstances.FirstOrDefault(p => p.TryOpen(triggers, new Dictionary<string, int>(), null));
            return popup == null ? null : popup.Config.Id;
        }

        /// <summary>
        /// A server reply whose clock is that many seconds ahead.
        /// </summary>
        internal static void ServerClockAhead(int seconds)
        {
            // The new server time is the synced local milliseconds plus the offset; seconds *
            // 1000L multiplies in long, so one day gives 86,400,000 ms.
            var reply = new BaseResponseModel { ServerTimeUtc = GameApp.TimeSyncer.MillisecondsTimeStamp() + seconds * 1000L };
            GameApp.TimeSyncer.HandleResponseTimeSync(Task.FromResult(reply));
        }
    }
}
