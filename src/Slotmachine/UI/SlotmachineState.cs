/*
 * Plain mutable data holder for a slot machine session, mixing public fields and auto-properties
 * with no logic, validation or defaults beyond the language's zero values.
 */
namespace Slotmachine.UI
{
    using Logic.Models;

    public class SlotmachineState
    {
        public int SessionSpinCount { get; set; }
        public int WinInARow { get; set; }
        public bool IsStopPressed { get; set; }

        public SpinResult SpinResult;

        public int Bet;
        public int ClearWinAmount;
        public int TotalWinAmount;
        public int JackpotWinAmount;

        /// <summary>
        /// These progress properties parallel the win amount fields above, but nothing in this
        /// class keeps them in step.
        /// </summary>
        public int TotalWinAmountProgress { get; set; }
        public int ClearWinAmountProgress { get; set; }
        public int JackpotWinAmountProgress { get; set; }

        public int FreeSpinsCountProgress { get; set; }
        public float RewardMultiplier;
        public int WinAmountSubSpinCalculated { get; set; }

        public bool IsAutoSpin;
        public SpinItemResult NextSubSpin { get; set; }
    }
}
