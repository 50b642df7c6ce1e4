/*
 * Runs a three-by-three slot machine. FromState turns a configuration model into symbol options,
 * paytable rules and weighted tables, and GetNextSpinResult then builds one SpinResult from a
 * first spin plus any follow-up spins. Each spin goes through ContinueSpin. It draws a nine-cell
 * grid stored row by row, so reel r is cells r, r+3 and r+6. It then applies expanding wilds and
 * held reels, scores lines through GetMatchResults and the RuleMatcher, and prices wins with the
 * weighted pickers. Between calls the instance keeps the random generator and the previous
 * SpinResult, whose locked reels change how the next call draws and holds symbols.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Slotmachine.Logic.Models;

namespace Slotmachine.Logic  {

    /// <summary>
    /// Instances come only from FromState, because the constructor is private; every spin method
    /// reads the tables that FromState fills.
    /// </summary>
    public class SlotmachineMechanic {

        /// <summary>
        /// A single generator feeds every draw (grids, mysterious values, expand multipliers,
        /// go-again checks, take-deal offers, wheel items), so the values drawn depend on the order
        /// of calls.
        /// </summary>
        private readonly System.Random random = new System.Random();
        /// <summary>
        /// Created in the constructor with a reference back to this mechanic, before FromState
        /// fills the tables; GetMatchResults sends every grid and every payline to it.
        /// </summary>
        public RuleMatcher RuleMatcher;
        /// <summary>
        /// Null until the first GetNextSpinResult call finishes; after that it holds that call's
        /// result, so the next call can see which reels were locked and copy them from its last
        /// grid.
        /// </summary>
        private SpinResult previousSpinResult;

        public PaytableItem[] Paytable { get; private set; }
        /// <summary>
        /// Weighted start grids: GetStartSymbols uses Probability for ordinary draws and
        /// StackProbability for respins and for draws made while reels are locked.
        /// </summary>
        public CombinationProbability[] CombinationProbabilities { get; private set; }
        /// <summary>
        /// Null when the configuration has none; otherwise rigged spins consume the entries in
        /// order, one entry per spin within a result.
        /// </summary>
        public RiggedCombination[] RiggedCombinations { get; private set; }
        /// <summary>
        /// Digit symbols flagged IsMultiplier; all other digit symbols go to MysteriousFreeSpins,
        /// and GetDigitSymbolByProbability draws from both lists.
        /// </summary>
        public List<DigitSymbolData> MysteriousMultiplierStack { get; private set; }
        public List<DigitSymbolData> MysteriousFreeSpins { get; private set; }
        public List<ExpandSymbolData> ExpandSymbols { get; private set; }

        public List<WheelOfFortuneItem> WheelOfFortuneItems { get; set; }

        /// <summary>
        /// Null when not configured, which also leaves IsGoAgainMachine false, so CheckGoAgain is
        /// only reached when this list has items.
        /// </summary>
        public List<GoagainItem> GoagainItems { get; set; }

        public List<TakeDealItem> TakeDealItems { get; set; }

        /// <summary>
        /// Indexed by symbol byte; byte i is the i-th symbol of the configuration.
        /// </summary>
        public SymbolOptions[] SymbolOptions { get; private set; }

        /// <summary>
        /// GetMatchResults adds per-line results only for 1, 3, 5 and 9; any other value leaves
        /// just the all-lines result under key 0.
        /// </summary>
        public byte Paylines { get; private set; }

        public byte[] DefaultCombination { get; private set; }

        public bool IsGoAgainMachine { get; private set; }

        public bool IsTakeDeal { get; private set; }

        private SlotmachineMechanic() {
            previousSpinResult = null;
            RuleMatcher = new RuleMatcher(this);
        }

        /// <summary>
        /// Builds one SpinResult. If the first spin awards free spins, exactly that many FreeSpin
        /// spins follow. Otherwise the result can get go-again spins, a feature keyed on the centre
        /// symbol of reel 1, and lock or unlock marks for reels 0 and 2. With isRigged, grids come
        /// from RiggedCombinations starting at riggedIndex. With canWinJackpot false, ContinueSpin
        /// redraws grids that hit a jackpot.
        /// </summary>
        public SpinResult GetNextSpinResult(bool isRigged = false, int riggedIndex = 0, bool canWinJackpot = false) {
            SpinResult result = new SpinResult() {
                Spins = new List<SpinItemResult>(),
                LockReels = new List<int>(),
                UnlockReels = new List<int>(),
                RiggedSpinsDone = 0,
            };
            ContinueSpin(result, SpinResultType.Spin, isRigged, riggedIndex, canWinJackpot);
            // The award of the first spin alone decides which branch runs; when it is above zero,
            // the go-again, respin and lock handling below is skipped.
            int freeSpinsCount = result.Spins[0].FreeSpins;
            if (freeSpinsCount > 0) {
                // Stays true until some free spin wins. If it is still true at the last free spin,
                // that spin is drawn with needWin. Example: with 3 free spins where spins 1 and 2
                // lose, spin 3 is redrawn until it wins, within ContinueSpin's retry limit.
                bool hasWins = true;
                for (int i = 0; i < freeSpinsCount; i++) {
                    if (i == freeSpinsCount - 1 && hasWins) { 
                        ContinueSpin(result, SpinResultType.FreeSpin, isRigged, riggedIndex, canWinJackpot, true);
                    } else {
                        ContinueSpin(result, SpinResultType.FreeSpin, isRigged, riggedIndex, canWinJackpot, false);
                    }
                    var lastSpin = result.Spins[result.Spins.Count - 1];
                    if (lastSpin.HasWin) {
                        hasWins = false;
                    }
                }
            }
            else {
                var initialSpin = result.Spins[0];
                // Cells 3, 4 and 5 form the middle row, so these are the centre symbols of reels
                // 0, 1 and 2.
                byte mainMultiplierSymbol = initialSpin.Symbols[3];
                byte middleMultiplierSymbol = initialSpin.Symbols[4];
                byte lastMultiplierSymbol = initialSpin.Symbols[5];
                var sos1 = this.SymbolOptions[mainMultiplierSymbol];
                var sos2 = this.SymbolOptions[middleMultiplierSymbol];
                var sos3 = this.SymbolOptions[lastMultiplierSymbol];
                bool hasPayline = false;
                bool hasWinPayline = false;
                // -1 means a winning line runs through the centre cell with no substitution there.
                // A value above -1 is the index of the symbol that substituted at the centre, and
                // -2 means no checked line won. So hasPayline marks a natural centre win, and
                // hasWinPayline marks any centre win.
                int replacerAt5Position = GetReplacerAt5Position(initialSpin.MatchedResults);
                if (replacerAt5Position == -1) {
                    hasWinPayline = true;
                    hasPayline = true;
                } else if (replacerAt5Position > -1) {
                    hasWinPayline = true;
                }
                // Each pass looks at the newest spin. A win asks CheckGoAgain with that spin's
                // reward and index, and each yes appends a GoAgain spin, so the loop ends on the
                // first losing spin or refused draw.
                if (this.IsGoAgainMachine) {
                    bool goAgain = false;
                    do {
                        int lastSpinIndex = result.Spins.Count - 1;
                        var lastSpin = result.Spins[lastSpinIndex];
                        if (lastSpin.HasWin) {
                            goAgain = CheckGoAgain(lastSpin.Reward, lastSpinIndex);
                        } else {
                            goAgain = false;
                        }
                        if (goAgain) {
                            ContinueSpin(result, SpinResultType.GoAgain, isRigged, riggedIndex, canWinJackpot);
                        }
                    } while (goAgain);
                }
                // Runs only when the centre win came from a substitution. Reel 1 is held and
                // SpinTillLose spins are appended until one has no win; no count limits them.
                if (sos2.Type == SymbolType.SpinTillLoseWild) {
                    if (hasWinPayline && !hasPayline) {
                        initialSpin.StuckReels = new List<int>() { 1 };
                        SpinItemResult lastSpin;
                        do {
                            ContinueSpin(result, SpinResultType.SpinTillLose, isRigged, riggedIndex, canWinJackpot);
                            lastSpin = result.Spins[result.Spins.Count - 1];
                        } while (lastSpin.HasWin);
                    }
                }
                else if (sos2.Type == SymbolType.MultiplierRespinWild) {
                    // StuckReels on the first spin is what ContinueSpin reads to copy reel 1 from
                    // the latest grid into the single Respin.
                    initialSpin.StuckReels = new List<int>() { 1 };
                    ContinueSpin(result, SpinResultType.Respin, isRigged, riggedIndex, canWinJackpot);

                }
                else if (sos2.Type == SymbolType.MysteriousMultiplierWithRespin) {
                    // Holds reel 1 for one MysteriousRespin, which ContinueSpin prices with a
                    // freshly drawn mysterious multiplier.
                    initialSpin.StuckReels = new List<int>() { 1 };
                    ContinueSpin(result, SpinResultType.MysteriousRespin, isRigged, riggedIndex, canWinJackpot);
                }
                // Reels 0 and 2 toggle. A centre stack wild locks the reel unless the previous
                // call had already locked it, in which case the reel is reported in UnlockReels
                // instead. The next call, seeing LockReels, draws from stack probabilities and
                // copies the locked reel from this result's last spin, so the same wild normally
                // returns and triggers the unlock.
                if (sos1.Type == SymbolType.StackMultiplierWild) {
                    if (this.previousSpinResult != null &&
                        this.previousSpinResult.LockReels.Contains(0)) {
                        if (!result.UnlockReels.Contains(0)) {
                            result.UnlockReels.Add(0);
                        }
                    } else {
                        if (!result.LockReels.Contains(0)) {
                            result.LockReels.Add(0);
                        }
                    }
                }
                if (sos3.Type == SymbolType.StackMultiplierWild) {
                    if (this.previousSpinResult != null &&
                        this.previousSpinResult.LockReels.Contains(2)) {
                        if (!result.UnlockReels.Contains(2)) {
                            result.UnlockReels.Add(2);
                        }
                    } else {
                        if (!result.LockReels.Contains(2)) {
                            result.LockReels.Add(2);
                        }
                    }
                }
            }
            // Stored only after all follow-up spins, so every spin of this result still sees the
            // previous call's locks.
            this.previousSpinResult = result;
            return result;
        }

        /// <summary>
        /// Draws one grid for the given spin type, redrawing while it breaks a constraint, then
        /// prices it and appends a SpinItemResult to spinResult. A FreeSpin may not award more free
        /// spins, a jackpot needs canWinJackpot, and needWin demands a win. At most 100 grids are
        /// drawn, and the last one is kept even if it breaks a constraint.
        /// </summary>
        private void ContinueSpin(SpinResult spinResult, SpinResultType spinResultType, bool isRiggedSpin, int riggedSpinIndex, bool canWinJackpot, bool needWin = false) {
            Dictionary<byte, MatchResult> results;
            var itemType = spinResultType;
            bool needRecheck;
            bool hasFreeSpin = false;
            bool hasJackpot = false;
            bool hasWin = false;
            bool isRigged = false;
            // Rigged grids are taken in sequence. Each rigged spin raises RiggedSpinsDone, so with
            // riggedIndex 2 the first spin uses entry 2 and the next uses entry 3. Once the index
            // passes the array's end, grids are drawn at random.
            int subSpinIndex = riggedSpinIndex + spinResult.RiggedSpinsDone;

            if (isRiggedSpin && RiggedCombinations != null && subSpinIndex < RiggedCombinations.Length) {
                isRigged = true;
            }
            byte[] symbols = new byte[9];
            Dictionary<int, ExpandReelData> expandReels = new Dictionary<int, ExpandReelData>();
            int needRecheckCounter = 100;
            bool isOnlyJackpot = false;
            do {
                hasFreeSpin = false;
                hasJackpot = false;
                hasWin = false;
                // A go-again spin draws nothing new: it scores the previous spin's grid array
                // again with a copy of its expand data.
                if (spinResultType == SpinResultType.GoAgain) {
                    var lastSpin = spinResult.Spins[spinResult.Spins.Count - 1];
                    symbols = lastSpin.Symbols;
                    expandReels = new Dictionary<int, ExpandReelData>(lastSpin.ExpandReels);
                } else {
                    // True when the previous call locked reels; it switches the draw to stack
                    // probabilities and makes those reels be copied below.
                    bool hasStackDone = this.previousSpinResult != null && this.previousSpinResult.Spins.Count > 0 && this.previousSpinResult.LockReels.Count > 0;
                    bool fromStackOnly = spinResultType == SpinResultType.Respin ||
                        spinResultType == SpinResultType.SpinTillLose ||
                        spinResultType == SpinResultType.MysteriousRespin ||
                        hasStackDone;
                    var OriginalStartStockSymbols = GetStartSymbols(fromStackOnly, isRigged, subSpinIndex);
                    // GetStartSymbols hands back the stored array itself, so the grid is copied
                    // into a local buffer and the overwrites below leave the tables unchanged.
                    Array.Copy(OriginalStartStockSymbols, symbols, 9);
                    var startSymbolsOptions_0 = this.SymbolOptions[symbols[3]];
                    var startSymbolsOptions_1 = this.SymbolOptions[symbols[4]];
                    var startSymbolsOptions_2 = this.SymbolOptions[symbols[5]];
                    // Cleared on every attempt, so a redrawn grid keeps no expansion from an
                    // earlier attempt.
                    expandReels.Clear();
                    // A centre expanding wild fills its reel: cells 0 and 6 take the value of cell
                    // 3. The reel's three original symbols and a multiplier drawn from
                    // ExpandSymbols are stored under reel key 0, and pricing later uses that
                    // multiplier instead of the symbol's own.
                    if (startSymbolsOptions_0.Type == SymbolType.ExpandingWild) {
                        var initialSymbols = new byte[] { symbols[0], symbols[3], symbols[6] };
                        symbols[0] = symbols[3];
                        symbols[6] = symbols[3];
                        expandReels.Add(0, GetExpandSymbolByProbability(this.ExpandSymbols, initialSymbols));
                    }
                    // Same expansion for reel 1 (cells 1, 4, 7) and, below, for reel 2 (cells 2,
                    // 5, 8).
                    if (startSymbolsOptions_1.Type == SymbolType.ExpandingWild) {
                        var initialSymbols = new byte[] { symbols[1], symbols[4], symbols[7] };
                        symbols[1] = symbols[4];
                        symbols[7] = symbols[4];
                        expandReels.Add(1, GetExpandSymbolByProbability(this.ExpandSymbols, initialSymbols));
                    }
                    if (startSymbolsOptions_2.Type == SymbolType.ExpandingWild) {
                        var initialSymbols = new byte[] { symbols[2], symbols[5], symbols[8] };
                        symbols[2] = symbols[5];
                        symbols[8] = symbols[5];
                        expandReels.Add(2, GetExpandSymbolByProbability(this.ExpandSymbols, initialSymbols));
                    }  
                    // Held reels come from the previous call's last spin when that call locked
                    // reels. Otherwise they come from this result's latest spin when its first
                    // spin set StuckReels. Holding runs after expansion, so it replaces the cells
                    // of any reel expanded on that reel.
                    byte[] lastSymbols = null;
                    List<int> stuckReel = null;
                    if (hasStackDone) {
                        var lastSpin = this.previousSpinResult.Spins[this.previousSpinResult.Spins.Count - 1];
                        lastSymbols = lastSpin.Symbols;
                        stuckReel = this.previousSpinResult.LockReels;
                    } else {
                        if (spinResult != null &&
                            spinResult.Spins.Count > 0 &&
                            spinResult.Spins[0].StuckReels != null &&
                            spinResult.Spins[0].StuckReels.Count > 0) {

                            var lastSpin = spinResult.Spins[spinResult.Spins.Count - 1];
                            var initialSpin = spinResult.Spins[0];
                            lastSymbols = lastSpin.Symbols;
                            stuckReel = initialSpin.StuckReels;
                        }
                    }
                    if (lastSymbols != null && stuckReel != null) {
                        if (stuckReel.Contains(0)) {
                            symbols[0] = lastSymbols[0];
                            symbols[3] = lastSymbols[3];
                            symbols[6] = lastSymbols[6];
                        }
                        if (stuckReel.Contains(1)) {
                            symbols[1] = lastSymbols[1];
                            symbols[4] = lastSymbols[4];
                            symbols[7] = lastSymbols[7];
                        }
                        if (stuckReel.Contains(2)) {
                            symbols[2] = lastSymbols[2];
                            symbols[5] = lastSymbols[5];
                            symbols[8] = lastSymbols[8];
                        }
                    }                  
                }
                results = GetMatchResults(symbols);
                // Keys 0 to 9 cover the all-lines result and every line GetMatchResults can add;
                // keys that were not added are skipped.
                for (byte i = 0; i < 10; i++) {
                    if (results.ContainsKey(i)) {
                        var matchedResult = results[i];
                        if (matchedResult.IsWin && !hasWin) {
                            hasWin = true;
                        }
                        // Any winning line that would award free spins, fixed or mysterious,
                        // counts here, so a free spin that could chain more free spins is redrawn.
                        if (itemType == SpinResultType.FreeSpin && matchedResult.IsWin && !hasFreeSpin) {
                            if (matchedResult.PaytableItem.FreeSpins > 0 ||
                                matchedResult.PaytableItem.MysteriousFreeSpins ||
                                matchedResult.PaytableItem.MysteriousFreeSpinsWithMultiplier) {
                                hasFreeSpin = true;
                            }
                        }
                        if (matchedResult.IsWin && matchedResult.PaytableItem.Jackpot && !hasJackpot) {
                            hasJackpot = true;
                        }
                        if (hasJackpot && hasFreeSpin) {
                            break;
                        }
                    }
                }
                needRecheckCounter--;
                // After the 100th attempt a free spin that still awards free spins is kept, and
                // isOnlyJackpot makes its award zero further down.
                if (itemType == SpinResultType.FreeSpin && hasFreeSpin && needRecheckCounter <= 0) {
                    hasFreeSpin = false;
                    isOnlyJackpot = true;
                }
                if ((itemType == SpinResultType.FreeSpin && hasFreeSpin) || (!canWinJackpot && hasJackpot) || (needWin && !hasWin)) {
                    needRecheck = true;
                } else {
                    needRecheck = false;
                }
            } while (needRecheck && needRecheckCounter > 0);

            SpinItemResult spinItemResult = new SpinItemResult() {
                Type = spinResultType,
                MatchedResults = results,
                Symbols = symbols,
                ExpandReels = expandReels
            };
            
            // Drawn once per MysteriousRespin spin and applied to every winning line of it.
            if (spinResultType == SpinResultType.MysteriousRespin) {
                spinItemResult.MysteriousMultiplier = GetDigitSymbolByProbability(this.MysteriousMultiplierStack);
            }
            bool hasJackpotAnyway = false;
            bool hasTakeDeal = false;
            bool hasWheelOfFortune = false;
            for (byte i = 0; i < 10; i++) {
                if (results.ContainsKey(i)) {
                    var matchedResult = results[i];
                    if (matchedResult.IsAnticipation) {
                        spinItemResult.IsAnticipation = true;
                    }
                    if (matchedResult.IsWin) {
                        if (!hasTakeDeal && matchedResult.PaytableItem.TakeDeal) {
                            hasTakeDeal = true;
                        }
                        if (!hasJackpotAnyway && matchedResult.PaytableItem.Jackpot) {
                            hasJackpotAnyway = true;
                        }
                        if (!hasWheelOfFortune && matchedResult.PaytableItem.WheelOfFortune) {
                            hasWheelOfFortune = true;
                        }
                        // Example: BetMultiplier 5, one wild replacer with Multiplier 2 and a
                        // mysterious multiplier of 3 give 5 × 2 × 3 = 30, before any result-wide,
                        // take-deal or wheel factor.
                        float price = matchedResult.PaytableItem.BetMultiplier;
                        // For the three-cell lines, position j is also the reel index, because
                        // every line takes one cell from each reel left to right, which is why
                        // expandReels is looked up by j.
                        for (int j = 0; j < matchedResult.Replacers.Length; j++) {
                            int replacer = matchedResult.Replacers[j];
                            if (replacer > -1) {
                                var sos = this.SymbolOptions[replacer];
                                if (sos.Type == SymbolType.ExpandingWild && expandReels.ContainsKey(j)) {
                                    price *= expandReels[j].Multiplier;
                                } else {
                                    price *= sos.Multiplier;
                                }
                            }
                        }
                        if (spinItemResult.MysteriousMultiplier != null) {
                            price *= spinItemResult.MysteriousMultiplier.Value;
                        }
                        // Zero means no result-wide multiplier. It is set below when a line awards
                        // mysterious free spins with multiplier, and from then on it applies to
                        // lines scored later in this loop and to every later spin of this result.
                        if (spinResult.Multiplier != 0) {
                            price *= spinResult.Multiplier;
                        }
                        byte freeSpinsCount = matchedResult.PaytableItem.FreeSpins;
                        // A mysterious award replaces the paytable's fixed free-spin count for
                        // this line instead of adding to it.
                        if (matchedResult.PaytableItem.MysteriousFreeSpins) {
                            spinItemResult.MysteriousFreeSpins = GetDigitSymbolByProbability(this.MysteriousFreeSpins);
                            freeSpinsCount = spinItemResult.MysteriousFreeSpins.Value;
                        }
                        if (matchedResult.PaytableItem.MysteriousFreeSpinsWithMultiplier) {
                            spinItemResult.MysteriousFreeSpinsMultiplier = GetDigitSymbolByProbability(this.MysteriousMultiplierStack);
                            spinResult.Multiplier = spinItemResult.MysteriousFreeSpinsMultiplier.Value;
                            spinItemResult.MysteriousFreeSpins = GetDigitSymbolByProbability(this.MysteriousFreeSpins);
                            freeSpinsCount = spinItemResult.MysteriousFreeSpins.Value;
                        }
                        
                        if (spinItemResult.Rewards == null) {
                            spinItemResult.Rewards = new Dictionary<byte, float>();
                        }
                        spinItemResult.Rewards.Add(i, price);

                        // Free spins and prices add up over all winning lines of the spin.
                        spinItemResult.FreeSpins += freeSpinsCount;
                        spinItemResult.Reward += price;
                        spinItemResult.HasWin = true;
                    }
                }
            }
            if (hasJackpotAnyway) {
                spinItemResult.IsWinJackpot = true;
            }
            // Only the total Reward is scaled, by the first take-deal offer or the wheel item; the
            // per-line Rewards entries keep their unscaled prices, and with both features the two
            // factors multiply.
            if (hasTakeDeal) {
                spinItemResult.TakeDealData = GetTakeDealData();
                spinItemResult.Reward *= spinItemResult.TakeDealData.Multipliers[0];
            }
            if (hasWheelOfFortune) {
                spinItemResult.WheelOfFortuneItem = GetWheelOfFortuneItemByProbability(this.WheelOfFortuneItems);
                spinItemResult.Reward *= spinItemResult.WheelOfFortuneItem.Multiplier;
            }
            if (isOnlyJackpot) {
                spinItemResult.FreeSpins = 0;
            }
            spinResult.Spins.Add(spinItemResult);            
            // Only spins that actually used a rigged grid advance the rigged index.
            if (isRigged) {
                spinResult.RiggedSpinsDone++;
            }
        }

        /// <summary>
        /// Builds three offers. For each one, every item is included on its own with chance
        /// WinProbability, adding its Multiplier, until three items are included, and a pass that
        /// includes none is repeated. Example: items with multipliers 2 and 5 both included give an
        /// offer of 7 with indexes [0, 1].
        /// </summary>
        private TakeDealData GetTakeDealData() {
            int[][] takeDealIndexes = new int[3][];
            float[] multipliers = new float[3];
            float multiplier = 0;
            for (int j = 0; j < 3; j++) {
                List<int> indices = new List<int>();
                while (indices.Count == 0) {
                    multiplier = 0;
                    for (int i = 0; i < this.TakeDealItems.Count; i++) {
                        var d = random.NextDouble();
                        if (d <= this.TakeDealItems[i].WinProbability) {
                            multiplier += this.TakeDealItems[i].Multiplier;
                            indices.Add(i);
                            if (indices.Count >= 3) {
                                break;
                            }
                        }
                    }
                }                
                multipliers[j] = multiplier;
                takeDealIndexes[j] = indices.ToArray();
            }
            return new TakeDealData() { Multipliers = multipliers, MultiplierIndexes = takeDealIndexes };
        }

        /// <summary>
        /// Weighted pick: walks the running sum of Probability until it reaches a uniform draw in
        /// [0, 1). With probabilities 0.2, 0.3 and 0.5 and a draw of 0.45, the sums are 0.2 and
        /// then 0.5, so the second item is chosen. When the sums stay below the draw, the last item
        /// is returned.
        /// </summary>
        private DigitSymbolData GetDigitSymbolByProbability(List<DigitSymbolData> digitSymbols) {
            double probPointer = random.NextDouble(), probabilitySum = 0;
            for (int i = 0; i < digitSymbols.Count; i++) {
                var item = digitSymbols[i];
                probabilitySum += item.Probability;
                if (probabilitySum >= probPointer) {
                    return item;
                }
            }
            return digitSymbols[digitSymbols.Count - 1];
        }

        /// <summary>
        /// Same running-sum pick, returning a new ExpandReelData that carries the chosen alias and
        /// multiplier together with the reel's symbols from before expansion.
        /// </summary>
        private ExpandReelData GetExpandSymbolByProbability(List<ExpandSymbolData> expandSymbols, byte[] initialSymbols) {
            double probPointer = random.NextDouble(), probabilitySum = 0;
            for (int i = 0; i < expandSymbols.Count; i++) {
                var item = expandSymbols[i];
                probabilitySum += item.Probability;
                if (probabilitySum >= probPointer) {
                    return new ExpandReelData {
                        Alias = item.Alias,
                        InitialSymbols = initialSymbols,
                        Multiplier = item.Multiplier
                    };
                }
            }
            var lastItem = expandSymbols[expandSymbols.Count - 1];
            return new ExpandReelData {
                Alias = lastItem.Alias,
                InitialSymbols = initialSymbols,
                Multiplier = lastItem.Multiplier
            };
        }

        /// <summary>
        /// Same running-sum pick over the wheel items, with the last item as fallback.
        /// </summary>
        private WheelOfFortuneItem GetWheelOfFortuneItemByProbability(List<WheelOfFortuneItem> wheelOfFortuneItems) {
            double probPointer = random.NextDouble(), probabilitySum = 0;
            for (int i = 0; i < wheelOfFortuneItems.Count; i++) {
                var item = wheelOfFortuneItems[i];
                probabilitySum += item.Probability;
                if (probabilitySum >= probPointer) {
                    return item;
                }
            }
            return wheelOfFortuneItems[wheelOfFortuneItems.Count - 1];
        }

        /// <summary>
        /// The first item whose inclusive [MinMultiplier, MaxMultiplier] range holds the reward
        /// supplies the chance at the position spinIndex. No match, an index past the array, or a
        /// chance of 0 gives false. Because spinIndex grows with each extra spin, a chain stops
        /// once it passes the matched array.
        /// </summary>
        private bool CheckGoAgain(float multiplier, int spinIndex) {
            float prob = 0;
            foreach (var item in GoagainItems) {
                if (multiplier >= item.MinMultiplier && multiplier <= item.MaxMultiplier) {
                    if (spinIndex >= item.Probabilities.Length) {
                        prob = 0;
                    } else {
                        prob = item.Probabilities[spinIndex];
                    }
                    break;
                }
            }
            if (prob == 0) {
                return false;
            }
            return random.NextDouble() <= prob;
        }
        
        /// <summary>
        /// Finds the substitution at the centre cell, index 4, of the first spin. A winning
        /// all-lines result answers with Replacers[4]. Otherwise the enabled lines through the
        /// centre are tried in the order 1, 4, 5, 6, 9, and the first winner answers with its
        /// middle replacer; -2 means none won.
        /// </summary>
        private int GetReplacerAt5Position(Dictionary<byte, MatchResult> matchResults) {
            var initialResults = matchResults;
            MatchResult matchResult = initialResults[0];
            if (matchResult.IsWin) {
                return matchResult.Replacers[4];
            } else {
                if (Paylines == 1 || Paylines == 3 || Paylines == 5 || Paylines == 9) {
                    matchResult = initialResults[1];
                    if (matchResult.IsWin) {
                        return matchResult.Replacers[1];
                    }
                }
                if (Paylines == 5 || Paylines == 9) {
                    matchResult = initialResults[4];
                    if (matchResult.IsWin) {
                        return matchResult.Replacers[1];
                    }
                    matchResult = initialResults[5];
                    if (matchResult.IsWin) {
                        return matchResult.Replacers[1];
                    }
                }
                if (Paylines == 9) {
                    matchResult = initialResults[6];
                    if (matchResult.IsWin) {
                        return matchResult.Replacers[1];
                    }
                    matchResult = initialResults[9];
                    if (matchResult.IsWin) {
                        return matchResult.Replacers[1];
                    }
                }
            }
            return -2;
        }
                
        /// <summary>
        /// Key 0 holds the all-lines result. Keys 1 to 9 are three-cell lines read left to right: 1
        /// is the middle row, 2 the top row, 3 the bottom row, 4 and 5 the diagonals, and 6 to 9
        /// the bent lines. A payline count of 1 adds key 1, 3 adds keys 1 to 3, 5 adds keys 1 to 5,
        /// and 9 adds all of them.
        /// </summary>
        public Dictionary<byte, MatchResult> GetMatchResults(byte[] symbols) {
            var initialSymbols = symbols;
            byte[] curFixSymbols;
            Dictionary<byte, MatchResult> matchResults = new Dictionary<byte, MatchResult>();
            {
                MatchResult matchResult = this.RuleMatcher.GetCombinationResultForAllLines(initialSymbols);
                matchResults.Add(0, matchResult);
            }
            {
                if (Paylines >= 1) {
                    if (Paylines == 1 || Paylines == 3 || Paylines == 5 || Paylines == 9) {
                        curFixSymbols = new byte[] { initialSymbols[3], initialSymbols[4], initialSymbols[5] };
                        MatchResult matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(1, matchResult);
                    }
                    if (Paylines == 3 || Paylines == 5 || Paylines == 9) {
                        curFixSymbols = new byte[] { initialSymbols[0], initialSymbols[1], initialSymbols[2] };
                        MatchResult matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(2, matchResult);

                        curFixSymbols = new byte[] { initialSymbols[6], initialSymbols[7], initialSymbols[8] };
                        matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(3, matchResult);
                    }
                    if (Paylines == 5 || Paylines == 9) {
                        curFixSymbols = new byte[] { initialSymbols[0], initialSymbols[4], initialSymbols[8] };
                        MatchResult matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(4, matchResult);

                        curFixSymbols = new byte[] { initialSymbols[6], initialSymbols[4], initialSymbols[2] };
                        matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(5, matchResult);
                    }
                    if (Paylines == 9) {
                        curFixSymbols = new byte[] { initialSymbols[0], initialSymbols[4], initialSymbols[2] };
                        MatchResult matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(6, matchResult);

                        curFixSymbols = new byte[] { initialSymbols[3], initialSymbols[1], initialSymbols[5] };
                        matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(7, matchResult);

                        curFixSymbols = new byte[] { initialSymbols[3], initialSymbols[7], initialSymbols[5] };
                        matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(8, matchResult);

                        curFixSymbols = new byte[] { initialSymbols[6], initialSymbols[4], initialSymbols[8] };
                        matchResult = this.RuleMatcher.GetCombinationResult(curFixSymbols);
                        matchResults.Add(9, matchResult);
                    }
                }
            }
            return matchResults;
        }
        
        /// <summary>
        /// A rigged spin returns the configured grid directly. Otherwise the method makes a
        /// running-sum pick over CombinationProbabilities, and the last entry is the fallback when
        /// the weights sum below the draw.
        /// </summary>
        private byte[] GetStartSymbols(bool fromStackOnly = false, bool isRiggedSpin = false, int riggedSubSpinIndex = 0) {
            if (isRiggedSpin) {
                return RiggedCombinations[riggedSubSpinIndex].Symbols;
            }
            double probPointer = random.NextDouble(), probabilitySum = 0;

            // Stack mode only weighs entries with a positive StackProbability. If the draw is not
            // reached, it returns the last such entry, or null when no entry has one.
            if (fromStackOnly) {
                byte[] defaultSymbols = null;
                for (int i = 0; i < CombinationProbabilities.Length; i++) {
                    var item = CombinationProbabilities[i];
                    if (item.StackProbability > 0) {
                        
                        defaultSymbols = item.Symbols;                        
                        probabilitySum += item.StackProbability;
                        if (probabilitySum >= probPointer) {
                            return item.Symbols;
                        }
                    }
                }
                return defaultSymbols;
            }

            for (int i = 0; i < CombinationProbabilities.Length; i++) {
                var item = CombinationProbabilities[i];
                probabilitySum += item.Probability;
                if (probabilitySum >= probPointer) {
                    return item.Symbols;
                }
            }
            return CombinationProbabilities[CombinationProbabilities.Length - 1].Symbols;
        }
        /// <summary>
        /// Turns a parsed rule's alias strings into symbol bytes, keeping its sets and argument
        /// lists. The word any, in any letter case, becomes 255; every other alias must be in
        /// mapSymbolIndex, or the dictionary lookup throws.
        /// </summary>
        private static SymbolsRule CreateSymbolsRule(Rules.Parser.SymbolsRule rule, Dictionary<string, byte> mapSymbolIndex) {
            SymbolsRule result = new SymbolsRule();
            result.SymbolsSets = new SymbolsSet[rule.SymbolsSets.Count];
            for (int i = 0; i < rule.SymbolsSets.Count; i++) {
                var set = rule.SymbolsSets[i];
                var symbolsSet = new SymbolsSet() {
                    FunctionType = set.FunctionType,
                    Arguments = new byte[set.Arguments.Count][]
                };
                for (int j = 0; j < set.Arguments.Count; j++) {
                    var arg = set.Arguments[j];
                    symbolsSet.Arguments[j] = new byte[arg.Count];
                    for (int k = 0; k < arg.Count; k++) {
                        var symbol = arg[k];
                        if (string.Equals(symbol, "any", System.StringComparison.InvariantCultureIgnoreCase)) {
                            symbolsSet.Arguments[j][k] = 255;
                        } else {
                            symbolsSet.Arguments[j][k] = mapSymbolIndex[symbol];
                        }
                    }
                }
                result.SymbolsSets[i] = symbolsSet;
            }
            return result;
        }
        /// <summary>
        /// Builds a mechanic from configuration. The symbol list fixes the byte values, since
        /// symbol i becomes byte i, so it is read before the paytable rules and the grids, which
        /// are translated through mapSymbolIndex. A duplicate alias makes Dictionary.Add throw, and
        /// an unknown alias in a rule or grid throws on lookup.
        /// </summary>
        public static SlotmachineMechanic FromState(ISlotmachineConfigurationModel slotmachineConfigurationData) {
            var result = new SlotmachineMechanic();
            var combinationProbabilities = slotmachineConfigurationData.CombinationProbabilities;
            var paytable = slotmachineConfigurationData.Paytable;
            var symbols = slotmachineConfigurationData.Symbols;
            var defaultCombination = slotmachineConfigurationData.DefaultCombination;
            var riggedCombinations = slotmachineConfigurationData.RiggedCombinations;
            Dictionary<string, byte> mapSymbolIndex = new Dictionary<string, byte>();
            var digitSymbols = slotmachineConfigurationData.DigitSymbols;
            var wheelOfFortune = slotmachineConfigurationData.WheelOfFortune;
            result.WheelOfFortuneItems = new List<WheelOfFortuneItem>();
            result.MysteriousFreeSpins = new List<DigitSymbolData>();
            result.MysteriousMultiplierStack = new List<DigitSymbolData>();
            result.ExpandSymbols = slotmachineConfigurationData.ExpandSymbols;
            if (wheelOfFortune != null) {
                foreach (var item in wheelOfFortune) {
                    result.WheelOfFortuneItems.Add(item);
                }
            }
            // An absent or empty list turns the feature off and stores null, so the feature flags
            // and list contents always agree.
            if (slotmachineConfigurationData.TakeDealItems == null || slotmachineConfigurationData.TakeDealItems.Count == 0) {
                result.IsTakeDeal = false;
                result.TakeDealItems = null;
            } else {
                result.TakeDealItems = slotmachineConfigurationData.TakeDealItems;
                result.IsTakeDeal = true;
            }
            if (slotmachineConfigurationData.GoagainItems == null || slotmachineConfigurationData.GoagainItems.Count == 0) {
                result.IsGoAgainMachine = false;
                result.GoagainItems = null;
            } else {
                result.IsGoAgainMachine = true;
                result.GoagainItems = slotmachineConfigurationData.GoagainItems;
            }
            if (digitSymbols != null) {
                foreach (var item in digitSymbols) {
                    if (item.IsMultiplier) {
                        result.MysteriousMultiplierStack.Add(item);
                    } else {
                        result.MysteriousFreeSpins.Add(item);
                    }
                }
            }
            result.Paylines = slotmachineConfigurationData.Paylines;
            result.SymbolOptions = new SymbolOptions[symbols.Count];
            for (int i = 0; i < symbols.Count; i++) {
                var sos = symbols[i];
                SymbolType t = SymbolType.Normal;
                // A type string not listed here keeps the Normal default.
                switch (sos.Type) {
                    case "normal":
                        t = SymbolType.Normal;
                        break;
                    case "regular-wild":
                        t = SymbolType.RegularWild;
                        break;
                    case "multiplier-wild":
                        t = SymbolType.MltiplierWild;
                        break;
                    case "spin-till-lose-wild":
                        t = SymbolType.SpinTillLoseWild;
                        break;
                    case "multiplier-with-respin-wild":
                        t = SymbolType.MultiplierRespinWild;
                        break;
                    case "mysterious-multiplier-with-respin":
                        t = SymbolType.MysteriousMultiplierWithRespin;
                        break;
                    case "stack-multiplier-wild":
                        t = SymbolType.StackMultiplierWild;
                        break;
                    case "expand-wild":
                        t = SymbolType.ExpandingWild;
                        break;
                }
                result.SymbolOptions[i] = new SymbolOptions() {
                    Alias = sos.Alias,
                    AnimationType = sos.AnimationType,
                    TweenType = sos.TweenType,
                    Multiplier = sos.Multiplier,
                    Type = t,
                    HighPayout = sos.HighPayout,
                    Unreplaceable = sos.Unreplaceable,
                    NudgeType = sos.NudgeType
                };
                mapSymbolIndex.Add(sos.Alias, (byte)i);
            }
            result.Paytable = new PaytableItem[paytable.Count];
            for (int i = 0; i < paytable.Count; i++) {
                var paytableItem = paytable[i];
                var ruleDescr = Rules.RuleParser.Parse(paytableItem.Rule);
                var rule = CreateSymbolsRule(ruleDescr, mapSymbolIndex);
                rule.Text = paytableItem.Rule;
                result.Paytable[i] = new PaytableItem() {
                    BetMultiplier = paytableItem.BetMultiplier,
                    FreeSpins = paytableItem.FreeSpins,
                    Rule = rule,
                    WheelOfFortune = paytableItem.WheelOfFortune,
                    Jackpot = paytableItem.Jackpot,
                    TakeDeal = paytableItem.TakeDeal,
                    MysteriousFreeSpins = paytableItem.MysteriousFreeSpins,
                    MysteriousFreeSpinsWithMultiplier = paytableItem.MysteriousFreeSpinsWithMultiplier,
                };
            }
            result.CombinationProbabilities = new CombinationProbability[combinationProbabilities.Count];
            for (int i = 0; i < combinationProbabilities.Count; i++) {
                var probabilityItem = combinationProbabilities[i];
                var combination = probabilityItem.Combination;
                var dict = mapSymbolIndex;
                // combination[row][column] is flattened row by row, so combination[1] becomes
                // cells 3 to 5, the middle row that the centre-symbol checks read.
                var symbolRows = new byte[] {
                    dict[combination[0][0]],
                    dict[combination[0][1]],
                    dict[combination[0][2]],
                    dict[combination[1][0]],
                    dict[combination[1][1]],
                    dict[combination[1][2]],
                    dict[combination[2][0]],
                    dict[combination[2][1]],
                    dict[combination[2][2]],
                };
                result.CombinationProbabilities[i] = new CombinationProbability() {
                    Probability = probabilityItem.Probability,
                    StackProbability = probabilityItem.StackProbability,
                    Symbols = symbolRows
                };
            }
            if (riggedCombinations != null) {
                var list = riggedCombinations;
                result.RiggedCombinations = new RiggedCombination[list.Count];
                for (int i = 0; i < list.Count; i++) {
                    var item = list[i];
                    var combination = item.Combination;
                    var dict = mapSymbolIndex;
                    var symbolRows = new byte[] {
                        dict[combination[0][0]],
                        dict[combination[0][1]],
                        dict[combination[0][2]],
                        dict[combination[1][0]],
                        dict[combination[1][1]],
                        dict[combination[1][2]],
                        dict[combination[2][0]],
                        dict[combination[2][1]],
                        dict[combination[2][2]],
                    };
                    result.RiggedCombinations[i] = new RiggedCombination() {
                        Symbols = symbolRows
                    };
                }
            }
            var dict2 = mapSymbolIndex;
            // Left null when the configuration gives no default grid.
            if (defaultCombination != null) {
                result.DefaultCombination = new byte[] {
                    dict2[defaultCombination[0][0]],
                    dict2[defaultCombination[0][1]],
                    dict2[defaultCombination[0][2]],
                    dict2[defaultCombination[1][0]],
                    dict2[defaultCombination[1][1]],
                    dict2[defaultCombination[1][2]],
                    dict2[defaultCombination[2][0]],
                    dict2[defaultCombination[2][1]],
                    dict2[defaultCombination[2][2]],
                };
            }
            return result;
        }
        /// <summary>
        /// Renders a result as text: for each spin, three rows of aliases, then either the total
        /// reward and free spins with each winning line's price, rule text and substituting
        /// symbols, or a no-reward line.
        /// </summary>
        public string DebugInfo(SpinResult spinResult) {
            var aliases = this.SymbolOptions;
            var sb = new StringBuilder();
            for (int i = 0; i < spinResult.Spins.Count; i++) {
                var spin = spinResult.Spins[i];
                sb.AppendLine("symbols");
                List<string> symbolsDebug = new List<string>();
                for (int j = 0; j < 9; j++) {
                    symbolsDebug.Add(aliases[spin.Symbols[j]].Alias);
                }
                sb.AppendLine(string.Format("\t[{0},{1},{2}]", symbolsDebug[0], symbolsDebug[1], symbolsDebug[2]));
                sb.AppendLine(string.Format("\t[{0},{1},{2}]", symbolsDebug[3], symbolsDebug[4], symbolsDebug[5]));
                sb.AppendLine(string.Format("\t[{0},{1},{2}]", symbolsDebug[6], symbolsDebug[7], symbolsDebug[8]));
                if (spin.HasWin) {
                    sb.AppendLine("rewards");
                    sb.AppendLine(string.Format("\tTotal {0}xBet {1}spins", spin.Reward, spin.FreeSpins));
                    for (byte j = 0; j < 10; j++) {
                        if (!spin.MatchedResults.ContainsKey(j)) {
                            continue;
                        }
                        var matchResult = spin.MatchedResults[j];
                        if (matchResult.IsWin) {
                            // spin.Rewards holds an entry for every winning line, because
                            // ContinueSpin adds one for each win, so this lookup finds its key.
                            sb.AppendLine(string.Format("payline [{0}] Total {1}xBet", j, spin.Rewards[j]));
                            sb.AppendLine(string.Format("\trule: {0}xBet, {1}spins, {2}", matchResult.PaytableItem.BetMultiplier, matchResult.PaytableItem.FreeSpins, matchResult.PaytableItem.Rule.Text));
                            string replacersDebug = string.Empty;
                            for (int r = 0; r < matchResult.Replacers.Length; r++) {
                                int replacer = matchResult.Replacers[r];
                                if (replacer > -1) {
                                    string replacerText = aliases[replacer].Alias;
                                    replacersDebug += " " + replacerText;
                                }
                            }
                            if (replacersDebug.Length > 0)
                                sb.AppendLine(string.Format("\treplacers: {0}", replacersDebug));
                        }
                    }
                } else {
                    sb.AppendLine(string.Format("no reward"));
                }

            }
            return sb.ToString();
        }
    }
}
