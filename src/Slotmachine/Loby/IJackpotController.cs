/*
 * Contract for per-machine jackpot tracking keyed by slot machine alias: asynchronous setup from
 * lobby config, persistence, periodic state updates, win checks and amounts, awarding a win, and
 * feeding a share of each bet into the pot.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalreBex;
using TalreBex.Event;
using Slotmachine.Loby.Models;

namespace Slotmachine.Loby
{
    public interface IJackpotController
    {
        int LastJackpotWinAmount { get; }

        ITimer Timer { get; }

        System.Threading.Tasks.Task Init(List<LobbyConfigItem> lobby);

        void Save();

        void UpdateAllJackpots();

        void UpdateCurrentJackpot(string slotmachineAlias);

        bool CanWinOnCurrentMachine(string slotmachineAlias);

        int GetWinAmountForCurrentMachine(string slotmachineAlias);

        int GetWinAmountForMachine(string alias);

        void WinCurrentJackpot(string slotmachineAlias);

        bool IsJackpot(string alias);

        void AddWinFromBet(int bet, string slotmachineAlias);
    }
}
