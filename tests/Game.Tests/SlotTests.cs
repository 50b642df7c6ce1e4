using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Slot;
using Context;
using Slotmachine;
using Slotmachine.Loby;
using TalreBex;
using TalreBex.Storage;
using Xunit;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;

namespace Game.Tests
{
    /// <summary>
    /// J07: the slot machine FakeFetcher serves, played as the slot screen plays it.
    /// </summary>
    public class SlotTests
    {
        /// <summary>
        /// A guest in the lobby, and the lobby's machine loaded as Slot.GoToSlot loads it.
        /// </summary>
        internal static GameLogic LoadMachine()
        {
            var game = GameHarness.InLobby();
            var controller = game.SlotmachineController;
            GameHarness.Run(controller.LoadSlotmachine(controller.Lobby[0], new DownloadBucketProgress()));
            return game;
        }

        [Fact]
        public void J07_TheFirstSpinIsScripted_ItsWinIsCreditedAfterTheBet()
        {
            var game = LoadMachine();
            var controller = game.SlotmachineController;
            var player = game.PlayerStorage;
            Assert.True(controller.IsReady);
            controller.BetsController.SetDefaultBet(player.CoinsBalance);
            int bet = controller.BetsController.ActiveBet;
            int coins = player.CoinsBalance;

            // SlotUIManager.Spin: MakeSpin, the win in bets times the bet, SlotScreen.OnSpinGot
            // debits the bet, SlotScreen.OnSpinEnded credits the win (its SpinSummary reads the
            // screens container, which needs the scene).
            var result = controller.MakeSpin(player.Level);
            int win = (int)(result.Spins.Sum(spin => spin.Reward) * bet);
            player.ApplyReward(new RewardItem { Coins = -bet, Experience = bet }); // no SlotCoinPerExpPoint: 1 a point
            player.ApplyReward(new RewardItem { Coins = win });
            game.AchievementsController.ApplyAchievementProgress(win, AchievementKeys.SlotsEarnXCoins);

            Assert.Equal(5, bet);
            Assert.Single(result.Spins);
            Assert.Equal(5, result.Spins[0].Reward);
            Assert.Equal(coins - bet + 5 * bet, player.CoinsBalance);
            Assert.Equal(bet, player.Experience);
            Assert.True(controller.RiggedSpinsController.IsRiggedComplete);
        }

        [Fact]
        public void J07_BetsStepWithinTheMachineLimits()
        {
            var bets = LoadMachine().SlotmachineController.BetsController;
            bets.SetDefaultBet(1000);
            Assert.Equal(20, bets.ActiveBet);
            Assert.False(bets.SetBetHighter());
            bets.SetMaxBet(15);
            Assert.Equal(10, bets.ActiveBet);
            Assert.True(bets.SetBetLower());
            Assert.True(bets.SetBetLower());
            Assert.False(bets.SetBetLower());
            Assert.Equal(2, bets.ActiveBet);
            Assert.Equal(new[] { 2, 20 }, new[] { bets.GetMinBet(), bets.GetMaxBet() });
        }

        [Fact]
        public void J07_TheJackpotGrowsFromBets_AndIsWonOncePerRound()
        {
            var game = LoadMachine();
            var lobby = game.SlotmachineController.Lobby;
            string alias = lobby[0].Alias;
            var clock = new Clock { Now = 3600 * 1000 + 30 };
            var jackpots = new JackpotController<JackpotWinner>(GameStorage.PlayerPrefsStorager, clock, game.AppFetcher.GetJackpotWinners);
            GameHarness.Run(jackpots.Init(lobby));

            Assert.False(jackpots.CanWinOnCurrentMachine(alias));
            clock.Now += 60;
            jackpots.UpdateAllJackpots();
            Assert.True(jackpots.CanWinOnCurrentMachine(alias));
            int amount = jackpots.GetWinAmountForCurrentMachine(alias);
            jackpots.AddWinFromBet(20, alias);
            jackpots.UpdateCurrentJackpot(alias);
            Assert.Equal(amount + 2, jackpots.GetWinAmountForCurrentMachine(alias));

            // JackpotAnimation: the amount is paid, the pot starts again, no second win this round.
            jackpots.WinCurrentJackpot(alias);
            jackpots.UpdateCurrentJackpot(alias);
            Assert.Equal(amount + 2, jackpots.LastJackpotWinAmount);
            Assert.Equal(5000, jackpots.GetWinAmountForCurrentMachine(alias));
            Assert.False(jackpots.CanWinOnCurrentMachine(alias));
            clock.Now += 3600;
            jackpots.UpdateAllJackpots();
            Assert.True(jackpots.CanWinOnCurrentMachine(alias));

            // Won again, then away for a whole round: the next update lands two rounds on.
            jackpots.WinCurrentJackpot(alias);
            clock.Now += 2 * 3600;
            jackpots.UpdateAllJackpots();
            Assert.True(jackpots.CanWinOnCurrentMachine(alias));
        }

        private class Clock : ITimer
        {
            public int Now;

            public int SecondsTimeStamp()
            {
                return Now;
            }
        }
    }
}
