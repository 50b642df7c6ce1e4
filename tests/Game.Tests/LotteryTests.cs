/*
 * Draws a card result 8000 times from four weighted options, with one kind excluded, and checks
 * from the counts that only the weighted options that are not excluded come out.
 */
using System.Collections.Generic;
using System.Linq;
using Context.CardResult;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J06: the server's probability tables are drawn as weighted lotteries (here a card's result).
    /// </summary>
    public class LotteryTests
    {
        [Fact]
        public void J06_CardResultLottery_DrawsByWeight_AndNeverAnExcludedOrWeightlessOption()
        {
            var options = new List<CardResultLotteryData>
            {
                new CardResultLotteryData { kind = "win", probability = 1 },
                new CardResultLotteryData { kind = "lose_far", probability = 3 },
                new CardResultLotteryData { kind = "lose_win_bomb_booster", probability = 5 },
                new CardResultLotteryData { kind = "lose_close", probability = 0 }
            };

            var draws = Enumerable.Range(0, 8000)
                .Select(i => CardResultHelper.GetCardResultKind(options, new List<string> { "instant_booster" }))
                .ToList();

            var wins = draws.Count(d => d.is_win_without_booster);
            Assert.Equal(draws.Count, wins + draws.Count(d => d.lose_miss_cells_count == 9));
            // Weights 1 and 3 alone give a win share of 1/(1+3) = 0.25. If the weight-5 option
            // were drawn too, the share would be 1/9 ≈ 0.11, outside the 0.22–0.28 band.
            Assert.InRange(wins / 8000.0, 0.22, 0.28);
        }
    }
}
