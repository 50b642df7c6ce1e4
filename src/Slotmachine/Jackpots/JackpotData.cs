/*
 * Per-machine jackpot settings; FreezeTime plus WinTime, in timestamp seconds, gives JackpotItem's
 * round length.
 */
namespace Slotmachine.Jackpots
{
    public class JackpotData
    {
        public int FreezeTime { get; set; }

        public int WinTime { get; set; }

        public int StartAmount { get; set; }

        public int MinWinAmount { get; set; }

        public int MaxWinAmount { get; set; }

        public double AllocationFromBet { get; set; }
    }
}
