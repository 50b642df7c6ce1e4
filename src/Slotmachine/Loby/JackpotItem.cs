/*
 * Models one machine's jackpot as repeating rounds of FreezeTime plus WinTime seconds, numbered by
 * integer division of the timer's timestamp. Within a round the shown amount grows linearly from
 * StartAmount toward StartAmount plus WinAmount, plus any share of player bets. The jackpot
 * becomes winnable once FreezeTime has passed. Entering a new round resets the state and, if
 * nobody won the old round, raises JackpotWasWon; a win during a round restarts the growth and the
 * freeze from the win time.
 */
namespace Slotmachine.Loby
{
    using TalreBex.Event;
    using Slotmachine.Jackpots;
    using UnityEngine;

    public class JackpotItem
    {
        private string alias;
        private JackpotData jackpot;
        private int duration;
        private int currentWinAmount;
        private bool canWin;
        private IJackpotController jackpotController;

        public JackpotItem(string machineAlias, JackpotData jackpotData, JackpotLocalItem savedItem, IJackpotController jackpotController)
        {
            this.alias = machineAlias;
            this.jackpot = jackpotData;
            this.jackpotController = jackpotController;

            var currentTime = jackpotController.Timer.SecondsTimeStamp();

            this.duration = this.jackpot.FreezeTime + this.jackpot.WinTime;
            // Example: FreezeTime 600 and WinTime 3000 give 3600; timestamp 8000 falls in round 2,
            // which began at 7200.
            var currentTimeCount = currentTime / this.duration;

            if (savedItem != null)
            {
                // Saved state is kept for the same round, or for the previous round if it was won;
                // that second case is cleared by UpdateState below without raising JackpotWasWon.
                if (currentTimeCount == savedItem.JackpotNumber || (currentTimeCount == savedItem.JackpotNumber + 1 && savedItem.IsWin))
                {
                    this.JackpotNumber = savedItem.JackpotNumber;
                    this.IsWin = savedItem.IsWin;
                    this.WinAmount = savedItem.WinAmount;
                    this.WinFromPlayerBet = savedItem.WinFromPlayerBet;
                    this.LastWinTimestamp = savedItem.LastWinTimestamp;
                }
                else
                {
                    this.JackpotNumber = currentTimeCount;
                    this.ClearState();
                }
            }
            else
            {
                this.JackpotNumber = currentTimeCount;
                this.ClearState();
            }
            
            this.UpdateState();
        }

        public int LastWinTimestamp { get; set; }

        public int WinFromPlayerBet { get; set; }

        public int JackpotNumber { get; set; }

        public int WinAmount { get; set; }

        public bool IsWin { get; set; }

        private void CalculateWinAmount()
        {
            // Integer Random.Range excludes MaxWinAmount unless it equals MinWinAmount.
            this.WinAmount = UnityEngine.Random.Range(this.jackpot.MinWinAmount, this.jackpot.MaxWinAmount);
        }

        public string GetAlias()
        {
            return this.alias;
        }

        private void ClearState()
        {
            this.IsWin = false;
            this.CalculateWinAmount();
            this.WinFromPlayerBet = 0;
            this.LastWinTimestamp = 0;
        }

        public void UpdateState()
        {
            var currentTime = this.jackpotController.Timer.SecondsTimeStamp();
            var newJackpotNumber = currentTime / this.duration;
            // A step to any later round resets state here, however many rounds have passed.
            if (newJackpotNumber > this.JackpotNumber)
            {
                if (!this.IsWin)
                {
                    this.LastWinTimestamp = 0;
                    // Reports the amount from the previous update, since currentWinAmount is
                    // recomputed only below.
                    EventHub.Instance.RaiseEvent("JackpotWasWon", this.GetTotalJackpotWinAmount());
                }

                this.ClearState();
            }

            this.JackpotNumber = newJackpotNumber;

            int passTime = 0;
            float percents = 0;
            if (this.LastWinTimestamp != 0)
            {
                passTime = currentTime - this.LastWinTimestamp;
                // Round end minus win time, so growth reaches 100% exactly at round end. For
                // example, round start 7200, a win at 8000 and duration 3600 give 2800, and at
                // 9400 the percent is 0.5.
                var timeDuration = this.duration + (newJackpotNumber * this.duration - this.LastWinTimestamp);
                percents = (float)passTime / timeDuration;
            }
            else
            {
                passTime = currentTime - newJackpotNumber * this.duration;
                percents = (float)passTime / (float)this.duration;
            }

            // After a win the freeze is counted from the win time, but CanWin stays false until
            // the round ends because IsWin remains set.
            this.canWin = passTime >= this.jackpot.FreezeTime;
            // Mathf.Lerp clamps the fraction to 0..1; for example, WinAmount 10000 at 0.5 with
            // StartAmount 1000 and 250 from bets gives 6250.
            this.currentWinAmount = (int)Mathf.Lerp(0, this.WinAmount, percents) + this.jackpot.StartAmount + this.WinFromPlayerBet;
            EventHub.Instance.RaiseEvent("JacpotItemUpdated", this);
        }

        public int GetTotalJackpotWinAmount()
        {
            return this.currentWinAmount;
        }

        public bool CanWin()
        {
            return this.canWin && !this.IsWin;
        }

        public void WinJackpot()
        {
            this.IsWin = true;
            this.LastWinTimestamp = this.jackpotController.Timer.SecondsTimeStamp();
            this.CalculateWinAmount();
            this.WinFromPlayerBet = 0;
        }

        public void AddWinFromBet(int bet)
        {
            // Truncates toward zero, so a 0.05 share of a bet of 10 adds nothing.
            this.WinFromPlayerBet += (int)(this.jackpot.AllocationFromBet * bet);
        }
    }
}
