/*
 * Keeps one open island at a time and the shared context it reads from. GetBingoIsland quits any
 * island still held and then builds a new one. The new island seeds its round list with a single
 * fresh round. The island forwards Update and Quit to every round it holds. After each update it
 * swaps the head round for a new one once the player has left it. Rounds read the daub alert
 * settings from the manager's context when they are created, and they bump PlayedRounds when their
 * game logic is first built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bingo {
    public class BingoRoomsManager {
        /// <summary>
        /// Read-only wrapper over unfinishedRounds, built in the constructor; callers see the
        /// private list's contents but cannot add to it.
        /// </summary>
        public readonly ReadOnlyCollection<UnfinishedRound> UnfinishedRounds;

        private readonly List<UnfinishedRound> unfinishedRounds = new List<UnfinishedRound>();

        public BingoRoomsManager(IBingoContext bingoContext) {
            this.BingoContext = bingoContext;
            this.UnfinishedRounds = new ReadOnlyCollection<UnfinishedRound>(unfinishedRounds);
        }

        public IBingoIsland LastOpenedIsland { get; set; }

        public IBingoContext BingoContext { get; private set; }

        /// <summary>
        /// Incremented by a round when its logic is first created, so it counts rounds that
        /// actually reached their start time for a joined player.
        /// </summary>
        public int PlayedRounds { get; set; }

        /// <summary>
        /// The previously held island is quit with the same time before its replacement is created
        /// and returned.
        /// </summary>
        public IBingoIsland GetBingoIsland(long time) {
            if (LastOpenedIsland != null) {
                LastOpenedIsland.Quit(time);
                LastOpenedIsland = null;
            }
            LastOpenedIsland = new Island(this);
            return LastOpenedIsland;
        }

        /// <summary>
        /// Called back from Island.Quit; a null island is ignored.
        /// </summary>
        private void QuitIsland(IBingoIsland island)
        {
            if (island == null)
            {
                return;
            }
            if (LastOpenedIsland != island)
            {
                LastOpenedIsland = null;
            }
        }

        /// <summary>
        /// The reference is cleared before Quit runs, so the island's callback into QuitIsland
        /// finds it already gone; an inactive island is only dropped.
        /// </summary>
        public void Destroy(long time) {
            if (LastOpenedIsland != null) {
                var island = LastOpenedIsland;
                LastOpenedIsland = null;
                if (island.IsActive) {
                    island.Quit(time);
                }   
            }
        }

        private class Island : IBingoIsland {

            /// <summary>
            /// Always holds at least one round: the constructor adds the first, and Update removes
            /// the head only while adding a new one in the same step.
            /// </summary>
            private readonly List<BingoRound> bingoRounds = new List<BingoRound>();

            public Island(BingoRoomsManager bingoRoomsManager) {
                this.IsActive = true;
                this.BingoRoomsManager = bingoRoomsManager;
                this.BingoRounds = new ReadOnlyCollection<BingoRound>(bingoRounds);
                bingoRounds.Add(Round.CreateNextRound(this));
            }

            public bool IsActive { get; private set; }

            public BingoRound ActiveBingoRound {
                get { return bingoRounds == null || bingoRounds.Count == 0 ? null : bingoRounds[0]; }
            }

            public BingoRoomsManager BingoRoomsManager { get; private set; }
    
            public ReadOnlyCollection<BingoRound> BingoRounds { get; private set; }

            public void Update(long time) {
                long localTime = time;
                if (!IsActive) {
                    return;
                }
                // Every round is updated before the head is checked, so a round the player left
                // during this tick is replaced at once.
                for (int i = 0; i < bingoRounds.Count; i++) {
                    bingoRounds[i].Update(localTime);
                }
                var currentRound = bingoRounds[0];
                if (currentRound.IsPlayerLeftRound) {
                    bingoRounds.Remove(currentRound);
                    bingoRounds.Add(Round.CreateNextRound(this));
                }
            }

            public IBingoContext BingoContext { get { return BingoRoomsManager.BingoContext; } }

            /// <summary>
            /// Only the first call does work: it deactivates the island, quits each round and
            /// notifies the manager; later calls return immediately.
            /// </summary>
            public void Quit(long time) {
                long localTime = time;
                if (!IsActive) {
                    return;
                }
                IsActive = false;
                for (int i = 0; i < bingoRounds.Count; i++) {
                    bingoRounds[i].Quit(localTime);
                }
                BingoRoomsManager.QuitIsland(this);
            }

            private class Round : BingoRound {

                public Round() {
                    
                }

                public static BingoRound CreateNextRound(IBingoIsland island) {
                    // The nested type can use BingoRound's protected setters; RoundNo is a fresh
                    // GUID string, RoundStartMilliseconds stays 0 until Join asks the context for
                    // a start time, and the daub alert settings are copied from the context now.
                    return new Island.Round {
                        Island = island,
                        IsActive = true,
                        RoundNo = Guid.NewGuid().ToString(),
                        RoundStartMilliseconds = 0,
                        PlayersCount = 0,
                        CardsCount = 0,
                        PlayerResult = null,
                        IsPlayerJoint = false,
                        IsPlayerLeftRound = false,
                        IsPlayerCanJoin = true,
                        IsPlayerCanReJoin = false,
                        InitDaubAlertBallCount = island.BingoRoomsManager.BingoContext.DaubAlertBallCount,
                        InitIsDaubAlertOn = island.BingoRoomsManager.BingoContext.IsDaubAlertOn
                    };
                }
            }
        }
    }
}
