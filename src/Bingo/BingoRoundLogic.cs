using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Assets.Scripts;

namespace Bingo
{
    /// <summary>
    /// One round from its start: the player's cards, the balls called over the round's local time,
    /// daubs, bingo calls, boosters and the other players' (bots') bingos. The ball order and the
    /// card numbers come from BingoGenerate so that each card gets the outcome the context drew
    /// for it. Times are milliseconds from the round start; ball numbers are indexes of calls.
    /// </summary>
    public class BingoRoundLogic
    {
        /// <summary>
        /// The first call at which a pattern can be complete (its fourth ball); the bingos are
        /// spread from there to the last win ball.
        /// </summary>
        private const int FirstWinBallNumber = 3;

        private readonly IBingoContext context;
        private readonly BingoGenerate.BingoGenerateResult generateResult;
        private readonly BingoBoosterGenerate boosterGenerate;
        /// <summary>
        /// By place (1-based; 0 repeats the first), the call at which that place's bingo is ready.
        /// </summary>
        private readonly int[] bingoReadyInEachBall;
        /// <summary>
        /// By place, the player's card drawn to win it, or null.
        /// </summary>
        private readonly Card[] placeCards;
        private readonly bool[] isCalled = new bool[BingoGenerate.BallsCount + 1];
        private readonly List<CalledBall> calledBalls = new List<CalledBall>();
        private readonly List<Card> playerCards = new List<Card>();
        private readonly List<Win> wonBingos = new List<Win>();
        private readonly List<string> activeAffects = new List<string>();
        private readonly List<BingoBoosterReward> boosterReward = new List<BingoBoosterReward>();
        private readonly List<BingoDaubReward> daubsReward = new List<BingoDaubReward>();
        private readonly List<BingoRoundCardReward> cardsReward = new List<BingoRoundCardReward>();
        private int nextBotPlace = 1;
        private bool isBallsOver;

        /// <summary>
        /// Throws BingoGenerateException when no ball order meets the cards' outcomes.
        /// </summary>
        public BingoRoundLogic(BingoRoundConfigProvider config, BingoRound round)
        {
            context = round.Island.BingoContext;
            CallsIntervalMilliseconds = config.CallsIntervalMilliseconds;
            IsFullControllEnabled = config.IsFullControllEnabled;
            TotalBingosWinLimit = config.TotalBingosWinLimit;
            CooldownBallCalls = context.CooldownBallCalls;
            AntiCooldownBallCalls = context.AntiCooldownBallCalls;
            BadBingoLimit = context.BadBingoLimit;
            Patterns = BingoPattern.Standard;
            CalledBalls = calledBalls.AsReadOnly();
            PlayerCards = playerCards.AsReadOnly();
            WonBingos = wonBingos.AsReadOnly();
            ActiveAffects = activeAffects.AsReadOnly();

            int lastWinBallNumber = Math.Max(FirstWinBallNumber, Math.Min(config.BingoLastWinBall, BingoGenerate.BallsCount - 1));
            bingoReadyInEachBall = new int[TotalBingosWinLimit + 1];
            for (int place = 0; place < bingoReadyInEachBall.Length; place++)
            {
                bingoReadyInEachBall[place] = TotalBingosWinLimit > 0
                    ? FirstWinBallNumber + (lastWinBallNumber - FirstWinBallNumber) * Math.Max(place, 1) / TotalBingosWinLimit
                    : lastWinBallNumber;
            }

            List<BingoGenerate.CardRestriction> restrictions = config.CardResults.ConvertAll(GetCardRestriction);
            // Each scripted booster needs its daubs on top of those of the boosters due before it.
            List<BingoGenerate.CardRestriction> boosterRestrictions = restrictions.FindAll(r => r.DaubStep > 0)
                .OrderBy(r => r.BingoWithFreeSpotsNumber).ToList();
            for (int i = 0; i < boosterRestrictions.Count; i++)
            {
                boosterRestrictions[i].MinDaubsValue = (i + 1) * boosterRestrictions[i].DaubStep;
            }
            generateResult = BingoGenerate.Generate(Patterns, restrictions, lastWinBallNumber);
            placeCards = new Card[bingoReadyInEachBall.Length];
            for (int i = 0; i < generateResult.CardsNumbers.Count; i++)
            {
                playerCards.Add(new Card(this, generateResult.CardsNumbers[i]));
                BingoCardRestrictionWin cardResult = config.CardResults[i];
                int place = cardResult.is_win_with_booster ? cardResult.position_with_booster : cardResult.is_win_without_booster ? cardResult.position : 0;
                while (place > 0 && place < placeCards.Length && placeCards[place] != null)
                {
                    place++;
                }
                if (place > 0 && place < placeCards.Length)
                {
                    placeCards[place] = playerCards[i];
                }
            }
            boosterGenerate = new BingoBoosterGenerate(round, generateResult, Patterns, restrictions, config.CardResults, playerCards, activeAffects,
                bingoReadyInEachBall, lastWinBallNumber, context.DaubsPerBoosterSpawn, context.CooldownBallCalls, context.AntiCooldownBallCalls);
            // The bonus spots are spread once the scripted boosters are planned: the planner takes
            // a cell with a spot as daubed, though its ball is still to come.
            foreach (string spotType in context.GetBonusSpotSpawn(config.PlayerCardCount))
            {
                Card card = TalreBex.Helpers.Randoms.GetRandomOption(playerCards, c => true, c => 1);
                TalreBex.Helpers.Randoms.RefPosition position = TalreBex.Helpers.Randoms.GetRandom2DOption(card.Cells, (cell, r, c) => !cell.IsFree && cell.SpotType == null);
                if (position != null)
                {
                    card.Cells[position.RowIndex, position.ColumnIndex].SpotType = spotType;
                }
            }
        }

