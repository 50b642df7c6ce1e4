/*
 * Persisted snapshot of a JackpotItem's round state, written by Save and restored on Init.
 */
namespace Slotmachine.Loby
{
    public class JackpotLocalItem
    {
        public int LastWinTimestamp { get; set; }

        public int WinFromPlayerBet { get; set; }

        public int JackpotNumber { get; set; }

        public int WinAmount { get; set; }

        public bool IsWin { get; set; }
    }
}
