/*
 * Manages the selectable bet values for the active slot machine and which one is in play.
 * SetBetsConfiguration loads the bet list from game config in ascending order. SetDefaultBet then
 * narrows it to an index window from the machine's lobby MinBet and MaxBet and picks a starting
 * bet from the player's balance. The step, clamp and max-bet methods keep ActiveBet inside that
 * window, so SetDefaultBet must run before them for the window to apply.
 */
namespace Slotmachine.Loby
{
    using System;
    using System.Collections.Generic;
    using Models;

    public class BetsControllercs
    {
        /// <summary>
        /// Bet values sorted ascending; duplicates are kept.
        /// </summary>
        private readonly List<int> bets = new List<int>();
        /// <summary>
        /// Inclusive index range into bets; both stay 0 until SetSlotmachineBetLimit runs.
        /// </summary>
        private int minBetIndex;
        private int maxBetIndex;
        private List<BetConfigItem> betConfig;
        private readonly SlotmachineController slotmachineController;

        public BetsControllercs(SlotmachineController slotmachineController)
        {
            this.slotmachineController = slotmachineController;
        }

        public int ActiveBet { get; private set; }

        /// <summary>
        /// Example: bets 10, 20, 50, 100, 200 with MinBet 15 and MaxBet 120 give indices 1 and 3. A
        /// MinBet above every bet leaves index 0, a MaxBet below every bet leaves the last index,
        /// and a crossed range such as 60 and 55 falls back to the whole list.
        /// </summary>
        private void SetSlotmachineBetLimit()
        {
            var lobbyConfig = this.slotmachineController.ActiveSlotmachine.LobbyItem;
            var minBet = lobbyConfig.MinBet;
            var maxBet = lobbyConfig.MaxBet;
            this.minBetIndex = 0;
            for (int i = 0; i < this.bets.Count; i++)
            {
                if (this.bets[i] >= minBet)
                {
                    this.minBetIndex = i;
                    break;
                }
            }

            this.maxBetIndex = this.bets.Count - 1;
            for (int i = this.bets.Count - 1; i >= 0; i--)
            {
                if (this.bets[i] <= maxBet)
                {
                    this.maxBetIndex = i;
                    break;
                }
            }

            if (this.minBetIndex > this.maxBetIndex)
            {
                this.minBetIndex = 0;
                this.maxBetIndex = this.bets.Count - 1;
            }
        }

        public int GetMaxBet()
        {
            var lobbyConfig = this.slotmachineController.ActiveSlotmachine.LobbyItem;
            var maxBet = lobbyConfig.MaxBet;
            return GetMaxBet(maxBet);
        }

        public int GetMinBet()
        {
            var lobbyConfig = this.slotmachineController.ActiveSlotmachine.LobbyItem;
            var minBet = lobbyConfig.MinBet;
            return this.GetMinBet(minBet);
        }

        /// <summary>
        /// Searches the whole list, ignoring the window, and returns -1 when no bet is at or below
        /// maxBet.
        /// </summary>
        public int GetMaxBet(int maxBet)
        {
            for (int i = this.bets.Count - 1; i >= 0; i--)
            {
                if (this.bets[i] <= maxBet)
                {
                    return this.bets[i];
                }
            }

            return -1;
        }

        public int GetMinBet(int minBet)
        {
            for (int i = 0; i < this.bets.Count; i++)
            {
                if (this.bets[i] >= minBet)
                {
                    return this.bets[i];
                }
            }

            return -1;
        }

        /// <summary>
        /// Walks the window from the top and returns the highest bet whose config BankrollBegin is
        /// at or below balance. For example, window 20 to 100 with thresholds 5000 for 100 and 1000
        /// for 50, and balance 2000, gives 50. Otherwise it falls back to the window's lowest bet.
        /// </summary>
        public int GetDefaultBet(int balance)
        {
            for (int i = this.maxBetIndex; i >= this.minBetIndex; i--)
            {
                var bet = this.bets[i];
                // Find returns the first match, which after the descending sort is the entry with
                // the largest BankrollBegin for that value.
                var configBet = this.betConfig.Find(x => x.Value == bet);
                if (configBet != null && configBet.BankrollBegin <= balance)
                {
                    return bet;
                }
            }

            return this.bets[this.minBetIndex];
        }

        public void SetDefaultBet(int balance)
        {
            this.SetSlotmachineBetLimit();
            this.ActiveBet = this.GetDefaultBet(balance);
        }

        public int GetBetIndex()
        {
            var index = this.bets.IndexOf(this.ActiveBet);
            return index;
        }

        public bool SetBetLower()
        {
            var betIndex = this.bets.IndexOf(this.ActiveBet);
            if (betIndex == this.minBetIndex)
            {
                return false;
            }

            this.ActiveBet = this.bets[betIndex - 1];
            return true;
        }

        public bool SetBetHighter()
        {
            var betIndex = this.bets.IndexOf(this.ActiveBet);
            if (betIndex == this.maxBetIndex)
            {
                return false;
            }

            this.ActiveBet = this.bets[betIndex + 1];

            return true;
        }

        public void SetNearBetIndex(int index)
        {
            if (index < this.minBetIndex)
            {
                this.ActiveBet = this.bets[this.minBetIndex];
                return;
            }

            if (index > this.maxBetIndex)
            {
                this.ActiveBet = this.bets[this.maxBetIndex];
                return;
            }

            this.ActiveBet = this.bets[index];
        }

        /// <summary>
        /// Picks the highest bet in the window that the balance covers, or the window's lowest bet
        /// when none fits.
        /// </summary>
        public void SetMaxBet(int balance)
        {
            for (int i = this.maxBetIndex; i >= this.minBetIndex; i--)
            {
                var bet = this.bets[i];
                if (bet <= balance)
                {
                    this.ActiveBet = bet;
                    return;
                }
            }

            this.ActiveBet = this.bets[this.minBetIndex];
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public IList<int> Bets
        {
            get { return this.bets; }
        }

        public void SetBetsConfiguration(SlotConfig gameConfiguration)
        {
            if (gameConfiguration == null)
            {
                throw new Exception("not valid config");
            }

            if (gameConfiguration.Bets == null || gameConfiguration.Bets.Count == 0)
            {
                throw new Exception("not valid config.Bets");
            }

            this.betConfig = gameConfiguration.Bets;
            // Sorts the caller's config list in place, by BankrollBegin descending.
            this.betConfig.Sort((a, b) => - 1 * a.BankrollBegin.CompareTo(b.BankrollBegin));
            

            this.bets.Clear();
            for (int i = 0; i < this.betConfig.Count; i++)
            {
                this.bets.Add(this.betConfig[this.betConfig.Count - i - 1].Value);
            }

            // The final ascending sort makes the reverse copy order above irrelevant; ActiveBet
            // starts at the smallest value.
            this.bets.Sort((x, y) => x.CompareTo(y));
            this.ActiveBet = this.bets[0];
        }
    }
}