        public int CallsIntervalMilliseconds { get; private set; }

        public bool IsFullControllEnabled { get; private set; }

        public int TotalBingosWinLimit { get; private set; }

        public int CooldownBallCalls { get; private set; }

        public int AntiCooldownBallCalls { get; private set; }

        public int BadBingoLimit { get; private set; }

        public ReadOnlyCollection<CalledBall> CalledBalls { get; private set; }

        public ReadOnlyCollection<Card> PlayerCards { get; private set; }

        public ReadOnlyCollection<BingoPattern> Patterns { get; private set; }

        /// <summary>
        /// Every bingo of the round, the player's and the bots', in the order they were called.
        /// </summary>
        public ReadOnlyCollection<Win> WonBingos { get; private set; }

        /// <summary>
        /// Effects of the boosters used this round, such as "double_xp_effect".
        /// </summary>
        public ReadOnlyCollection<string> ActiveAffects { get; private set; }

        public int BingosLeft
        {
            get { return TotalBingosWinLimit - wonBingos.Count; }
        }

        /// <summary>
        /// Over when the bingos are all won, one call interval after the last ball, or when none
        /// of the player's cards can still win.
        /// </summary>
        public bool IsGameIsOver
        {
            get { return BingosLeft <= 0 || isBallsOver || !playerCards.Exists(c => c.Win == null && c.BadBingoLeft >= 0); }
        }

        public string ActiveBooster
        {
            get { return boosterGenerate.ActiveBooster; }
        }

        public bool IsAvailableBoosters
        {
            get { return boosterGenerate.IsAvailableBoosters; }
        }

        public int Daubs
        {
            get { return boosterGenerate.Daubs; }
        }

        public int DaubsPerBoosterSpawn
        {
            get { return boosterGenerate.DaubsPerSpawn; }
        }

        /// <summary>
        /// How far the booster meter is filled, in steps 0 to 3.
        /// </summary>
        public int BoosterMeterRatioDaubsCount
        {
            get { return DaubsPerBoosterSpawn > 0 ? Daubs * 3 / DaubsPerBoosterSpawn : 0; }
        }

