/*
 * Covers the collection flow: round rewards complete a collection, its reward is granted, and the
 * pawn shop trades and rerolls the spare items. Game state comes from BingoTests.EnterRoom. The
 * pawn shop's panel, slots, trade row and popups are assembled with WiredScene, field by field.
 * The tests then press the same methods the buttons would and pump FrameLoop until the UI reaches
 * the expected state. Private fields and methods are reached by reflection through Field<T> and
 * direct GetField/GetMethod calls. A second test checks that a refused trade leaves spares, items
 * and coins unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using ContextLogic = Context.ContextLogic;
using Context.Collections;
using TalreBex.BucketStorageUI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;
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
        /// <summary>
        /// This quality key is used for every spare count asserted below.
        /// </summary>
        private const string Common = "common_quality_collection";

        [Fact]
        public void J11_RoundItemsCompleteACollection_ThenSparesAreTradedAndRerolled()
        {
            var game = BingoTests.EnterRoom();
            var island = ContextLogic.IslandConfiguration;
            var collections = game.CollectionsController;

            // A round's reward, as GameResultPopup applies it.
            game.PlayerStorage.ApplyReward(new RewardItem { Collections = Items(("collection_compass", 4)) });
            // Four compasses alone do not complete the collection; the map below is still needed.
            Assert.False(collections.IsCollectionComplete(island.CollectionsSpawnProbability));
            game.PlayerStorage.ApplyReward(new RewardItem { Collections = Items(("collection_map", 1)) });
            Assert.True(collections.IsCollectionComplete(island.CollectionsSpawnProbability));
            // After the map completes the collection, the test expects three common spares from
            // the four compasses.
            Assert.Equal(3, collections.GetSpareCountByQuality(Common));

            // Its reward, as CollectionCompletedPopup's OK grants it.
            game.PlayerStorage.AddPlayerCollectedCollectionCompleteReward(island.Alias);
            game.PlayerStorage.ApplyCollectionReward(island.CollectionReward);
            // The collection reward of 500 coins lands on top of the starting 43.
            Assert.Equal(43 + 500, game.PlayerStorage.CoinsBalance);
            Assert.True(game.PlayerStorage.HasPlayerCollectedCollectionCompleteReward(island.Alias));

            // The pawn shop's first trade (3 common spares and 10 coins for a rare item), pressed on
            // its row. The item's "_big" image is already stored, as the CDN would deliver it.
            var image = island.Resources.Find(r => r.Name == "collection_map_big");
            var file = Path.Combine(Application.persistentDataPath, GameLogic.BucketsStorage.GetPath(image));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 8, 0, 0, 0, 8 });
            WiredScene.Sounds();
            var slots = new PawnShopPanelItem[5];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Slot();
            }
            var reroll = WiredScene.UI<Button>();
            reroll.image = WiredScene.UI<Image>();
            var collect = WiredScene.UI<Button>();
            collect.image = WiredScene.UI<Image>();
            var panel = WiredScene.Wired<PawnShopPanel>("PawnShopPanel",
                ("bg", WiredScene.UI<Image>()), ("glow", WiredScene.UI<Image>()), ("ray", WiredScene.UI<Image>()),
                ("joe", WiredScene.UI<Image>()), ("joeGotYou", WiredScene.UI<Image>()), ("items", slots),
                ("allItems", WiredScene.UI<RectTransform>()), ("rerollButton", reroll), ("collectButton", collect),
                ("rerollPrice", WiredScene.UI<Text>()), ("rerollPriceHolder", WiredScene.UI<RectTransform>()),
                ("freePriceHolder", WiredScene.UI<RectTransform>()), ("globalCg", WiredScene.UI<CanvasGroup>()),
                ("bubbleAnimations", new List<AnimationPlayer>()), ("collectionButton", WiredScene.UI<AnimationPlayer>()),
                ("collectionButtonRt", WiredScene.UI<RectTransform>()));
            var complete = WiredScene.Wired<BasePopup>("PurchaseComplete");
            WiredScene.Popups(WiredScene.Wired<PawnShopPopup>("Popup.PawnShop"), complete);
            var row = WiredScene.Wired<PawnShopItem>("Trade", ("giveImgs", Images(3)), ("getImgs", Images(3)),
                ("giveAmount", WiredScene.UI<Text>()), ("getAmount", WiredScene.UI<Text>()), ("coinsPriceText", WiredScene.UI<Text>()),
                ("realMoneyPriceText", WiredScene.UI<Text>()), ("bingoCreditsPriceText", WiredScene.UI<Text>()),
                ("freePriceView", WiredScene.UI<RectTransform>()), ("coinsPriceView", WiredScene.UI<RectTransform>()),
                ("realMoneyPriceView", WiredScene.UI<RectTransform>()), ("bingoCreditsPriceView", WiredScene.UI<RectTransform>()),
                ("backgroundBucketImage", WiredScene.UI<Image>().gameObject.AddComponent<BucketImage>()));
            // The first offer in the pawn-shop configuration is the trade described above.
            row.Init(PawnShop(game).OfferList[0], 3, 0, 0, "pawn_shop");
            row.OnExchangeButton();
            var shown = Field<Text>(slots[0], "itemName");
            // The slot's name text turns to "map" only once the traded item has been shown, so
            // this waits for the trade's result.
            Assert.True(FrameLoop.RunUntil(() => shown.text == "map", 5));
            Assert.False(slots[1].gameObject.activeSelf);
            Assert.Equal(8, Field<Image>(slots[0], "itemImage").sprite.texture.width);
            // The trade costs 10 coins, taking the balance from 543 to 533. It uses all three
            // common spares and adds a second map.
            Assert.Equal(533, game.PlayerStorage.CoinsBalance);
            Assert.Equal(0, collections.GetSpareCountByQuality(Common));
            Assert.Equal(2, collections.GetCollectionAmount("collection_map"));

            // The item is tapped to reveal it, then the reroll (the first is free, its purchase
            // confirmed) puts it back for a new rare item.
            var tap = Field<Button>(slots[0], "tapButton");
            // The tap button becomes interactable only after the reveal is ready, so the tap is
            // delayed until then.
            Assert.True(FrameLoop.RunUntil(() => tap.interactable, 10));
            slots[0].OnTap();
            Assert.True(FrameLoop.RunUntil(() => reroll.interactable, 5));
            shown.text = null;
            panel.OnRerollButton();
            // The reroll hands the map back immediately, so the count drops from 2 to 1 before the
            // new item arrives.
            Assert.Equal(1, collections.GetCollectionAmount("collection_map"));
            // The reroll's purchase is confirmed through this popup. The new item is shown only
            // after the popup is closed.
            Assert.True(FrameLoop.RunUntil(() => complete.ShowState == ShowStateType.Visible, 5));
            complete.OnCloseButtonPress();
            Assert.True(FrameLoop.RunUntil(() => shown.text == "map", 10));
            // The new rare item is a map again, and the balance is unchanged at 533 because the
            // first reroll is free.
            Assert.Equal(2, collections.GetCollectionAmount("collection_map"));
            Assert.Equal(533, game.PlayerStorage.CoinsBalance);
        }

        /// <summary>One of the panel's item slots, as the scene holds it.</summary>
        private static PawnShopPanelItem Slot()
        {
            // Every serialized field the slot reads is given an object, and the sprite and color
            // arrays hold three entries each.
            var slot = WiredScene.Wired<PawnShopPanelItem>("Slot", ("bubbles", new Sprite[3]), ("retrades", new Sprite[3]),
                ("beforeTaps", new Sprite[3]), ("tapToReveals", new Sprite[3]), ("textColors", new Color[3]),
                ("itemImage", WiredScene.UI<Image>()), ("newRibbonImage", WiredScene.UI<Image>()), ("bubble", WiredScene.UI<Image>()),
                ("reTradeBubble", WiredScene.UI<Image>()), ("beforeTapBubble", WiredScene.UI<Image>()),
                ("tapToReveal", WiredScene.UI<Image>()), ("newRibbon", WiredScene.UI<RectTransform>()),
                ("glowAnimationPlayer", WiredScene.UI<AnimationPlayer>()), ("tapToRevealAnimation", WiredScene.UI<AnimationPlayer>()),
                ("appearAnimation", WiredScene.UI<AnimationPlayer>()), ("dissapearAnimation", WiredScene.UI<AnimationPlayer>()),
                ("animatedObjectRt", WiredScene.UI<RectTransform>()), ("itemName", WiredScene.UI<Text>()),
                ("islandName", WiredScene.UI<Text>()), ("tapButton", WiredScene.UI<Button>()), ("cg", WiredScene.UI<CanvasGroup>()),
                ("animatedObjectCg", WiredScene.UI<CanvasGroup>()));
            // thisRt is not in the field list above, so it is set by reflection to the slot's own
            // transform.
            typeof(PawnShopPanelItem).GetField("thisRt", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slot, slot.transform);
            return slot;
        }

        /// <summary>
        /// Returns count fresh UI images, used for the trade row's give and get image arrays.
        /// </summary>
        private static Image[] Images(int count)
        {
            var images = new Image[count];
            for (int i = 0; i < count; i++)
            {
                images[i] = WiredScene.UI<Image>();
            }
            return images;
        }

        /// <summary>
        /// Reads a private instance field by name. GetField returns null for a name that does not
        /// exist, so a misspelled name fails here with a NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void J11_ATradeWhosePurchaseIsRefusedTakesNoSparesAndGrantsNothing()
        {
            var game = BingoTests.EnterRoom();
            var failed = WiredScene.Wired<PurchaseFailedPopup>("PurchaseFailed",
                ("tryAgainButton", WiredScene.UI<Button>()), ("supportButton", WiredScene.UI<Button>()));
            WiredScene.Popups(WiredScene.Wired<PawnShopPopup>("Popup.PawnShop"), failed);
            // This reward takes 40 coins off the starting 43, leaving 3, and adds four compasses
            // without the map.
            game.PlayerStorage.ApplyReward(new RewardItem { Coins = -40, Collections = Items(("collection_compass", 4)) });

            // The first trade's 10 coins are more than the 3 left, so BuyShopOffer answers false.
            // (The trade button's OnExchangeButton opens the shop on a short balance instead, so
            // the trade is started directly here; a failed store purchase ends the same way.)
            var item = new GameObject("Trade").AddComponent<PawnShopItem>();
            const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
            // The offer is set directly because the row's Init is skipped. Without it, the private
            // method would have no offer to trade.
            typeof(PawnShopItem).GetField("currentOffer", hidden).SetValue(item, PawnShop(game).OfferList[0]);
            typeof(PawnShopItem).GetMethod("ExchangeCollectionOffer", hidden).Invoke(item, null);

            Assert.True(FrameLoop.RunUntil(() => failed.ShowState == ShowStateType.Visible, 5));
            failed.OnCloseButtonPress();
            FrameLoop.RunFor(1);
            // The failed trade took no spares: three remain, and the player still holds only the
            // compass entry, with the coins unchanged at 3.
            Assert.Equal(3, game.CollectionsController.GetSpareCountByQuality(Common));
            Assert.Single(game.PlayerStorage.Collections);
            Assert.Equal(3, game.PlayerStorage.CoinsBalance);
        }

        /// <summary>
        /// Finds the popup configuration keyed "pawn_shop"; its OfferList holds the trades used by
        /// both tests.
        /// </summary>
        private static PopupConfiguration PawnShop(GameLogic game)
        {
            return ConfigurableUIElementHelper.FindConfiguration(game.AppFetcher.GameConfiguration.Popups, "pawn_shop");
        }

        /// <summary>
        /// Builds the collection list of a reward from id and count pairs, in the order given.
        /// </summary>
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
