/*
 * Exercises the slot rule parser, the rule matcher and the spin mechanic against the dev_classic
 * machine configuration. Served downloads that configuration from a new device and, when given
 * rows, replaces its combination probabilities with that single grid. Tests then edit paytable,
 * symbol and feature lists before building a mechanic with FromState. Match turns space-separated
 * aliases into symbol indices, then matches one line for three symbols or all lines otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rules;
using Rules.Parser;
using Slotmachine.Loby.Models;
using Slotmachine.Logic;
using Slotmachine.Logic.Models;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J07: the paytable rules and the mechanic's features, on the machine FakeFetcher serves.
    /// </summary>
    public class SlotRulesTests
    {
        /// <summary>
        /// The served machine's configuration, downloaded as the slot controller downloads it;
        /// given rows of aliases, that grid is its only draw.
        /// </summary>
        private static SlotmachineConfigurationData Served(params string[] rows)
        {
            var config = GameHarness.Run(GameHarness.NewDevice().AppFetcher.DownloadSlotmachineConfiguration("dev_classic", 0));
            if (rows.Length > 0)
            {
                // A single combination with probability 1 leaves the draw no other outcome.
                config.CombinationProbabilities = new List<CombinationProbabilityData>
                {
                    new CombinationProbabilityData { Probability = 1, Combination = Grid(rows) }
                };
            }
            return config;
        }

        private static string[][] Grid(params string[] rows)
        {
            // Each row string becomes one row of aliases split on single spaces, so "a b c" gives
            // ["a", "b", "c"].
            return rows.Select(row => row.Split(' ')).ToArray();
        }

        private static MatchResult Match(SlotmachineMechanic mechanic, string symbols)
        {
            // An alias missing from SymbolOptions gives index -1, which the byte cast turns into
            // 255.
            byte[] line = symbols.Split(' ').Select(alias => (byte)Array.FindIndex(mechanic.SymbolOptions, o => o.Alias == alias)).ToArray();
            // Three symbols form one payline; the nine-symbol strings below are a whole grid,
            // checked on every line.
            return line.Length == 3 ? mechanic.RuleMatcher.GetCombinationResult(line) : mechanic.RuleMatcher.GetCombinationResultForAllLines(line);
        }

        [Fact]
        public void J07_RuleParser_ReadsLinesScattersAlternativesAndAny_AndRejectsAMalformedRule()
        {
            // Function names match regardless of case, spaces around arguments are ignored, and
            // '|' separates the alternatives for one position.
            var rule = RuleParser.Parse("line(seven, bar|cherry, any), SCATTER( bonus , bonus )");
            Assert.Equal(new[] { FnType.Line, FnType.Scatter }, rule.SymbolsSets.Select(set => set.FunctionType));
            Assert.Equal(new[] { "bar", "cherry" }, rule.SymbolsSets[0].Arguments[1]);
            Assert.Equal("any", rule.SymbolsSets[0].Arguments[2].Single());
            Assert.Equal(2, rule.SymbolsSets[1].Arguments.Count);
            // A line of nine arguments is accepted, as is one of three.
            Assert.Equal(9, RuleParser.Parse("line(any, any, any, seven, seven, seven, any, any, any)").SymbolsSets[0].Arguments.Count);

            // A two-argument line is rejected with a FormatException whose message quotes the
            // rule, and so is an unclosed parenthesis.
            Assert.Contains("line(seven, seven)", Assert.Throws<FormatException>(() => RuleParser.Parse("line(seven, seven)")).Message);
            Assert.Throws<FormatException>(() => RuleParser.Parse("line(seven, seven, seven"));
        }

        [Fact]
        public void J07_RuleMatcher_PaysTheFirstRuleThatHolds_WithWildsButNotForUnreplaceableSymbols()
        {
            var mechanic = SlotmachineMechanic.FromState(Served());
            int wild = Array.FindIndex(mechanic.SymbolOptions, o => o.Alias == "wild");

            var cherries = Match(mechanic, "cherry cherry cherry");
            Assert.Equal("line(cherry, cherry, cherry)", cherries.PaytableItem.Rule.Text);
            // Replacers hold -1 for each position that a symbol filled by itself, or the wild's
            // symbol index where a wild stood in.
            Assert.Equal(new[] { -1, -1, -1 }, cherries.Replacers);
            var wilds = Match(mechanic, "wild wild wild");
            // Three wilds pay as three sevens, the first paytable rule they can satisfy.
            Assert.Equal("line(seven, seven, seven)", wilds.PaytableItem.Rule.Text);
            Assert.Equal(new[] { -1, wild, -1 }, Match(mechanic, "seven wild seven").Replacers);
            // A wild does not replace jackpot, so jackpot-wild-jackpot pays nothing.
            Assert.False(Match(mechanic, "jackpot wild jackpot").IsWin);
            // With bonus only at positions 0 and 4, the scatter lacks a third bonus and the wild
            // at position 1 does not supply it; a bonus at position 8 completes it.
            Assert.False(Match(mechanic, "bonus wild cherry bar bonus cherry bar seven seven").IsWin);
            Assert.True(Match(mechanic, "bonus wild cherry bar bonus cherry bar seven bonus").IsWin);
        }

        [Fact]
        public void J07_RuleMatcher_AnticipatesAHighPayoutSymbolOnTheLastReel()
        {
            var mechanic = SlotmachineMechanic.FromState(Served());
            // Two sevens on the first reels, or a wild followed by a seven, flag anticipation of
            // the last reel; two bars, or jackpot beside a wild, do not.
            Assert.True(Match(mechanic, "seven seven cherry").IsAnticipation);
            Assert.True(Match(mechanic, "wild seven bar").IsAnticipation);
            Assert.False(Match(mechanic, "bar bar cherry").IsAnticipation);
            Assert.False(Match(mechanic, "jackpot wild bar").IsAnticipation);
        }

        [Fact]
        public void J07_Mechanic_ScatteredBonusesGiveFreeSpins_PlayedInTheSameResult()
        {
            var config = Served("seven cherry cherry", "bar bar bar", "cherry seven seven");
            // The paid spin takes this rigged grid, with three bonuses on the diagonal, and pays
            // 1; its 3 free spins follow in the same result and each pays 5.
            config.RiggedSession.Combinations[0].Combination = Grid("bonus cherry bar", "cherry bonus seven", "bar seven bonus");
            var result = SlotmachineMechanic.FromState(config).GetNextSpinResult(true);

            Assert.Equal(3, result.Spins[0].FreeSpins);
            Assert.Equal(new[] { SpinResultType.Spin, SpinResultType.FreeSpin, SpinResultType.FreeSpin, SpinResultType.FreeSpin }, result.Spins.Select(spin => spin.Type));
            Assert.Equal(new[] { 1f, 5f, 5f, 5f }, result.Spins.Select(spin => spin.Reward));
        }

        [Fact]
        public void J07_Mechanic_GoAgainRepaysTheSameGrid()
        {
            var config = Served("seven cherry cherry", "bar bar bar", "cherry seven seven");
            config.GoagainItems = new List<GoagainItem> { new GoagainItem { MinMultiplier = 1, MaxMultiplier = 10, Probabilities = new[] { 1f } } };
            // One go-again item with probability 1 makes the repeat certain; it reuses the paid
            // spin's symbols and pays its 5 again.
            var result = SlotmachineMechanic.FromState(config).GetNextSpinResult();

            Assert.Equal(new[] { SpinResultType.Spin, SpinResultType.GoAgain }, result.Spins.Select(spin => spin.Type));
            Assert.Equal(result.Spins[0].Symbols, result.Spins[1].Symbols);
            Assert.Equal(new[] { 5f, 5f }, result.Spins.Select(spin => spin.Reward));
        }

        [Fact]
        public void J07_Mechanic_AnExpandingWildFillsItsReel_AndPaysItsDrawnMultiplier()
        {
            var config = Served("cherry bar cherry", "seven expand seven", "bar cherry bar");
            config.Symbols.Add(new SymbolItemData { Alias = "expand", Type = "expand-wild", Multiplier = 1 });
            config.ExpandSymbols = new List<ExpandSymbolData> { new ExpandSymbolData { Alias = "x3", Probability = 1, Multiplier = 3 } };
            var mechanic = SlotmachineMechanic.FromState(config);
            var spin = mechanic.GetNextSpinResult().Spins[0];

            // Symbols are stored row by row, so indices 1, 4 and 7 form the middle reel: the
            // expand symbol drawn at its centre fills all three cells.
            Assert.Equal(new[] { "expand", "expand", "expand" }, new[] { 1, 4, 7 }.Select(i => mechanic.SymbolOptions[spin.Symbols[i]].Alias));
            // ExpandReels keeps the reel as it was drawn, with bar at its top.
            Assert.Equal("bar", mechanic.SymbolOptions[spin.ExpandReels[1].InitialSymbols[0]].Alias);
            // The 30 includes the drawn x3 multiplier.
            Assert.Equal(30, spin.Reward);
        }

        [Fact]
        public void J07_Mechanic_GoAgainAfterAnExpandingWild_RepaysItsDrawnMultiplier()
        {
            var config = Served("cherry bar cherry", "seven expand seven", "bar cherry bar");
            config.Symbols.Add(new SymbolItemData { Alias = "expand", Type = "expand-wild", Multiplier = 1 });
            config.ExpandSymbols = new List<ExpandSymbolData> { new ExpandSymbolData { Alias = "x3", Probability = 1, Multiplier = 3 } };
            config.GoagainItems = new List<GoagainItem> { new GoagainItem { MinMultiplier = 1, MaxMultiplier = 100, Probabilities = new[] { 1f } } };
            // With the go-again maximum widened to 100, the repeat pays the whole 30 again,
            // expanding multiplier included.
            var result = SlotmachineMechanic.FromState(config).GetNextSpinResult();

            Assert.Equal(new[] { SpinResultType.Spin, SpinResultType.GoAgain }, result.Spins.Select(spin => spin.Type));
            Assert.Equal(new[] { 30f, 30f }, result.Spins.Select(spin => spin.Reward));
        }

        [Fact]
        public void J07_Mechanic_TakeDealAndWheelOfFortuneMultiplyTheWin()
        {
            var config = Served("seven cherry cherry", "bar bar bar", "cherry seven seven");
            // Both features are switched on for Paytable[2], each with a single certain item, a
            // take deal of 2 and a wheel slot of 4, so the 5 this grid pays becomes 5 * 2 * 4 =
            // 40.
            config.Paytable[2].TakeDeal = true;
            config.Paytable[2].WheelOfFortune = true;
            config.TakeDealItems = new List<TakeDealItem> { new TakeDealItem { Multiplier = 2, WinProbability = 1 } };
            config.WheelOfFortune = new List<WheelOfFortuneItem> { new WheelOfFortuneItem { Alias = "1", Multiplier = 4, Probability = 1 } };
            var spin = SlotmachineMechanic.FromState(config).GetNextSpinResult().Spins[0];

            Assert.Equal(new[] { 2f, 2f, 2f }, spin.TakeDealData.Multipliers);
            Assert.Equal("1", spin.WheelOfFortuneItem.Alias);
            Assert.Equal(5 * 2 * 4, spin.Reward);
        }

        [Fact]
        public void J07_Mechanic_AJackpotIsDrawnOnlyWhenAllowed()
        {
            var config = Served();
            // Keeps only the combinations whose second row starts with jackpot or bar, and weights
            // each 0.5.
            config.CombinationProbabilities = config.CombinationProbabilities.Where(c => c.Combination[1][0] == "jackpot" || c.Combination[1][0] == "bar").ToList();
            config.CombinationProbabilities.ForEach(c => c.Probability = 0.5);
            var mechanic = SlotmachineMechanic.FromState(config);

            // The third argument controls whether a jackpot may be drawn: 20 spins with it
            // forbidden never win one, while 50 spins with it allowed win at least one.
            Assert.DoesNotContain(Enumerable.Range(0, 20).Select(i => mechanic.GetNextSpinResult(false, 0, false)), r => r.Spins[0].IsWinJackpot);
            Assert.Contains(Enumerable.Range(0, 50).Select(i => mechanic.GetNextSpinResult(false, 0, true)), r => r.Spins[0].IsWinJackpot);
        }
    }
}
