using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI.Bingo.Chat;
using Bingo;
using Context;
using Context.BingFullControl;
using TalreBex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J06: a bingo round of a lobby room played through, as the room, card and bingo screens
    /// drive it, with the rewards applied to the player.
    /// </summary>
    public class BingoTests
    {
        /// <summary>
        /// A guest in a room of the lobby: the configuration applied as GameLogic.GoToLobby
        /// applies it, then the room's configuration and island as GameLogic.CreateBingo gets them
        /// (its bucket download aside).
        /// </summary>
        internal static GameLogic EnterRoom()
        {
            var game = GameHarness.InLobby();
            string alias = game.AppFetcher.GameConfiguration.BingoLobby[0].Alias;
            ContextLogic.IslandConfiguration = GameHarness.Run(game.AppFetcher.GetBingoConfiguration(alias));
            game.BingoIsland = game.BingoRoomsManager.GetBingoIsland(game.BingoPausableTime.MillisecondsTimeStamp());
            return game;
        }

        /// <summary>
        /// BuyCardScreen.Update: the island updated at the round's start until the round is drawn;
        /// a draw no ball order meets is tried again at the next frame.
        /// </summary>
        internal static void StartRound(GameLogic game)
        {
            var runner = new CollectExceptionBeforeThrow(new Dictionary<Type, int> { { typeof(Exception), 100 } });
            long start = game.BingoIsland.ActiveBingoRound.RoundStartMilliseconds;
            while (!runner.Run(() => game.BingoIsland.Update(start)))
            {
            }
        }

        /// <summary>
        /// A frame each call, half an interval after it: the island updated, every called number
        /// daubed on the playable cards, the booster that comes used when useBooster says so (its
        /// instant spot daubed too), then bingo called on a daubed pattern. Returns the time the
        /// round ended.
        /// </summary>
        internal static long PlayToEnd(GameLogic game, BingoRound round, Func<string, bool> useBooster, Action<long> eachFrame = null)
        {
            long time = round.RoundStartMilliseconds + 500;
            for (; !round.IsRoundEnded; time += round.CallsIntervalMilliseconds)
            {
                game.BingoIsland.Update(time);
                Daub(round, time);
                if (round.ActiveBooster != null && useBooster(round.ActiveBooster))
                {
                    round.UseActiveBooster(time);
                    Daub(round, time);
                }
                foreach (var card in round.PlayerCards.Where(c => c.IsPlayable && round.IsMatchBingo(c, true)))
                {
                    round.SayBingo(card, time);
                }
                eachFrame?.Invoke(time);
            }
            return time;
        }

        private static void Daub(BingoRound round, long time)
        {
            foreach (var card in round.PlayerCards.Where(c => c.IsPlayable))
            {
                foreach (var x in Cells(card).Where(x => !x.Cell.IsFree && !x.Cell.IsMarked && (x.Cell.SpotType == "instant_spot" || IsCalled(round, x.Cell))))
                {
                    round.Daub(x.Cell, time);
                }
            }
        }

        internal static bool IsCalled(BingoRound round, BingoRoundLogic.CardCell cell)
        {
            return round.CalledBalls.Any(b => b.Number == cell.Number);
        }

        [Fact]
        public void J06_ARoundIsBoughtDaubedAndWon_AndItsRewardsGoToThePlayer()
        {
            var game = EnterRoom();

            // BuyCardScreen.OnCardBought: the pack is paid, the round joined on the pausable clock.
            var pack = ContextLogic.IslandConfiguration.BuyCardOptions.Last();
            int credits = game.PlayerStorage.BingoCreditsBalance;
            game.PlayerStorage.DecreaseBingoCredits(pack.price.bingo_credits);
            Assert.Equal(credits - pack.price.bingo_credits, game.PlayerStorage.BingoCreditsBalance);
            BingoRound round = game.BingoIsland.ActiveBingoRound;
            round.Join(pack.cards_count, game.BingoPausableTime.MillisecondsTimeStamp());

            // The screens update the island each frame: a bingo called before any line is a bad
            // one; then every called number is daubed, the boosters used as they come and bingo
            // called on a daubed line.
            StartRound(game);
            var cards = round.PlayerCards;
            Assert.Single(round.CalledBalls);
            Assert.Equal(-1, round.SayBingo(cards[0], round.RoundStartMilliseconds));
            cards[0].BadBingoCount++;
            Assert.All(cards.SelectMany(c => Cells(c)), x => Assert.True(x.Cell.IsFree ? x.R == 2 && x.C == 2 : (x.Cell.Number - 1) / 15 == x.C));
            int coins = game.PlayerStorage.CoinsBalance, boosters = 0;
            long time = PlayToEnd(game, round, name => ++boosters > 0, now => Assert.Equal(
                Math.Min(75, (now - round.RoundStartMilliseconds) / round.CallsIntervalMilliseconds + 1), round.CalledBalls.Count));
            Assert.All(cards, c => Assert.NotNull(c.Win));
            Assert.True(boosters > 0);

            // BingoScreen.GameFinishedView and GameResultPopup.ApplyAllRewardsToPlayer.
            var data = ContextLogic.GetBingoRewardData(round.CollectRewardAndQuit(time));
            game.PlayerStorage.ApplyReward(data.Reward);
            foreach (var chest in data.PayoutRewards.SelectMany(p => p.TreasureChests))
            {
                game.PlayerStorage.ApplyReward(ContextLogic.GetRewardItemFromTreasureChest(chest.Rewards));
            }
            Assert.NotEmpty(data.PayoutRewards.SelectMany(p => p.TreasureChests));
            Assert.True(game.PlayerStorage.CoinsBalance > coins);
            Assert.NotEmpty(game.PlayerStorage.Collections);
            Assert.True(game.PlayerStorage.Level > 1);
            Assert.NotEmpty(game.PlayerStorage.LevelController.LelelUpItems);

            // GameLogic.GoToLevelUps: each level reached brings its chest, which LevelUpPopup
            // applies.
            coins = game.PlayerStorage.CoinsBalance;
            foreach (var levelUp in game.PlayerStorage.LevelController.LelelUpItems)
            {
                var levelChest = ContextLogic.GetTreasureChestResultByLevel(levelUp.Level);
                game.PlayerStorage.ApplyReward(ContextLogic.GetRewardItemFromTreasureChest(levelChest.Rewards));
            }
            Assert.True(game.PlayerStorage.CoinsBalance > coins);
        }

        [Fact]
        public void J06_ARoundLeftBeforeItsStart_GivesAnEmptyReward_AndThePlayerKeepsTheirBalance()
        {
            var game = EnterRoom();
            BingoRound round = game.BingoIsland.ActiveBingoRound;
            long now = game.BingoPausableTime.MillisecondsTimeStamp();
            round.Join(1, now);
            Assert.True(now < round.RoundStartMilliseconds);

            // BingoScreen.GameFinishedView and GameResultPopup.ApplyAllRewardsToPlayer, before the
            // round's start.
            int coins = game.PlayerStorage.CoinsBalance, level = game.PlayerStorage.Level;
            var data = ContextLogic.GetBingoRewardData(round.CollectRewardAndQuit(now));
            game.PlayerStorage.ApplyReward(data.Reward);
            Assert.True(round.IsPlayerLeftRound);
            Assert.Empty(data.PayoutRewards);
            Assert.Equal(coins, game.PlayerStorage.CoinsBalance);
            Assert.Equal(level, game.PlayerStorage.Level);
        }

        [Fact]
        public void J06_AScriptedCardAskingMoreChestsThanRemain_IsLeftInTheScript_AndTheRoundStarts()
        {
            var game = EnterRoom();

            // The room's script: as many cards as the start is tried, each asking two chests where
            // one remains.
            var card = new BingoCardResultItem { result = "win", place = 1, treasure_chests = 2 };
            ContextLogic.IslandConfiguration.FullControl = new BingoFullControl
            {
                CardResults = Enumerable.Repeat(card, 100).ToList(),
                TreasureChestResults = new List<BingoTreasureChestResultItem> { new BingoTreasureChestResultItem() },
            };
            BingoRound round = game.BingoIsland.ActiveBingoRound;
            round.Join(1, game.BingoPausableTime.MillisecondsTimeStamp());
            StartRound(game);
            Assert.Single(round.CalledBalls);
            Assert.Single(round.PlayerCards);
            var progress = game.PlayerStorage.BingoFullControl.Single(s => s.BingoAlias == ContextLogic.IslandConfiguration.Alias);
            Assert.Equal(0, progress.BingoCardsPlayed);
            Assert.Equal(0, progress.TreasureChestsWon);
        }

        [Fact]
        public void J06_AfterABotBingo_ThePlayersTalkIsAnswered_InALaterRoundToo()
        {
            var game = EnterRoom();
            WiredScene.Sounds();
            // The bingo screen's chat, as its scene holds it: a choose-message button prefab and
            // the two message bubbles.
            var prefabButton = WiredScene.UI<Button>();
            var prefab = WiredScene.Wired<ChooseMessageView>("ChooseMessage", ("button", prefabButton), ("text", WiredScene.UI<Text>()));
            prefabButton.transform.SetParent(prefab.transform);
            var received = WiredScene.UI<Text>();
            var grid = WiredScene.UI<GridLayoutGroup>();
            var chat = WiredScene.Wired<ChatView>("Chat", ("chatButtonClose", WiredScene.UI<Button>()), ("chatButtonOpen", WiredScene.UI<Button>()),
                ("chooseMessageGrid", grid), ("infoPanelView", new GameObject("Info")), ("chooseMessageViewPrefab", prefab),
                ("receivedMessageView", Bubble(received)), ("myMessageView", Bubble(WiredScene.UI<Text>())),
                ("botViewDatas", new List<BotViewData> { new BotViewData() }));
            chat.Init();

            // Each round: its start scenario, then the middle one at the fourth ball, where a bot
            // bingo comes. In the first round the player says nothing and the talk replies run
            // out; in the second the player answers "TY!", and a bot answers "WOW!".
            var wows = new List<int>();
            for (var roundNo = 0; roundNo < 2; roundNo++)
            {
                BingoRound round = game.BingoIsland.ActiveBingoRound;
                round.Join(1, game.BingoPausableTime.MillisecondsTimeStamp());
                StartRound(game);
                FrameLoop.Step();
                game.BingoIsland.Update(round.RoundStartMilliseconds + 3 * round.CallsIntervalMilliseconds);
                FrameLoop.Step();
                chat.TriggerEvent("bot_bingo");
                if (roundNo == 1)
                {
                    grid.transform.GetChild(2).GetComponentInChildren<Button>().onClick.Invoke();
                }
                var shown = 0;
                received.text = string.Empty;
                for (var frame = 0; frame < 45; frame++)
                {
                    FrameLoop.Step();
                    shown += received.text == "WOW!" ? 1 : 0;
                    received.text = string.Empty;
                }
                wows.Add(shown);
                // The bots' silent lines run out; the round is played to its end and left.
                FrameLoop.RunFor(20);
                game.BingoIsland.Update(PlayToEnd(game, round, name => false));
                round.CollectRewardAndQuit(game.BingoPausableTime.MillisecondsTimeStamp());
                game.BingoIsland.Update(game.BingoPausableTime.MillisecondsTimeStamp());
            }

            Assert.Equal(new[] { 0, 1 }, wows);
        }

        private static MessageView Bubble(Text text)
        {
            return WiredScene.Wired<MessageView>("Bubble", ("messageText", text), ("img", WiredScene.UI<Image>()), ("border", WiredScene.UI<Outline>()));
        }

        internal static IEnumerable<(BingoRoundLogic.CardCell Cell, int R, int C)> Cells(BingoRoundLogic.Card card)
        {
            return Enumerable.Range(0, 25).Select(i => (card.Cells[i / 5, i % 5], i / 5, i % 5));
        }
    }
}
