/*
 * Checks that each bonus is granted only as often as its rule or timer allows. Each test starts
 * from a fresh lobby built by GameHarness and drives the player storage or freebies controller
 * directly. It grants the reward, checks the coins it added, then repeats the trigger and checks
 * the balance stays put. The hourly chest instead moves the server clock past its wait. The
 * balances asserted are absolute, so they assume the 43 coins a fresh device holds here.
 */
using Assets.Scripts.Game;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Popups;
using Context;
using DeltaDNA;
using TalreBex.UI.Canvas;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J09: bonuses granted once per their rule and timer.
    /// </summary>
    public class BonusTests
    {
        [Fact]
        public void J09_TheHourlyBonusChest_IsCollectedOnce_UntilItsFourHoursPass()
        {
            var storage = GameHarness.InLobby().PlayerStorage;

            // HourlyBonusMapWidget draws the chest; HourlyBonusPopup.Collect collects it.
            Assert.True(storage.GetHourlyBonus());
            var chest = HourlyBonusRewardHelper.Instance.GetReward();
            storage.CollectHourlyBonus(ContextLogic.GetRewardItemFromTreasureChest(chest.Rewards));
            Assert.Equal("wooden", chest.TreasureChestType);
            // The chest's coins land on top of the starting 43, so this accepts a wooden chest
            // worth anywhere from 10 to 20 coins.
            Assert.InRange(storage.CoinsBalance, 53, 63);
            Assert.False(storage.GetHourlyBonus());
            // The range allows one second to pass between collecting and this check: 14400 right
            // after the collect, or 14399 if the clock ticked over.
            Assert.InRange(storage.SecondLeftToHourlyBonus(), 4 * 3600 - 1, 4 * 3600);

            // The clock moves one second past the four hours, so the chest must be available
            // again.
            PopupTests.ServerClockAhead(4 * 3600 + 1);
            Assert.True(storage.GetHourlyBonus());
        }

        [Fact]
        public void J09_AFacebookPlayersJoinBonus_IsCollectedOnce()
        {
            var game = GameHarness.InLobby();
            Assert.True(GameHarness.Run(game.FacebookJoin()).Value);
            var storage = game.PlayerStorage;
            int coins = storage.CoinsBalance;

            // GameLogic.FacebookConnectBonuses queues it; FacebookBonusPopup collects it.
            storage.CheckFbJoinBonus();
            // The same item is passed to both Collect calls below, so the second call tests a
            // repeated collect.
            var bonus = storage.CollectItems.Find(x => x is FbJoinBonusCollectItem);
            storage.Collect(bonus);
            storage.Collect(bonus);
            storage.CheckFbJoinBonus();

            // The balance rises by exactly 10, despite two collects and a second check.
            Assert.Equal(coins + 10, storage.CoinsBalance);
            Assert.DoesNotContain(storage.CollectItems, x => x is FbJoinBonusCollectItem);
        }

        [Fact]
        public void J09_APushPromoCode_IsGrantedOnce()
        {
            var game = GameHarness.InLobby();
            WiredScene.Sounds();
            var chaChing = WiredScene.Wired<ChaChingPopup>("Popup.Chaching",
                ("coinsRewardWidget", WiredScene.Wired<RewardPopupWidget>("Coins", ("currencyText", WiredScene.Digits()))),
                ("bcRewardWidget", WiredScene.UI<RewardPopupWidget>()), ("boostersRewardWidget", WiredScene.UI<RewardPopupWidget>()));
            var dejavu = WiredScene.Wired<DejavuPopup>("Popup.Dejavu");
            WiredScene.Popups(chaChing, dejavu);
            var freebies = game.AppFetcher.GameConfiguration.FreebiesData;
            var welcome = freebies.Find(x => x.PromoCode == "welcome_coins");
            // With this entry removed, the first check below meets a code the configuration does
            // not know.
            freebies.Remove(welcome);

            // A code the configuration does not hold yet is kept for a later check.
            DDNA.Instance.AndroidNotifications.PushDeeplinkData = "welcome_coins";
            game.FreebiesController.CheckFreebies();
            FrameLoop.RunFor(1);
            // The balance is still the starting 43, so nothing was granted for the unknown code.
            Assert.Equal(43, game.PlayerStorage.CoinsBalance);
            freebies.Add(welcome);
            // No new push is set before this check, so the 100 coins that bring the balance to 143
            // can only come from the code kept by the first check.
            game.FreebiesController.CheckFreebies();
            Assert.True(FrameLoop.RunUntil(() => chaChing.ShowState == ShowStateType.Visible, 5));
            Assert.Equal(143, game.PlayerStorage.CoinsBalance);

            // The same push again finds the code collected.
            DDNA.Instance.AndroidNotifications.PushDeeplinkData = "welcome_coins";
            game.FreebiesController.CheckFreebies();
            Assert.True(FrameLoop.RunUntil(() => dejavu.ShowState == ShowStateType.Visible, 5));
            // The repeated push shows the dejavu popup and grants nothing.
            Assert.Equal(143, game.PlayerStorage.CoinsBalance);
        }

        [Fact]
        public void J09_RatingTheGame_IsRewardedOncePerVersion()
        {
            var storage = GameHarness.InLobby().PlayerStorage;

            // These are two ratings in the same version. The balance of 53 shows that only the
            // first was rewarded, with 10 coins.
            storage.SaveRate(5);
            storage.SaveRate(4);
            Assert.True(storage.IsVersionRated());
            Assert.Equal(53, storage.CoinsBalance);

            // An update of the game may be rated again.
            GameApp.GameVersion += ".1";
            Assert.False(storage.IsVersionRated());
            storage.SaveRate(3);
            // Rating the new version adds another 10 coins, taking the balance from 53 to 63.
            Assert.Equal(63, storage.CoinsBalance);
        }
    }
}
