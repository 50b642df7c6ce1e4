using System.Collections.Generic;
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
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                game.PlayerStorage.CollectHourlyBonus(new RewardItem { Coins = 100 });
                GameHarness.Run(game.BuyShopOffer(Lobby.Offer(game, "21"), null, true));
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            Assert.Contains(log, l => l.StartsWith("DDNA event reward ") && l.Contains("\"rewardName\":\"hourlyBonus\"") && l.Contains("\"virtualCurrencyAmount\":100"));
            Assert.Contains(log, l => l.StartsWith("DDNA event transaction ") && l.Contains("\"transactionName\":\"buyCredits\""));
            Assert.Contains(log, l => l.StartsWith("AppsFlyer event af_purchase ") && l.Contains("af_content_id=21"));
        }

        [Fact]
        public void J20_AnAdIsShownByItsRules_AndAnAdOfferGrantsItsReward()
        {
            var game = GameHarness.InLobby();
            var ads = Singleton<AdvertisementManager>.Instance;
            // Off mobile no AdColony ad is loaded, so a show is only recorded, by the rules.
            var adOffer = new OfferItemConfiguration { AdvertisingOffer = true, Reward = new RewardItem { Coins = 25 } };

            Assert.False(ads.IsAdAvailable(AdvertisementTrigger.BoosterShop));
            Assert.False(ads.IsAdAvailable(AdvertisementTrigger.Login));
            Assert.True(ads.IsAdAvailable(AdvertisementTrigger.CoinShop));

            Assert.True(GameHarness.Run(game.BuyShopOffer(adOffer, null, true, ShopPanelType.Coins)).Value);
            Assert.Equal(68, game.PlayerStorage.CoinsBalance);
            Assert.False(GameHarness.Run(game.BuyShopOffer(adOffer, null, true, ShopPanelType.Coins)).Value);
            Assert.False(GameHarness.Run(game.BuyShopOffer(adOffer, null, true)).Value);

            // Two coin shop videos a day, ten minutes apart.
            PopupTests.ServerClockAhead(600);
            Assert.True(GameHarness.Run(ads.AdTask(AdvertisementTrigger.CoinShop)).Value);
            PopupTests.ServerClockAhead(600);
            Assert.False(ads.IsAdAvailable(AdvertisementTrigger.CoinShop));
            PopupTests.ServerClockAhead(24 * 3600);
            Assert.True(ads.IsAdAvailable(AdvertisementTrigger.CoinShop));
            Assert.Equal(68, game.PlayerStorage.CoinsBalance);
        }
    }
}
