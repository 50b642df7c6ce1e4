using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Scripts;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Bingo;
using Context;
using Context.CardResult;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J06's rules: the outcome drawn for each card, daubs and bingo calls, the bots' places and
    /// the round's end, over rounds joined and played through BingoRound.
    /// </summary>
    public class BingoRulesTests
    {
        private static readonly string[] Boosters = { "free_spot_booster", "double_free_spot_booster", "instant_booster", "bomb_booster" };

        /// <summary>
        /// Joins the island's round with one card per outcome kind at the given place (and the
        /// booster's improvement), as the dev menu's simulation scripts them, and starts it.
        /// </summary>
        private static BingoRound Join(GameLogic game, long time, int position, int improve, params string[] kinds)
        {
            var simulation = game.BingoContext.BingoSimulationContext;
            simulation.IsCardResultItems = simulation.IsCardPosition = simulation.IsImproveCardPositions = simulation.IsPlayersRange = true;
            simulation.PlayersRangeFrom = simulation.PlayersRangeTo = 50;
            simulation.CardResultItems = kinds.Select(CardResultHelper.Parse).ToList();
            simulation.CardPosition = position;
            simulation.ImproveCardPositions = improve;
            BingoRound round = game.BingoIsland.ActiveBingoRound;
            round.Join(kinds.Length, time);
            BingoTests.StartRound(game);
            return round;
        }

        [Fact]
        public void J06_EachCardGetsTheOutcomeDrawnForIt_OverManyRounds()
        {
            var game = BingoTests.EnterRoom();
            game.PlayerStorage.ApplyReward(new RewardItem { Boosters = Boosters.ToDictionary(b => b, b => 1000) });
            var random = new Random(6);
            string[] plain = { "win", "lose_far", "lose_close", "lose_almost" };
            long time = game.BingoPausableTime.MillisecondsTimeStamp();
            for (int i = 0; i < 200; i++)
            {
                // Plain rounds of one to four cards; a booster round has the one card its booster
                // acts on, and only the scripted booster is used. The first place, called before
                // the booster meter can fill, is left out of the booster wins.
                int position = random.Next(3, 11), improve = random.Next(1, position - 1);
                string[] kinds = i % 2 == 0
                    ? Enumerable.Range(0, random.Next(1, 5)).Select(_ => plain[random.Next(plain.Length)]).ToArray()
                    : new[] { (random.Next(2) == 0 ? "win_win_" : "lose_win_") + Boosters[random.Next(Boosters.Length)] };
                BingoRound round = Join(game, time, position, improve, kinds);
                bool used = false;
                var winBalls = new Dictionary<BingoRoundLogic.Card, int>();
                time = BingoTests.PlayToEnd(game, round, name => name == CardResultHelper.Parse(kinds[0]).win_booster_name && !used && (used = true),
                    now => round.PlayerCards.Where(c => c.Win != null).ToList().ForEach(c => winBalls.TryAdd(c, round.CalledBalls.Count - 1)));

                // A card wins at the call of the place drawn for it (the dev menu's debug info lists
                // them); cards drawn to the same place take it and the next ones in their order.
                var debugInfo = new StringBuilder();
                round.GetDebugInfo(debugInfo, time);
                int[] placeBalls = Regex.Match(debugInfo.ToString(), "Bingo balls by place: (.*)").Groups[1].Value.Split(", ").Select(int.Parse).ToArray();
                int place = position;
                for (int c = 0; c < kinds.Length; c++)
                {
                    var result = CardResultHelper.Parse(kinds[c]);
                    var card = round.PlayerCards[c];
                    if (result.is_win_with_booster)
                    {
                        Assert.Equal(position - improve, card.Win?.Place);
                        Assert.Equal(placeBalls[position - improve], winBalls[card]);
                    }
                    else if (result.is_win_without_booster)
                    {
                        Assert.Equal(place++, card.Win?.Place);
                        Assert.Equal(placeBalls[position], winBalls[card]);
                    }
                    else
                    {
                        Assert.Null(card.Win);
                        Assert.Equal(result.lose_miss_cells_count, BingoTests.Cells(card).Count(x => !x.Cell.IsFree && !BingoTests.IsCalled(round, x.Cell)));
                    }
                }
                round.CollectRewardAndQuit(time);
                game.BingoIsland.Update(time);
            }
        }

        [Fact]
        public void J06_ADaubNeedsItsBallCalled_ABingoADaubedPattern_AndBadBingosPutTheCardOut()
        {
            var game = BingoTests.EnterRoom();
            BingoRound round = Join(game, game.BingoPausableTime.MillisecondsTimeStamp(), 5, 1, "win", "win");
            BingoRoundLogic.Card daubed = round.PlayerCards[0], left = round.PlayerCards[1];
            long time = round.RoundStartMilliseconds;

            // A daub before its ball's call is false: no reward, the cell stays unmarked.
            var early = BingoTests.Cells(daubed).First(x => !x.Cell.IsFree && !BingoTests.IsCalled(round, x.Cell)).Cell;
            Assert.Null(round.Daub(early, time));
            Assert.True(early.IsMarkedBeforeBallCalled);
            Assert.False(early.IsMarked);

            // Only the first card is daubed: its bingo counts once a line of it is daubed, not before.
            int daubs = 0;
            for (; daubed.Win == null; time += round.CallsIntervalMilliseconds)
            {
                game.BingoIsland.Update(time);
                foreach (var x in BingoTests.Cells(daubed).Where(x => !x.Cell.IsFree && !x.Cell.IsMarked && BingoTests.IsCalled(round, x.Cell)))
                {
                    Assert.NotNull(round.Daub(x.Cell, time));
                    daubs++;
                }
                bool isLineDaubed = Lines.Any(line => line.All(c => daubed.Cells[c.R, c.C].IsFree || daubed.Cells[c.R, c.C].IsMarked));
                Assert.Equal(isLineDaubed, round.SayBingo(daubed, time) > 0);
            }

            // The second card's line is called but not daubed: bad bingos, counted by the card
            // view, until the card is out; with no card left to play the round is over.
            Assert.True(round.IsMatchBingo(left, false));
            Assert.False(round.IsRoundEnded);
            for (int bad = 1; bad <= round.BadBingoLimit + 1; bad++)
            {
                Assert.Equal(-1, round.SayBingo(left, time));
                left.BadBingoCount++;
                Assert.Equal(round.BadBingoLimit - bad, left.BadBingoLeft);
            }
            Assert.False(left.IsPlayable);
            Assert.True(round.IsRoundEnded);
            Assert.True(round.BingosLeft > 0);
            Assert.Equal(daubs, round.CollectRewardAndQuit(time).DaubsReward.Count);
        }

        [Fact]
        public void J06_TheBotsTakeThePlacesAsTheirBallsCome_AndTheRoundEndsAtItsWinLimit()
        {
            var game = BingoTests.EnterRoom();
            BingoRound round = Join(game, game.BingoPausableTime.MillisecondsTimeStamp(), 5, 1, "lose_far");
            var winsByCalls = new List<(int Calls, int Wins)>();
            BingoTests.PlayToEnd(game, round, name => false, now => winsByCalls.Add((round.CalledBalls.Count, round.WonBingos.Count)));

            // No line before the fourth ball; the places are taken in order, the last at the last
            // win ball, which ends the round.
            Assert.All(winsByCalls.Where(w => w.Calls < 4), w => Assert.Equal(0, w.Wins));
            Assert.Equal(Enumerable.Range(1, round.TotalBingosWinLimit), round.WonBingos.Select(w => w.Place));
            Assert.Equal(0, round.BingosLeft);
            Assert.Equal(ContextLogic.IslandConfiguration.BingoLastWinBall + 1, winsByCalls.Last().Calls);
            Assert.True(winsByCalls[winsByCalls.Count - 2].Wins < round.TotalBingosWinLimit);
        }

        /// <summary>
        /// The cells of every row, column and diagonal and the four corners.
        /// </summary>
        private static readonly List<(int R, int C)[]> Lines = Enumerable.Range(0, 5)
            .SelectMany(i => new[] { Enumerable.Range(0, 5).Select(j => (i, j)).ToArray(), Enumerable.Range(0, 5).Select(j => (j, i)).ToArray() })
            .Append(Enumerable.Range(0, 5).Select(i => (i, i)).ToArray())
            .Append(Enumerable.Range(0, 5).Select(i => (i, 4 - i)).ToArray())
            .Append(new[] { (0, 0), (0, 4), (4, 0), (4, 4) })
            .ToList();
    }
}