        /// <summary>
        /// A booster win through free spots asks for one spot (two for the double booster); a
        /// booster that frees no spot (instant, bomb) lets the card win at its booster place by the
        /// calls alone.
        /// </summary>
        private BingoGenerate.CardRestriction GetCardRestriction(BingoCardRestrictionWin cardResult)
        {
            var restriction = new BingoGenerate.CardRestriction
            {
                FreeSpotsReadyNumber = -1,
                BingoWithFreeSpotsNumber = -1,
                BingoWithoutFreeSpotsNumber = cardResult.is_win_without_booster ? bingoReadyInEachBall[cardResult.position] : -1,
                MinDaubsOnNumber = -1,
                MissCellsCount = cardResult.lose_miss_cells_count,
            };
            if (!cardResult.is_win_with_booster)
            {
                return restriction;
            }
            restriction.BingoWithFreeSpotsNumber = bingoReadyInEachBall[cardResult.position_with_booster];
            restriction.FreeSpotsReadyNumber = restriction.BingoWithFreeSpotsNumber - 1;
            restriction.MinDaubsOnNumber = restriction.FreeSpotsReadyNumber;
            restriction.DaubStep = cardResult.win_booster_name == "bomb_booster" ? 0 : context.DaubsPerBoosterSpawn;
            restriction.FreeSpotsCount = cardResult.win_booster_name == "free_spot_booster" ? 1 : cardResult.win_booster_name == "double_free_spot_booster" ? 2 : 0;
            if (restriction.FreeSpotsCount == 0)
            {
                restriction.BingoWithoutFreeSpotsNumber = restriction.BingoWithFreeSpotsNumber;
            }
            return restriction;
        }

        /// <summary>
        /// Calls the balls due by localTime (the first at the start, then one per interval) and
        /// the bots' bingos whose call has come. A place drawn for one of the player's cards goes
        /// to a bot only if the card, still playable, lets one more call pass; once the card has
        /// won, the place is the card's.
        /// </summary>
        public void Update(int localTime)
        {
            if (IsGameIsOver)
            {
                return;
            }
            int callsCount = localTime / CallsIntervalMilliseconds + 1;
            List<byte> balls = generateResult.Balls;
            while (calledBalls.Count < callsCount && calledBalls.Count < balls.Count)
            {
                isCalled[balls[calledBalls.Count]] = true;
                calledBalls.Add(new CalledBall(balls[calledBalls.Count]));
            }
            isBallsOver = callsCount > balls.Count;
            for (; BingosLeft > 0 && nextBotPlace < bingoReadyInEachBall.Length; nextBotPlace++)
            {
                Card card = placeCards[nextBotPlace];
                if (card != null && card.Win != null)
                {
                    continue;
                }
                if (calledBalls.Count <= bingoReadyInEachBall[nextBotPlace] + (card != null && card.IsPlayable ? 1 : 0))
                {
                    break;
                }
                wonBingos.Add(new Win(wonBingos.Count + 1));
            }
        }

        /// <summary>
        /// Marks a cell whose ball has been called (an instant spot at any time) and returns the
        /// context's reward for it; a cell marked before its ball is a false daub and gets null.
        /// The reward kept for the round has its XP doubled by "double_xp_effect" and multiplied
        /// by the XP promotion, as the cell shows it.
        /// </summary>
        public BingoDaubReward Daub(int cardIndex, int cellColumnIndex, int cellRowIndex, int localTime)
        {
            // The indexes come in the order of Cells' dimensions, as BingoRound finds the cell.
            CardCell cell = playerCards[cardIndex].Cells[cellColumnIndex, cellRowIndex];
            if (cell.IsFree || cell.IsMarked)
            {
                return null;
            }
            if (!isCalled[cell.Number] && cell.SpotType != "instant_spot")
            {
                cell.IsMarkedBeforeBallCalled = true;
                return null;
            }
            cell.IsMarked = true;
            BingoDaubReward reward = context.GetBingoDaubReward(activeAffects, cell.SpotType);
            int xpMultiplier = activeAffects.Contains("double_xp_effect") ? 2 : 1;
            int promoXpMultiplier = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier();
            if (promoXpMultiplier > 1)
            {
                xpMultiplier *= promoXpMultiplier;
            }
            daubsReward.Add(xpMultiplier == 1 || reward.DaubRewards == null ? reward : new BingoDaubReward
            {
                DaubRewards = reward.DaubRewards.ConvertAll(item => new BingoDaubRewardItem
                {
                    type = item.type,
                    value = item.type == "xp" ? item.value * xpMultiplier : item.value,
                }),
                SpotsReward = reward.SpotsReward,
            });
            boosterGenerate.Daub(calledBalls.Count, localTime);
            return reward;
        }

