namespace Slotmachine.Logic {
    using System;
    using Models;
    using FnType = Rules.Parser.FnType;

    /// <summary>
    /// Matches symbols against the mechanic's paytable rules, as Rules.RuleParser describes them.
    /// The first paytable item, in paytable order, with a set that holds is the win. A wild
    /// (Type not Normal) stands in for an argument allowing a symbol that is not Unreplaceable, and
    /// is then listed in Replacers at its position; a symbol of its own is preferred to a wild.
    /// Anticipation: some set could still be completed by the last reel alone, that reel bringing
    /// a symbol with HighPayout above 0 in the place of an argument that is not "any", while the
    /// first reels already show at least one other argument that is not "any".
    /// Paytable and SymbolOptions are read at each call, since the mechanic fills them after
    /// building this matcher.
    /// </summary>
    public class RuleMatcher {
        private const int Own = -1;
        private const int NoFit = -2;
        private const int Unknown = -3;

        private readonly SlotmachineMechanic mechanic;

        public RuleMatcher(SlotmachineMechanic mechanic) {
            this.mechanic = mechanic;
        }

        /// <summary>
        /// Checks the whole grid (nine cells, row by row) with the 9-argument lines and the
        /// scatters. Replacers has one entry per cell.
        /// </summary>
        public MatchResult GetCombinationResultForAllLines(byte[] symbols) {
            return GetResult(symbols);
        }

        /// <summary>
        /// Checks one payline (three symbols, reels left to right) with the 3-argument lines.
        /// Replacers has one entry per reel.
        /// </summary>
        public MatchResult GetCombinationResult(byte[] symbols) {
            return GetResult(symbols);
        }

        private MatchResult GetResult(byte[] symbols) {
            MatchResult win = null;
            bool isAnticipation = false;
            foreach (var paytableItem in this.mechanic.Paytable) {
                foreach (var set in paytableItem.Rule.SymbolsSets) {
                    bool isApplicable = (set.FunctionType == FnType.Line) ? set.Arguments.Length == symbols.Length : symbols.Length == 9;
                    if (!isApplicable) {
                        continue;
                    }
                    if (win == null) {
                        var placement = new Placement(symbols, false, 0);
                        if (Place(set, 0, placement)) {
                            win = new MatchResult() {
                                IsWin = true,
                                PaytableItem = paytableItem,
                                Replacers = placement.Replacers
                            };
                        }
                    }
                    // Anticipated: not held by the first reels alone, but held once the last
                    // reel brings one symbol.
                    if (!isAnticipation && !Place(set, 0, new Placement(symbols, true, 0))) {
                        isAnticipation = Place(set, 0, new Placement(symbols, true, 1));
                    }
                }
            }
            if (win != null) {
                win.IsAnticipation = isAnticipation;
                return win;
            }
            return isAnticipation ? MatchResult.FallAnticipation : MatchResult.Fall;
        }

        /// <summary>
        /// Places the arguments from argumentIndex on in turn, backtracking: a line argument on its
        /// own position, a scatter argument on any free cell.
        /// </summary>
        private bool Place(SymbolsSet set, int argumentIndex, Placement placement) {
            if (argumentIndex == set.Arguments.Length) {
                return !placement.NeedsUnknown || (placement.UnknownsLeft == 0 && placement.ShownCount > 0);
            }
            byte[] argument = set.Arguments[argumentIndex];
            bool isLine = set.FunctionType == FnType.Line;
            int firstCell = isLine ? argumentIndex : 0;
            int lastCell = isLine ? argumentIndex : placement.Symbols.Length - 1;
            bool isAnyArgument = Array.IndexOf(argument, SymbolsRule.AnySymbol) >= 0;
            // Own symbols are tried first, then wilds, then an unknown cell of the last reel.
            for (int pass = 0; pass < 3; pass++) {
                for (int cell = firstCell; cell <= lastCell; cell++) {
                    if (placement.IsUsed[cell]) {
                        continue;
                    }
                    int fit = Fit(argument, cell, placement);
                    int fitPass = (fit == Own) ? 0 : (fit == Unknown) ? 2 : 1;
                    if (fit == NoFit || fitPass != pass) {
                        continue;
                    }
                    placement.IsUsed[cell] = true;
                    placement.Replacers[cell] = (fit >= 0) ? fit : -1;
                    int unknownStep = (fit == Unknown) ? 1 : 0;
                    int shownStep = (fit != Unknown && !isAnyArgument) ? 1 : 0;
                    placement.UnknownsLeft -= unknownStep;
                    placement.ShownCount += shownStep;
                    if (Place(set, argumentIndex + 1, placement)) {
                        return true;
                    }
                    placement.IsUsed[cell] = false;
                    placement.Replacers[cell] = -1;
                    placement.UnknownsLeft += unknownStep;
                    placement.ShownCount -= shownStep;
                }
            }
            return false;
        }

        /// <summary>
        /// Own when the cell shows a symbol of the argument (or the argument is "any"), the index
        /// of the wild standing in, Unknown for a cell of the last reel still to come, or NoFit.
        /// </summary>
        private int Fit(byte[] argument, int cell, Placement placement) {
            var symbolOptions = this.mechanic.SymbolOptions;
            if (Array.IndexOf(argument, SymbolsRule.AnySymbol) >= 0) {
                return Own;
            }
            if (placement.IsLastReelUnknown && cell % 3 == 2) {
                if (placement.UnknownsLeft == 0) {
                    return NoFit;
                }
                foreach (byte symbol in argument) {
                    if (symbolOptions[symbol].HighPayout > 0) {
                        return Unknown;
                    }
                }
                return NoFit;
            }
            byte shown = placement.Symbols[cell];
            if (Array.IndexOf(argument, shown) >= 0) {
                return Own;
            }
            if (symbolOptions[shown].Type != SymbolType.Normal) {
                foreach (byte symbol in argument) {
                    if (!symbolOptions[symbol].Unreplaceable) {
                        return shown;
                    }
                }
            }
            return NoFit;
        }

        /// <summary>
        /// State of one placement. Cells of the last reel (column 2) count as unknown when
        /// IsLastReelUnknown; with unknownsLeft above 0, that many of them must take an argument,
        /// and ShownCount, the arguments other than "any" placed on shown cells, must be above 0.
        /// </summary>
        private class Placement {
            public readonly byte[] Symbols;
            public readonly bool IsLastReelUnknown;
            public readonly bool NeedsUnknown;
            public readonly bool[] IsUsed;
            public readonly int[] Replacers;
            public int UnknownsLeft;
            public int ShownCount;

            public Placement(byte[] symbols, bool isLastReelUnknown, int unknownsLeft) {
                Symbols = symbols;
                IsLastReelUnknown = isLastReelUnknown;
                NeedsUnknown = unknownsLeft > 0;
                UnknownsLeft = unknownsLeft;
                IsUsed = new bool[symbols.Length];
                Replacers = new int[symbols.Length];
                for (int i = 0; i < Replacers.Length; i++) {
                    Replacers[i] = -1;
                }
            }
        }
    }
}
