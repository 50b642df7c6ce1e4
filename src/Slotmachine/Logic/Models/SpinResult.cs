/*
 * Outcome of one spin call. It holds a list of individual spins with their rewards, matches and
 * bonus picks, plus reel lock changes and the number of rigged spins consumed.
 * SlotmachineController passes that number to RiggedSpinsController.
 */
namespace Slotmachine.Logic.Models {
    using System.Collections.Generic;

    public class SpinResult {

        /// <summary>
        /// Added to the rigged count, then capped, by RiggedSpinsController after each MakeSpin.
        /// </summary>
        public int RiggedSpinsDone { get; set; }
        public List<SpinItemResult> Spins { get; set; }

        public int Multiplier { get; set; }

        public List<int> LockReels { get; set; }
        public List<int> UnlockReels { get; set; }
    }

    /// <summary>
    /// One entry of Spins, so a single call can report several spins.
    /// </summary>
    public class SpinItemResult {

        public SpinResultType Type { get; set; }

        public byte[] Symbols { get; set; }
        public List<int> StuckReels { get; set; }

        public Dictionary<byte, MatchResult> MatchedResults { get; set; }
        public Dictionary<int, ExpandReelData> ExpandReels { get; set; }
        public Dictionary<byte, float> Rewards { get; set; }

        

        public int FreeSpins { get; set; }
        public float Reward { get; set; }
        public bool HasWin { get; set; }

        public bool IsAnticipation { get; set; }

        public bool IsWinJackpot { get; set; }

        public WheelOfFortuneItem WheelOfFortuneItem { get; set; }
        public DigitSymbolData MysteriousMultiplier { get; set; }
        public DigitSymbolData MysteriousFreeSpins { get; set; }
        public DigitSymbolData MysteriousFreeSpinsMultiplier { get; set; }

        public TakeDealData TakeDealData { get; set; }
    }

    /// <summary>
    /// Counterpart of PaytableItemData that holds a SymbolsRule instead of the rule string.
    /// </summary>
    public class PaytableItem {
        public PaytableItem() {
        }

        public SymbolsRule Rule { get; set; }
        public float BetMultiplier { get; set; }

        public byte FreeSpins { get; set; }

        public bool MysteriousFreeSpins { get; set; }

        public bool MysteriousFreeSpinsWithMultiplier { get; set; }

        public bool Jackpot { get; set; }

        public bool TakeDeal { get; set; }

        public bool WheelOfFortune { get; set; }
    }

    /// <summary>
    /// An expanded reel, with its starting symbols and multiplier.
    /// </summary>
    public class ExpandReelData {
        public ExpandReelData() {
        }

        public string Alias { get; set; }

        public byte[] InitialSymbols { get; set; }

        public float Multiplier { get; set; }
    }

    public class TakeDealData {
        public TakeDealData() {
        }

        public int[][] MultiplierIndexes { get; set; }

        public float[] Multipliers { get; set; }
    }
}
