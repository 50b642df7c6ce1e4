using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using ContextLogic = Context.ContextLogic;
using Context.Collections;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J11: collection items from rounds, a completed collection's reward, and the pawn shop's
    /// trade and reroll of spare items, as the round result, collection and pawn-shop popups call
    /// the game's classes.
    /// </summary>
    public class CollectionsTests
    {
        private const string Common = "common_quality_collection";

        [Fact]
        public void J11_RoundItemsCompleteACollection_ThenSparesAreTradedAndRerolled()
        {
            var game = BingoTests.EnterRoom();
            var island = ContextLogic.IslandConfiguration;
            var collections = game.CollectionsController;

            // A round's reward, as GameResultPopup applies it.
            game.PlayerStorage.ApplyReward(new RewardItem { Collections = Items(("collection_compass", 4)) });
            Assert.False(collections.IsCollectionComplete(island.CollectionsSpawnProbability));
            game.PlayerStorage.ApplyReward(new RewardItem { Collections = Items(("collection_map", 1)) });
            Assert.True(collections.IsCollectionComplete(island.CollectionsSpawnProbability));
            Assert.Equal(3, collections.GetSpareCountByQuality(Common));

            // Its reward, as CollectionCompletedPopup's OK grants it.
            game.PlayerStorage.AddPlayerCollectedCollectionCompleteReward(island.Alias);
            game.PlayerStorage.ApplyCollectionReward(island.CollectionReward);
            Assert.Equal(43 + 500, game.PlayerStorage.CoinsBalance);
            Assert.True(game.PlayerStorage.HasPlayerCollectedCollectionCompleteReward(island.Alias));

            // The pawn shop's first trade (3 common spares and 10 coins for a rare item), as
            // PawnShopItem.ExchangeCollectionOffer and PawnShopPanel.AddItem run it.
            var trade = PawnShop(game).OfferList[0];
            Assert.True(GameHarness.Run(game.BuyShopOffer(trade, null, true)));
            collections.DecreaseSpareCollections(trade.PawnShopGetPayItemQuality(), trade.PawnShopGetPayItemValue());
            var got = new List<CollectionsSpawnProbabilityData>
            {
                collections.GetRandomItemByQuality(island.CollectionsSpawnProbability, trade.PawnShopGetRecieveItemQuality())
            };
            collections.AddCollectionItemsList(got);
            Assert.Equal(533, game.PlayerStorage.CoinsBalance);
            Assert.Equal(0, collections.GetSpareCountByQuality(Common));
            Assert.Equal(2, collections.GetCollectionAmount("collection_map"));

            // A reroll, as PawnShopPanel.OnRerollButton runs it: the items shown go back first.
            collections.DecreaseCollectionsAmount(got);
            Assert.Equal(1, collections.GetCollectionAmount("collection_map"));
        }

        [Fact]
        public void J11_ATradeWhosePurchaseIsRefusedTakesNoSparesAndGrantsNothing()
        {
            var game = BingoTests.EnterRoom();
            var failed = WiredScene.Wired<PurchaseFailedPopup>("PurchaseFailed",
                ("tryAgainButton", WiredScene.UI<Button>()), ("supportButton", WiredScene.UI<Button>()));
            WiredScene.Popups(WiredScene.Wired<PawnShopPopup>("Popup.PawnShop"), failed);
            game.PlayerStorage.ApplyReward(new RewardItem { Coins = -40, Collections = Items(("collection_compass", 4)) });

            // The first trade's 10 coins are more than the 3 left, so BuyShopOffer answers false.
            // (The trade button's OnExchangeButton opens the shop on a short balance instead, so
            // the trade is started directly here; a failed store purchase ends the same way.)
            var item = new GameObject("Trade").AddComponent<PawnShopItem>();
            const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(PawnShopItem).GetField("currentOffer", hidden).SetValue(item, PawnShop(game).OfferList[0]);
            typeof(PawnShopItem).GetMethod("ExchangeCollectionOffer", hidden).Invoke(item, null);

            Assert.True(FrameLoop.RunUntil(() => failed.ShowState == ShowStateType.Visible, 5));
            failed.OnCloseButtonPress();
            FrameLoop.RunFor(1);
            Assert.Equal(3, game.CollectionsController.GetSpareCountByQuality(Common));
            Assert.Single(game.PlayerStorage.Collections);
            Assert.Equal(3, game.PlayerStorage.CoinsBalance);
        }

        private static PopupConfiguration PawnShop(GameLogic game)
        {
            return ConfigurableUIElementHelper.FindConfiguration(game.AppFetcher.GameConfiguration.Popups, "pawn_shop");
        }

        private static List<CollectionUserType> Items(params (string id, int count)[] items)
        {
            var result = new List<CollectionUserType>();
            foreach (var (id, count) in items)
            {
                result.Add(new CollectionUserType { Id = id, Count = count });
            }
            return result;
        }
    }
}