        /// <summary>
        /// True when a pattern of the card is all free or marked cells (all free or called ones
        /// when checkDaubs is false); false for an index of no card.
        /// </summary>
        public bool IsMatchBingo(int cardIndex, bool checkDaubs)
        {
            if (cardIndex < 0 || cardIndex >= playerCards.Count)
            {
                return false;
            }
            Card card = playerCards[cardIndex];
            foreach (BingoPattern pattern in Patterns)
            {
                bool isMatch = true;
                BingoGenerate.Helpers.ForEach(pattern.Mask, (v, r, c) =>
                {
                    CardCell cell = card.Cells[r, c];
                    if (v && !cell.IsFree && !(checkDaubs ? cell.IsMarked : isCalled[cell.Number]))
                    {
                        isMatch = false;
                    }
                });
                if (isMatch)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A playable card with a daubed pattern takes the next place and its chests; returns the
        /// place, or -1 for a bad bingo.
        /// </summary>
        public int SayBingo(int cardIndex, int localTime)
        {
            if (cardIndex < 0 || cardIndex >= playerCards.Count || !playerCards[cardIndex].IsPlayable || !IsMatchBingo(cardIndex, true))
            {
                return -1;
            }
            var win = new Win(wonBingos.Count + 1);
            playerCards[cardIndex].Win = win;
            wonBingos.Add(win);
            BingoRoundCardReward reward = context.GetWinBingoReward(win.Place, cardIndex);
            if (reward != null)
            {
                cardsReward.Add(reward);
            }
            return win.Place;
        }

        /// <summary>
        /// Null when no booster is active.
        /// </summary>
        public BingoBoosterGenerate.UseBoosterResult UseActiveBooster(int localTime)
        {
            BingoBoosterGenerate.UseBoosterResult result = boosterGenerate.UseActiveBooster(calledBalls.Count, localTime);
            if (result != null && result.BingoBoosterUseReward != null)
            {
                boosterReward.Add(result.BingoBoosterUseReward);
            }
            return result;
        }

        public BingoRoundReward CollectReward()
        {
            return new BingoRoundReward
            {
                BoosterReward = boosterReward,
                DaubsReward = daubsReward,
                CardsReward = cardsReward,
            };
        }

        public void GetDebugInfo(StringBuilder sb)
        {
            sb.AppendFormat("Called balls: {0}/{1}", calledBalls.Count, generateResult.Balls.Count).AppendLine();
            sb.AppendFormat("Bingos: {0}/{1}", wonBingos.Count, TotalBingosWinLimit).AppendLine();
            sb.Append("Bingo balls by place: ").AppendLine(string.Join(", ", bingoReadyInEachBall));
            boosterGenerate.GetDebugInfo(sb);
        }

        /// <summary>
        /// A 5x5 card, Cells[row, column]: column c holds numbers of the letter (BingoColors)c and
        /// the centre is free. BadBingoLeft below 0 means the card is disqualified.
        /// </summary>
        public class Card
        {
            public const int ColumnsCount = 5;
            public const int RowsCount = 5;

            private readonly BingoRoundLogic logic;

            public Card(BingoRoundLogic logic, byte[,] numbers)
            {
                this.logic = logic;
                Cells = new CardCell[RowsCount, ColumnsCount];
                BingoGenerate.Helpers.ForEachGeneric(numbers, (v, r, c) => Cells[r, c] = new CardCell(v) { IsFree = v == 0 });
            }

            public CardCell[,] Cells { get; private set; }

            public Win Win { get; internal set; }

            public int BadBingoCount { get; set; }

            public int BadBingoLeft
            {
                get { return logic.BadBingoLimit - BadBingoCount; }
            }

            public bool IsPlayable
            {
                get { return Win == null && BadBingoLeft >= 0 && !logic.IsGameIsOver; }
            }
        }

        /// <summary>
        /// SpotType is "free_spot" for a booster's free spot, else a bonus or booster spot key
        /// (CardCellSpotKeys) or null.
        /// </summary>
        public class CardCell
        {
            public CardCell(byte number)
            {
                Number = number;
            }

            public byte Number { get; private set; }

            public bool IsFree { get; set; }

            public bool IsMarked { get; internal set; }

            public bool IsMarkedBeforeBallCalled { get; internal set; }

            public string SpotType { get; set; }
        }

        public struct CalledBall
        {
            public CalledBall(byte number) : this()
            {
                Number = number;
            }

            public byte Number { get; private set; }
        }

        public class Win
        {
            public Win(int place)
            {
                Place = place;
            }

            public int Place { get; private set; }
        }
    }
}
