using System;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Context;
using DeltaDNA;
using Newtonsoft.Json;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;

namespace Game.Tests
{
    /// <summary>
    /// The shop's offers as the payment lists them.
    /// </summary>
    internal static class Lobby
    {
        public static OfferItemConfiguration Offer(GameLogic game, string bundleId)
        {
            return game.Payment.GetProductById(bundleId);
        }
    }

    /// <summary>
    /// J08: shop offers bought through GameLogic.BuyShopOffer.
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void J08_ACoinPricedOffer_DeductsItsPriceAndGrantsItsReward_AndIsRefusedOnTooLittleBalance()
        {
            var game = GameHarness.InLobby();
            game.PlayerStorage.ApplyReward(new RewardItem { Coins = 100 });

            // Offer "21" costs 100 coins and gives 5 bingo credits.
            var bought = GameHarness.Run(game.BuyShopOffer(Lobby.Offer(game, "21"), null, true));

            Assert.True(bought.Value);
            Assert.Equal(43, game.PlayerStorage.CoinsBalance);
            Assert.Equal(28, game.PlayerStorage.BingoCreditsBalance);

            // A second one is refused on the 43 coins left: the "PurchaseFailed" popup shows and
            // nothing changes.
            var failed = WiredScene.Wired<PurchaseFailedPopup>("PurchaseFailed",
                ("tryAgainButton", WiredScene.UI<Button>()), ("supportButton", WiredScene.UI<Button>()));
            WiredScene.Popups(failed);
            var refused = game.BuyShopOffer(Lobby.Offer(game, "21"), null, true);
            Assert.True(FrameLoop.RunUntil(() => failed.ShowState == ShowStateType.Visible, 5));
            failed.OnCloseButtonPress();
            Assert.False(GameHarness.Run(refused).Value);
            Assert.Equal(43, game.PlayerStorage.CoinsBalance);
            Assert.Equal(28, game.PlayerStorage.BingoCreditsBalance);
        }

        [Fact]
        public void J08_ARealMoneyOffer_FailsUnpaid_AndGrantsNothing()
        {
            var game = GameHarness.InLobby();
            var fetcher = (FakeFetcher)GameApp.Fetcher;

            // Offer "3" sells 500 coins for real money; the store stand-in leaves it unpaid.
            var buying = game.BuyShopOffer(Lobby.Offer(game, "3"));
            Assert.True(FrameLoop.RunUntil(() => buying.IsCompleted));

            Assert.Equal(2, fetcher.PaymentStatuses[1]);
            Assert.Equal(43, game.PlayerStorage.CoinsBalance);
            // It then ends at the "PurchaseFailed" popup, which only a scene holds.
            Assert.IsType<NullReferenceException>(buying.Exception.InnerException);
        }

        [Fact]
        public void J08_APaidPurchase_IsGrantedOnce_WhenItsReceiptNamesTheProduct()
        {
            var game = GameHarness.InLobby();
            var fetcher = (FakeFetcher)GameApp.Fetcher;

            FakeStore.PayNextPurchase(Receipt(new { orderId = "GPA.1" }));
            Assert.False(GameHarness.Run(game.Payment.BuyShopOffer(Lobby.Offer(game, "3"))).Value);

            FakeStore.PayNextPurchase(Receipt(new { orderId = "GPA.2", productId = "3" }));
            Assert.True(GameHarness.Run(game.BuyShopOffer(Lobby.Offer(game, "3"), null, true)).Value);
            Assert.True(FrameLoop.RunUntil(() => fetcher.PaymentStatuses.ContainsKey(2)));

            Assert.Equal(1, fetcher.PaymentStatuses[2]);
            Assert.Equal(543, game.PlayerStorage.CoinsBalance);
            Assert.Equal(1, game.PlayerStorage.TransactionCount);
        }

        /// <summary>
        /// A store receipt as Unity IAP gives it: the purchase data, signed, in its payload.
        /// </summary>
        private static string Receipt(object purchaseData)
        {
            var payload = JsonConvert.SerializeObject(new { json = JsonConvert.SerializeObject(purchaseData), signature = "signed" });
            return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "GPA", Payload = payload });
        }
    }
}
