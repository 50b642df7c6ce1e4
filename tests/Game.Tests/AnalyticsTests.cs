/*
 * Drives lobby actions while capturing every Unity log line through
 * Application.logMessageReceived, then asserts on the lines the DeltaDNA, AppsFlyer and AdColony
 * code logs. Each test detaches its handler in a finally block so that later tests do not keep
 * collecting into a list nobody reads. One test also swaps GameApp.EnvironmentName and puts it
 * back there, because that static value outlives the test.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using DeltaDNA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J20: analytics events recorded with their parameters, and ads shown by their rules.
    /// </summary>
    public class AnalyticsTests
    {
        [Fact]
        public void J20_ABonusAndAPurchase_AreRecordedWithTheirParameters()
        {
            var game = GameHarness.InLobby();
            var log = new List<string>();
            // The handler is kept in a variable so that the same delegate instance can be removed
            // again in the finally block.
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                game.PlayerStorage.CollectHourlyBonus(new RewardItem { Coins = 100 });
                // The offer id "21" passed here is what the AppsFlyer check below finds as
                // af_content_id=21.
                GameHarness.Run(game.BuyShopOffer(Lobby.Offer(game, "21"), null, true));
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            // The test matches JSON fragments rather than whole lines, so the order of the event's
            // parameters does not matter.
            Assert.Contains(log, l => l.StartsWith("DDNA event reward ") && l.Contains("\"rewardName\":\"hourlyBonus\"") && l.Contains("\"virtualCurrencyAmount\":100"));
            Assert.Contains(log, l => l.StartsWith("DDNA event transaction ") && l.Contains("\"transactionName\":\"buyCredits\""));
            Assert.Contains(log, l => l.StartsWith("AppsFlyer event af_purchase ") && l.Contains("af_content_id=21"));
        }

        [Fact]
        public void J20_WithAnUnknownEnvironment_AnalyticsDoNotStart_AndTheBonusIsStillCollected()
        {
            // GameApp.Init runs once per process and sets the name, so it is changed after that.
            GameHarness.NewDevice();
            // The name is saved before the change so that the finally block can restore it; tests
            // that run later would otherwise start with "qa".
            var environment = GameApp.EnvironmentName;
            var log = new List<string>();
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                // The name is set before InLobby, so the lobby's startup already sees the unknown
                // environment.
                GameApp.EnvironmentName = "qa";
                var game = GameHarness.InLobby();
                game.PlayerStorage.CollectHourlyBonus(new RewardItem { Coins = 100 });
                // The result 143 is the 43 that the last test finds untouched, plus this bonus's
                // 100. The bonus is credited even though analytics never started.
                Assert.Equal(143, game.PlayerStorage.CoinsBalance);
            }
            finally
            {
                Application.logMessageReceived -= record;
                GameApp.EnvironmentName = environment;
            }

            Assert.DoesNotContain(log, l => l.StartsWith("DDNA started") || l.StartsWith("DDNA event clientDevice "));
        }

        [Fact]
        public void J20_OnThePhone_AdsAreAskedOfAdColony_NoneIsFilled_AndNothingIsGranted()
        {
            var log = new List<string>();
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                var game = GameHarness.InLobby();
                // The singleton is shared, so the lobby set up above is the one asking AdColony.
                var ads = Singleton<AdvertisementManager>.Instance;
                var adOffer = new OfferItemConfiguration { AdvertisingOffer = true, Reward = new RewardItem { Coins = 25 } };

                Assert.False(ads.IsAdAvailable(AdvertisementTrigger.CoinShop));
                // The refused ad returns false and leaves the balance at 43, so the offer's 25
                // coins are never credited.
                Assert.False(GameHarness.Run(game.BuyShopOffer(adOffer, null, true, ShopPanelType.Coins)).Value);
                Assert.False(GameHarness.Run(ads.AdTask(AdvertisementTrigger.FreeChestButton)).Value);
                Assert.Equal(43, game.PlayerStorage.CoinsBalance);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            // The exact lines carry the Android app and zone IDs, which shows that the Android
            // configuration was the one used.
            Assert.Contains("AdColony configured for " + GameApp.AdColonyAndroidAppID, log);
            Assert.Contains("AdColony has no ad for zone " + GameApp.AdColonyAndroidVideoZoneID, log);
        }
    }
}
