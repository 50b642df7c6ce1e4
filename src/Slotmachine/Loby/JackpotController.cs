/*
 * Keeps one JackpotItem per jackpot-enabled slot machine, keyed by alias, and routes per-machine
 * calls to it. Init loads the saved round state from storage under the JackpotData key and creates
 * the items from the lobby config; Save writes the same shape back. It also holds a pool of
 * jackpot winners fetched through the supplied function and hands them out at random without
 * repeats. Lookups by an unknown alias return false or -1, except in UpdateCurrentJackpot.
 */
namespace Slotmachine.Loby
{
    using TalreBex;
    using TalreBex.AssetsManagment;
    using TalreBex.Event;
    using Slotmachine.Loby.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UnityEngine;

    public class JackpotController<TJackpotWinner> : IJackpotController
       where TJackpotWinner : class
    {
        private readonly IStorager storager;
        /// <summary>
        /// Supplies the winner pool; called on Init and whenever the pool is found empty.
        /// </summary>
        private readonly Func<Task<List<TJackpotWinner>>> getJackpotWinnersFunc;
        private readonly Dictionary<string, JackpotItem> jackpotItems = new Dictionary<string, JackpotItem>();
        /// <summary>
        /// Null until the first fetch completes; entries are removed as GetJackpotWinner hands them
        /// out.
        /// </summary>
        private List<TJackpotWinner> jackpotWinners;

        public JackpotController(IStorager storager, ITimer timer, Func<Task<List<TJackpotWinner>>> getJackpotWinnersFunc)
        {
            this.storager = storager;
            this.Timer = timer;
            this.getJackpotWinnersFunc = getJackpotWinnersFunc;
        }

        public ITimer Timer { get; private set; }

        private Task<Dictionary<string, JackpotLocalItem>> GetJackpotData()
        {
            return this.storager.GetData<Dictionary<string, JackpotLocalItem>>("JackpotData");
        }

        private Task SaveJackpotData(Dictionary<string, JackpotLocalItem> jackpotData)
        {
            return this.storager.SaveData(jackpotData, "JackpotData");
        }

        public int LastJackpotWinAmount { get; private set; }

        private void UpdateJackpotWinners()
        {
            this.getJackpotWinnersFunc()
                .OkVoid((winners) =>
                {
                    this.jackpotWinners = winners;
                });
        }

        public TJackpotWinner GetJackpotWinner()
        {
            // An empty pool triggers a refetch, but this call still returns null; a winner is
            // available on a later call once the fetch has stored a new list.
            if (this.jackpotWinners == null || this.jackpotWinners.Count == 0)
            {
                this.UpdateJackpotWinners();
                return null;
            }

            // Unity's integer Random.Range excludes the upper bound, so the index covers 0 to
            // Count - 1.
            var index = UnityEngine.Random.Range(0, this.jackpotWinners.Count);
            var winner = this.jackpotWinners[index];
            this.jackpotWinners.RemoveAt(index);
            return winner;
        }

        public Task Init(List<LobbyConfigItem> lobby)
        {
            // The winner fetch is started without waiting for it; the returned task is derived
            // from the saved-data load alone.
            this.UpdateJackpotWinners();
            return this.GetJackpotData()
                .OkVoid((savedItems) =>
                {
                    for (int i = 0; i < lobby.Count; i++)
                    {
                        var slotmachineAlias = lobby[i].Alias;
                        if (lobby[i].IsJackpot)
                        {
                            var data = lobby[i].Jackpot;
                            // Machines without Jackpot data are skipped, and an alias already
                            // registered keeps its first item, so repeated Init calls or duplicate
                            // aliases add nothing.
                            if (data != null && !this.jackpotItems.ContainsKey(slotmachineAlias))
                            {
                                JackpotLocalItem savedItem = null;
                                // Saved state is only a candidate; JackpotItem discards it when it
                                // belongs to an older round.
                                if (savedItems != null && savedItems.ContainsKey(slotmachineAlias))
                                {
                                    savedItem = savedItems[slotmachineAlias];
                                }

                                this.jackpotItems.Add(slotmachineAlias, new JackpotItem(slotmachineAlias, data, savedItem, this));
                            }
                        }
                    }
                });
        }

        public void Save()
        {
            // Copies each item's public round state; the current amount and canWin are not stored
            // but are rebuilt by UpdateState on load.
            var data = new Dictionary<string, JackpotLocalItem>();
            foreach (var item in this.jackpotItems)
            {
                data.Add(
                    item.Key,
                    new JackpotLocalItem()
                    {
                        IsWin = item.Value.IsWin,
                        JackpotNumber = item.Value.JackpotNumber,
                        LastWinTimestamp = item.Value.LastWinTimestamp,
                        WinAmount = item.Value.WinAmount,
                        WinFromPlayerBet = item.Value.WinFromPlayerBet
                    });
            }

            // The save task is not awaited here.
            this.SaveJackpotData(data);
        }

        public void UpdateAllJackpots()
        {
            if (this.jackpotItems == null || this.jackpotItems.Count == 0)
            {
                return;
            }

            foreach (var item in this.jackpotItems.Values)
            {
                item.UpdateState();
            }
        }

        public void UpdateCurrentJackpot(string slotmachineAlias)
        {
            var key = slotmachineAlias;
            // Indexes directly, so an alias that is not a registered jackpot throws
            // KeyNotFoundException; check IsJackpot first.
            this.jackpotItems[key].UpdateState();
        }

        public bool CanWinOnCurrentMachine(string slotmachineAlias)
        {
            var key = slotmachineAlias;
            if (this.jackpotItems != null && this.jackpotItems.ContainsKey(key))
            {
                return this.jackpotItems[key].CanWin();
            }

            return false;
        }

        public int GetWinAmountForCurrentMachine(string slotmachineAlias)
        {
            var key = slotmachineAlias;
            if (this.jackpotItems != null && this.jackpotItems.Count != 0 && this.jackpotItems.ContainsKey(key))
            {
                return this.jackpotItems[key].GetTotalJackpotWinAmount();
            }

            return -1;
        }

        public int GetWinAmountForMachine(string alias)
        {
            if (this.jackpotItems != null && this.jackpotItems.Count != 0 && this.jackpotItems.ContainsKey(alias))
            {
                return this.jackpotItems[alias].GetTotalJackpotWinAmount();
            }
            return -1;
        }

        public void WinCurrentJackpot(string slotmachineAlias)
        {
            var key = slotmachineAlias;
            if (this.jackpotItems != null && this.jackpotItems.Count != 0 && this.jackpotItems.ContainsKey(key))
            {
                this.jackpotItems[key].WinJackpot();
                // WinJackpot does not recompute the current amount, so this records the value from
                // the item's last UpdateState, the amount shown before the win.
                this.LastJackpotWinAmount = this.jackpotItems[key].GetTotalJackpotWinAmount();
            }
        }

        public bool IsJackpot(string alias)
        {
            return this.jackpotItems != null && this.jackpotItems.ContainsKey(alias);
        }

        public void AddWinFromBet(int bet, string slotmachineAlias)
        {
            var key = slotmachineAlias;
            if (this.jackpotItems != null && this.jackpotItems.Count != 0 && this.jackpotItems.ContainsKey(key))
            {
                this.jackpotItems[key].AddWinFromBet(bet);
            }
        }
    }
}
