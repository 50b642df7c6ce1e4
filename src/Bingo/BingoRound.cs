/*
 * Holds the player's side of one bingo round and forwards gameplay to a BingoRoundLogic that is
 * created lazily. Join records the bought card count and asks the island's context for a start
 * time; later calls turn absolute time into an int offset from that start. Update, driven by the
 * island, refreshes player and card counts before the start. On the first tick at or after the
 * start it builds the logic from a context-supplied config, and it then advances that logic each
 * tick. Daub, booster, bingo and reward calls check the join, leave and start state and throw on
 * misuse.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Bingo
{
    public abstract class BingoRound
    {
        /// <summary>
        /// Null until Update first runs at or past the start time; the accessors below fall back to
        /// empty collections, null, 0 or false while it is null.
        /// </summary>
        private BingoRoundLogic bingoRoundLogic;
        /// <summary>
        /// Set by Join and passed to GetBingoRoundConfig when the logic is built.
        /// </summary>
        private int playerBoughtCardsCount;
        /// <summary>
        /// Zero means no player count has been drawn yet, so UpdatePlayersAndCardsCounts asks the
        /// context again on its next call.
        /// </summary>
        private int initialPlayerCount;

        protected BingoRound() {}

        public IBingoIsland Island { get; protected set; }

        public bool IsActive { get; protected set; }

        public string RoundNo { get; protected set; }

        public long RoundStartMilliseconds { get; protected set; }

        public int PlayersCount { get; protected set; }

        public int CardsCount { get; protected set; }

        //Hints
        //Daub alert
        public bool IsPlayerUseDaubAlertOnRound { get; protected set; }
        public bool InitIsDaubAlertOn { get; protected set; }
        public int InitDaubAlertBallCount { get; protected set; }
        /// <summary>
        /// Returns 75 once the player has used daub alert this round or it was on when the round
        /// was created, otherwise the count copied from the context; IsDaublAlertInCell uses it as
        /// the size of its recent-ball window.
        /// </summary>
        public int CurrentDaubAlertBallCount { 
            get { return  IsPlayerUseDaubAlertOnRound || InitIsDaubAlertOn ? 75 : InitDaubAlertBallCount; } }

        /// <summary>
        /// Unlike its neighbours it has no null check, so it needs the logic to exist.
        /// </summary>
        public int CallsIntervalMilliseconds { get { return bingoRoundLogic.CallsIntervalMilliseconds; } }

        public bool IsRoundEnded
        {
            get
            {
                if (bingoRoundLogic != null)
                {
                    return bingoRoundLogic.IsGameIsOver;
                }
                return false;
            }

        }

        public object PlayerResult { get; protected set; }

        public bool IsPlayerJoint { get; protected set; }

        public bool IsPlayerLeftRound { get; protected set; }

        public bool IsPlayerCanJoin { get; protected set; }

        public bool IsPlayerCanReJoin { get; protected set; }

        public ReadOnlyCollection<BingoRoundLogic.CalledBall> CalledBalls
        {
            get { return bingoRoundLogic == null ? 
                ReadOnlyCollectionHelper.GetEmptyReadOnlyCollection<BingoRoundLogic.CalledBall>() : 
                bingoRoundLogic.CalledBalls; }
        }

        public ReadOnlyCollection<BingoRoundLogic.Card> PlayerCards
        {
            get { return bingoRoundLogic == null ? ReadOnlyCollectionHelper.GetEmptyReadOnlyCollection<BingoRoundLogic.Card>() : bingoRoundLogic.PlayerCards; }
        }

        public ReadOnlyCollection<BingoPattern> Patterns
        {
            get { return bingoRoundLogic == null ? ReadOnlyCollectionHelper.GetEmptyReadOnlyCollection<BingoPattern>() : bingoRoundLogic.Patterns; }
        }

        public ReadOnlyCollection<BingoRoundLogic.Win> WonBingos
        {
            get { return bingoRoundLogic == null ? ReadOnlyCollectionHelper.GetEmptyReadOnlyCollection<BingoRoundLogic.Win>() : bingoRoundLogic.WonBingos; }
        }

        public ReadOnlyCollection<string> ActiveAffects
        {
            get { return bingoRoundLogic == null ? ReadOnlyCollectionHelper.GetEmptyReadOnlyCollection<string>() : bingoRoundLogic.ActiveAffects; }
        }

        public string ActiveBooster
        {
            get { return bingoRoundLogic == null ? null : bingoRoundLogic.ActiveBooster; }
        }

        public int BingosLeft
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.BingosLeft; }
        }

        public int TotalBingosWinLimit
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.TotalBingosWinLimit; }
        }

        public bool IsAvailableBoosters
        {
            get { return bingoRoundLogic == null ? false : bingoRoundLogic.IsAvailableBoosters; }
        }

        public int Daubs
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.Daubs; }
        }

        public int BoosterMeterRatioDaubsCount
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.BoosterMeterRatioDaubsCount; }
        }

        public int DaubsPerBoosterSpawn
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.DaubsPerBoosterSpawn; }
        }

        public int CooldownBallCalls
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.CooldownBallCalls; }
        }

        public int AntiCooldownBallCalls
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.AntiCooldownBallCalls; }
        }

        public int BadBingoLimit
        {
            get { return bingoRoundLogic == null ? 0 : bingoRoundLogic.BadBingoLimit; }
        }

        /// <summary>
        /// True only while joined, not left and started, and while the logic, if built, does not
        /// report game over; a started round whose logic is not yet built counts as playable.
        /// </summary>
        public bool IsCanPlay(long time)
        {
            int localTimeOffset = (int) (time - RoundStartMilliseconds);
            if (!IsPlayerJoint)
            {
                return false;
            }
            if (IsPlayerLeftRound)
            {
                return false;
            }
            if (localTimeOffset < 0)
            {
                return false;
            }
            if (bingoRoundLogic != null && bingoRoundLogic.IsGameIsOver)
            {
                return false;
            }
            return true;
        }

        public bool IsFullControllEnabled
        {
            get { return bingoRoundLogic == null ? false : bingoRoundLogic.IsFullControllEnabled; }
        }

        /// <summary>
        /// Throws on a second join; the start time comes from the context, and all later offsets
        /// are measured from it.
        /// </summary>
        public virtual void Join(int cardCount, long time)
        {
            if (IsPlayerJoint)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            IsPlayerJoint = true;
            playerBoughtCardsCount = cardCount;
            //Get next round start time
            RoundStartMilliseconds = Island.BingoContext.GetNextRoundStartTimeMilliseconds(time);
        }

        /// <summary>
        /// Raises CurrentDaubAlertBallCount to 75 for the rest of this round.
        /// </summary>
        public virtual void PlayerUseDaubAlertOnRound(long time)
        {
            if (!IsPlayerJoint || IsPlayerLeftRound)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            IsPlayerUseDaubAlertOnRound = true;
        }

        public virtual void ReJoin(long time)
        {
            throw new Exception("NOT_IMPLEMENTED");
        }

        /// <summary>
        /// IsPlayerLeftRound is set even when the player never joined, and the discard check needs
        /// it to be false, so the context hears of a discard at most once per round.
        /// </summary>
        public virtual void Quit(long time)
        {
            if (IsPlayerJoint && !IsPlayerLeftRound && bingoRoundLogic == null)
            {
                //แจ้ง roomcontext ว่า แพ้ ไม่ได้ถูก daub เลย นะ ไม่ต้องเอาการ์ดนี้ไปคิด ไม่งั้นทั้งหมดจะมาคิด 
                Island.BingoContext.RoundDiscard();
            }
            IsPlayerLeftRound = true;
        }

        /// <summary>
        /// A cell alerts when its number is among the last CurrentDaubAlertBallCount called balls
        /// and the cell is not free or marked. Example: with a count of 3 and 10 called balls, a
        /// match at index 7 gives 3 + 7 = 10 &gt; 9 and alerts, while index 6 gives 9 &gt; 9 and
        /// does not.
        /// </summary>
        public virtual bool IsDaublAlertInCell(BingoRoundLogic.CardCell cell, long time)
        {
            int localTimeOffset = (int) (time - RoundStartMilliseconds);
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            for (int i = 0; i < CalledBalls.Count; i++)
            {
                BingoRoundLogic.CalledBall ball = CalledBalls[i];
                if (ball.Number != cell.Number)
                {
                    continue;
                }
                // A cell that is free or already marked returns false on its first matching ball
                // without looking further.
                if (cell.IsFree || cell.IsMarked || cell.IsMarkedBeforeBallCalled)
                {
                    return false;
                }
                if (CurrentDaubAlertBallCount + i > CalledBalls.Count - 1)
                {
                    return true;
                }
            }

            return false;
        }

        public virtual BingoDaubReward Daub(int cardIndex, int cellColumnIndex, int cellRowIndex, long time)
        {
            int localTimeOffset = (int) (time - RoundStartMilliseconds);
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            // Needs the logic, which Update creates; the offset passed on is relative to the round
            // start.
            var daubReward = bingoRoundLogic.Daub(cardIndex, cellColumnIndex, cellRowIndex, localTimeOffset);
            return daubReward;
        }

        /// <summary>
        /// Finds the cell's card and position by comparing with == across all player cards, then
        /// reuses the index overload, which repeats the state checks; a cell that is not found
        /// throws.
        /// </summary>
        public virtual BingoDaubReward Daub(BingoRoundLogic.CardCell cell, long time)
        {
            var localTimeOffset = time - RoundStartMilliseconds;
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            for (int i = 0; i < bingoRoundLogic.PlayerCards.Count; i++)
            {
                var card = bingoRoundLogic.PlayerCards[i];
                for (int x = 0; x < BingoRoundLogic.Card.ColumnsCount; x++)
                {
                    for (int y = 0; y < BingoRoundLogic.Card.RowsCount; y++)
                    {
                        if (card.Cells[x, y] == cell)
                        {
                            return Daub(i, x, y, time);
                        }
                    }
                }   
            }
            throw new Exception("BAD_BEHAVIOR");
        }

        /// <summary>
        /// IndexOf yields -1 for a card the player does not hold, and that index is passed on
        /// unchanged.
        /// </summary>
        public bool IsMatchBingo(BingoRoundLogic.Card card, bool checkDoub)
        {
            if (bingoRoundLogic != null)
            {
                var cardIndex = bingoRoundLogic.PlayerCards.IndexOf(card);
                return bingoRoundLogic.IsMatchBingo(cardIndex, checkDoub);
            }
            return false;
        }

        /// <summary>
        /// Goes through the same join, leave and start checks as Daub before handing the
        /// start-relative offset to the logic.
        /// </summary>
        public BingoBoosterGenerate.UseBoosterResult UseActiveBooster(long time)
        {
            int localTimeOffset = (int)(time - RoundStartMilliseconds);
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            //Used booster
            return bingoRoundLogic.UseActiveBooster(localTimeOffset);
        }

        public int SayBingo(BingoRoundLogic.Card card, long time)
        {
            int localTimeOffset = (int)(time - RoundStartMilliseconds);
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            // The card lookup works as in IsMatchBingo, and the win index comes straight from the
            // logic.
            var cardIndex = bingoRoundLogic.PlayerCards.IndexOf(card);
            var winIndex = bingoRoundLogic.SayBingo(cardIndex, localTimeOffset);
            return winIndex;
        }

        public int SayBingo(int cardIndex, long time)
        {
            int localTimeOffset = (int)(time - RoundStartMilliseconds);
            if (!IsPlayerJoint || IsPlayerLeftRound || localTimeOffset < 0)
            {
                throw new Exception("BAD_BEHAVIOR");
            }
            return bingoRoundLogic.SayBingo(cardIndex, localTimeOffset);
        }

        /// <summary>
        /// Quit runs before the reward is collected; once the logic exists no discard is reported.
        /// Before that the round is discarded and the reward is empty.
        /// </summary>
        public virtual BingoRoundReward CollectRewardAndQuit(long time)
        {
            // Quit sets IsPlayerLeftRound, so a second call to this method throws.
            if (!IsPlayerJoint || IsPlayerLeftRound)
            {
                throw new Exception(string.Format("BAD_BEHAVIOR strange parameter check and exception ! !IsPlayerJoint: {0} IsPlayerLeftRound: {1}", !IsPlayerJoint, IsPlayerLeftRound));
            }
            Quit(time);
            //End
            return bingoRoundLogic == null ? new BingoRoundReward() : bingoRoundLogic.CollectReward();
        }

        /// <summary>
        /// Driven each tick by the island. Before the start it only refreshes counts. On the first
        /// tick at or after the start, counts are fixed, PlayedRounds is incremented, and the logic
        /// is built from a config for the final CardsCount and the bought cards and is updated in
        /// that same tick.
        /// </summary>
        public virtual void Update(long time)
        {
            if (!IsActive)
            {
                return;
            }
            if (!IsPlayerJoint)
            {
                return;
            }
            if (IsPlayerLeftRound)
            {
                return;
            }
            int localTimeOffset = (int)(time - RoundStartMilliseconds);
            if (localTimeOffset >= 0)
            {
                if (bingoRoundLogic == null)
                {
                    // Must run before the config is requested, because the config uses CardsCount.
                    UpdatePlayersAndCardsCounts(time, RoundStartMilliseconds);
                    Island.BingoRoomsManager.PlayedRounds++;
                    bingoRoundLogic = new BingoRoundLogic(Island.BingoContext.GetBingoRoundConfig(CardsCount, playerBoughtCardsCount), this);
                    bingoRoundLogic.Update(localTimeOffset);
                }
                else
                {
                    bingoRoundLogic.Update(localTimeOffset);
                }
            }
            else
            {
                UpdatePlayersAndCardsCounts(time, RoundStartMilliseconds);
            }
        }

        /// <summary>
        /// Both branches draw the player count from the context once, keyed by the start time. They
        /// ask for a card count again on every call, so CardsCount is only settled when the logic
        /// is built.
        /// </summary>
        private void UpdatePlayersAndCardsCounts(long time, long roundStartTime)
        {
            int localTimeOffset = (int)(time - roundStartTime);
            if (localTimeOffset >= 0)
            {
                if (initialPlayerCount == 0)
                {
                    initialPlayerCount = Island.BingoContext.PlayersCountLottery(roundStartTime);
                }
                PlayersCount = initialPlayerCount;
                CardsCount = Island.BingoContext.CardsCountLottery(PlayersCount);
            }
            else
            {
                // The factor starts at 1.0 and goes through Clamp01 before it scales the player
                // count.
                float playersCountRelative = 1.0f; 
                playersCountRelative = TalreBex.Helpers.Randoms.Clamp01(Math.Abs(playersCountRelative));
                if (initialPlayerCount == 0)
                {
                    initialPlayerCount = Island.BingoContext.PlayersCountLottery(roundStartTime);
                }
            
                PlayersCount = (int)(initialPlayerCount * playersCountRelative);
                CardsCount = Island.BingoContext.CardsCountLottery(PlayersCount);
            }
        }

        /// <summary>
        /// The conditions are checked one by one, so several lines can be appended before the
        /// logic's own debug output.
        /// </summary>
        public void GetDebugInfo(StringBuilder sb, long time)
        {
            int localTimeOffset = (int) (time - RoundStartMilliseconds);
            if (!IsPlayerJoint)
            {
                sb.AppendLine("Player didn't join");
            }
            if (IsPlayerLeftRound)
            {
                sb.AppendLine("Player left round");
            }
            if (localTimeOffset < 0)
            {
                sb.AppendLine("Round didn't start");
            }
            if (bingoRoundLogic != null)
            {
                bingoRoundLogic.GetDebugInfo(sb);
            }
        }
    }
}
