/*
 * Supplies the rules of a bingo island's rounds: players and cards per round, round start times,
 * how each player card may win, and the rewards for daubs, bonus spots and winning places. Most
 * values come from the island or game configuration through ContextLogic, but a set flag in
 * BingoSimulationContext replaces the matching value. GetBingoRoundConfig first draws scripted
 * full-control card results from the player's per-island stats, advancing the stats counters, and
 * keeps them in bingoCardFullControlResults. GetWinBingoReward later reads that list by card
 * index, and RoundDiscard rolls the counters back and drops the list.
 */
using System;
using System.Collections.Generic;
using Bingo;
using Context.BingFullControl;
using Context.Boosters;
using Context.BoostersByGoldenBag;
using Context.BoostersSpawnHit;
using Context.CardPayout;
using Context.CardResult;
using Context.CardWinPosition;
using Context.ImproveWinPositionWithBooster;
using Context.AdditionalValueByLevel;
using Context.AdditionalValueByRounds;
using Context.TreasureChestTypeByPosition;
using Context.BonusSpots;
using Context.BonusSpotSpawnAmount;
using Assets.Scripts.Game;
using TalreBex;
using Context.Collections;
using TalreBex.Helpers;

namespace Context
{
    /// <summary>
    /// Implements IBingoContext. Island, game and player data are read from ContextLogic on each
    /// access, so they follow whatever ContextLogic currently holds.
    /// </summary>
    public class BingoContext : IBingoContext
    {
        /// <summary>
        /// Holds paired override values: each Is* flag selects whether its value replaces the
        /// configured one in the properties below.
        /// </summary>
        public BingoSimulationContext BingoSimulationContext = new BingoSimulationContext();

        #region overrides

        /// <summary>
        /// Each override property here follows one pattern: it returns the simulation value when
        /// its Is* flag is set, otherwise the island configuration value.
        /// </summary>
        public int RoundStartsIntervalSeconds
        {
            get
            {
                return BingoSimulationContext.IsRoundStartsIntervalSeconds ? BingoSimulationContext.RoundStartsIntervalSeconds : IslandConfiguration.RoundStartsIntervalSeconds;
            }
        }

        public int BingoLastWinBall
        {
            get
            {
                return BingoSimulationContext.IsBingoLastWinBall ? BingoSimulationContext.BingoLastWinBall : IslandConfiguration.BingoLastWinBall;
            }
        }

        public double BingoWinRatio
        {
            get
            {
                return BingoSimulationContext.IsBingoWinRatio ? BingoSimulationContext.BingoWinRatio : IslandConfiguration.BingoWinRatio;
            }
        }

        public double PlayersRangeFrom
        {
            get
            {
                // The island PlayersRange is read as a [from, to] pair, and one IsPlayersRange
                // flag switches both ends together.
                return BingoSimulationContext.IsPlayersRange ? BingoSimulationContext.PlayersRangeFrom : IslandConfiguration.PlayersRange[0];
            }
        }

        public double PlayersRangeTo
        {
            get
            {
                return BingoSimulationContext.IsPlayersRange ? BingoSimulationContext.PlayersRangeTo : IslandConfiguration.PlayersRange[1];
            }
        }

        public double CardMultiplierRangeFrom
        {
            get
            {
                return BingoSimulationContext.IsCardMultiplierRange ? BingoSimulationContext.CardMultiplierRangeFrom : IslandConfiguration.CardMultiplierRange[0];
            }
        }

        public double CardMultiplierRangeTo
        {
            get
            {
                return BingoSimulationContext.IsCardMultiplierRange ? BingoSimulationContext.CardMultiplierRangeTo : IslandConfiguration.CardMultiplierRange[1];
            }
        }

        public List<string> BonusSpotSpawn
        {
            get
            {
                // Null or empty names are filtered out of the override list. Null is returned when
                // the override is off, which GetBonusSpotSpawn takes as a signal to run the spawn
                // lottery instead.
                return BingoSimulationContext.IsBonusSpotSpawn ? ListHelper.FindElements(BingoSimulationContext.BonusSpotSpawn, (el) => { return !string.IsNullOrEmpty(el); }) : null;
            }
        }

        public List<CardResult.CardResultItem> CardResultItems
        {
            get
            {
                // Null when the override is off, so GetCardResultForBingoRound falls back to full
                // control or the configured lottery for each card.
                return BingoSimulationContext.IsCardResultItems ? BingoSimulationContext.CardResultItems : null;
            }
        }

        public int CardPosition
        {
            get
            {
                // -1 marks that no position is forced, and GetCardResultForBingoRound treats any
                // value below 1 the same way.
                return BingoSimulationContext.IsCardPosition ? BingoSimulationContext.CardPosition : -1;
            }
        }

        public int ImproveCardPositions
        {
            get
            {
                // -1 marks that no improvement is forced, and any value below 1 lets full control
                // or the lottery decide the improvement.
                return BingoSimulationContext.IsImproveCardPositions ? BingoSimulationContext.ImproveCardPositions : -1;
            }
        }

        private IBingoIslandConfigurationData IslandConfiguration
        {
            get
            {
                return ContextLogic.IslandConfiguration;
            }
        }

        private IBingoPlayerData BingoPlayer
        {
            get
            {
                return ContextLogic.Player;
            }
        }

        private IBingoFullControlStats BingoFullControlStats
        {
            get
            {
                // Returns the same player object as BingoPlayer, seen through its full-control
                // stats interface.
                return ContextLogic.Player;
            }
        }

        private static IBingoGameConfigurationData GameConfiguration
        {
            get
            {
                return ContextLogic.GameConfiguration;
            }
        }

        private static BingoFullControl BingoFullControl
        {
            get
            {
                // A missing island configuration gives null, which GetFullControllCardResult reads
                // as "no full control".
                if (ContextLogic.IslandConfiguration == null)
                {
                    return null;
                }
                return ContextLogic.IslandConfiguration.FullControl;
            }
        }

        private static List<string> BoosterQualities
        {
            get
            {
                return ContextLogic.BoosterQualities;
            }
        }

        private static int PlayedRoundsCount
        {
            get
            {
                // Feeds the additional chest value by played rounds in GetPayoutCard.
                return ContextLogic.Island.BingoRoomsManager.PlayedRounds;
            }
        }

        public int DaubsPerBoosterSpawn
        {
            get
            {
                return IslandConfiguration.DaubsPerBoosterSpawn;
            }
        }

        public int CooldownBallCalls
        {
            get
            {
                return IslandConfiguration.CooldownBallCalls;
            }
        }

        public int AntiCooldownBallCalls
        {
            get
            {
                return IslandConfiguration.AntiCooldownBallCalls;
            }
        }

        public int BadBingoLimit
        {
            get
            {
                return IslandConfiguration.BadBingoLimit;
            }
        }

        public BingoBoosterReward GetCollectionBingoBoosterUseReward(string boosterName)
        {
            // The null argument excludes no collection. When nothing is picked, the method returns
            // null instead of an empty reward.
            var differentCollection = CollectionsController.GetRandomCollection(IslandConfiguration.CollectionsSpawnProbability, null);
            if (differentCollection == null)
            {
                return null;
            }
            return new BingoBoosterReward()
            {
                BoosterName = boosterName,
                Rewards = new List<BingoBoosterRewardItem>()
                {
                    new BingoBoosterRewardItem()
                    {
                        type = differentCollection.collection_name,
                        value = 1,
                    }
                },
            };
        }

        public bool IsDaubAlertOn
        {
            get
            {
                return IslandConfiguration.IsDaubAlertOn;
            }
        }

        public int DaubAlertBallCount
        {
            get
            {
                return IslandConfiguration.DaubAlertBallCount;
            }
        }

        public long GetNextRoundStartTimeMilliseconds(long time)
        {
            int roundInterval = RoundStartsIntervalSeconds;
            // Intervals below one second return the time unchanged, which also keeps the divisor
            // from being zero.
            if (RoundStartsIntervalSeconds < 1)
            {
                return time;
            }
            // Rounds up to the next multiple of the interval. For example, time 65000 with a 30 s
            // interval gives divisor 30000, remainder 5000 and quotient 2, so the result is 90000.
            // A time already on a boundary, such as 60000, still moves on to 90000.
            long number = time;
            int divisor = roundInterval * 1000;
            long remainder = number % divisor;
            long normalRes = (number - remainder) / divisor;
            long nextStartTime = (normalRes + 1) * divisor;
            return nextStartTime;
        }

        #endregion

        /// <summary>
        /// Holds one entry per player-bought card in card order, with null for a card that has no
        /// scripted result. It is written by GetBingoRoundConfig, read by index in
        /// GetBingoRoundConfig's card building and in GetWinBingoReward, and cleared by
        /// RoundDiscard.
        /// </summary>
        private List<BingoCardFullControlResult> bingoCardFullControlResults;

        /// <summary>
        /// Checks only that the list has entries. Because null placeholders count too, this is true
        /// whenever the last round config had at least one bought card.
        /// </summary>
        public bool IsFullControllEnabled
        {
            get
            {
                return bingoCardFullControlResults != null && bingoCardFullControlResults.Count > 0;
            }
        }

        public BingoRoundConfigProvider GetBingoRoundConfig(int cardsCount, int playerBoughtCardsCount)
        {
            // try find full control
            bingoCardFullControlResults = new List<BingoCardFullControlResult>();
            var fullContolEnabled = false;

            for (int i = 0; i < playerBoughtCardsCount; i++)
            {
                // Each non-null result advances the player's full-control counters, so
                // RoundDiscard must undo them if the round is dropped.
                BingoCardFullControlResult cardResult = GetFullControllCardResult();
                bingoCardFullControlResults.Add(cardResult);
                if (cardResult != null)
                {
                    fullContolEnabled = true;
                }
            }

            var res = new BingoRoundConfigProvider()
            {
                BingoLastWinBall = BingoLastWinBall,
                CallsIntervalMilliseconds = IslandConfiguration.CallsIntervalMilliseconds,
                CardsCount = cardsCount,
                IsFullControllEnabled = fullContolEnabled,
                PlayerCardCount = playerBoughtCardsCount,
                TotalBingosWinLimit = (int)((cardsCount + playerBoughtCardsCount) * BingoWinRatio),

                CardResults = GetCardResultForBingoRound(playerBoughtCardsCount, playerBoughtCardsCount, cardsCount),
            };

            return res;
        }

        /// <summary>
        /// Returns each scripted card and its chests to the player's stats, then drops the list, so
        /// a second call does nothing.
        /// </summary>
        public void RoundDiscard()
        {
            if (bingoCardFullControlResults != null)
            {
                for (int i = 0; i < bingoCardFullControlResults.Count; i++)
                {
                    SetBackGetFullControllCardResult(bingoCardFullControlResults[i]);
                }
                bingoCardFullControlResults = null;
            }
        }

        public int PlayersCountLottery(long time)
        {
            // Gives the local UTC offset, which turns time into local time of day in milliseconds
            // modulo one day.
            var customDate = DateTime.Now.Subtract(DateTime.UtcNow);
            double targetTime = (time + customDate.TotalMilliseconds) % (24 * 60 * 60 * 1000);
            double targetHour = targetTime / (60 * 1000 * 60d); // wolfram: (t[x] mod 8.64*^7)/(6*10^4*60)
            // Sums a 24-hour sine with amplitude 447 that peaks at hour 20 and a 12-hour sine with
            // amplitude 105 around a base of 1163.
            double nonLimited = Math.Sin((targetHour - 14) * Math.PI / 12) * 894 / 2 + 1058 + 105 + Math.Sin((targetHour - 11) * Math.PI / 6) * 105;
            double[] limits = new double[] { PlayersRangeFrom, PlayersRangeTo };
            // Maps the curve linearly onto the players range. For example, at hour 14 the first
            // sine is 0 and the second is +105, giving 1268. Normalising gives (1268 − 611) / 894
            // ≈ 0.735, so a range of 100 to 200 yields 173.
            nonLimited = (nonLimited - 611) / 894;
            int normalCount = (int)(nonLimited * (limits[1] - limits[0]) + limits[0]);             // Checked in wolfram. Function interpolation to range from 0 to 894
            // Adds noise of up to 10% of the normal count. For 173 players, the variation is 17
            // and the offset comes from GetRandomInt(-17, 17).
            int variation = (int)(0.1 * normalCount);
            int playersCount = normalCount + Randoms.GetRandomInt(-variation, variation);

            return playersCount;
        }
        public int CardsCountLottery(int playersCount)
        {
            // The multiplier is kept at least 1, so there are never fewer cards than players. For
            // example, 150 players at 1.4 gives 210 cards after truncation.
            float cardMultiplier = Randoms.RandomRange((float)CardMultiplierRangeFrom, (float)CardMultiplierRangeTo);
            if (cardMultiplier < 1)
            {
                cardMultiplier = 1;
            }

            return (int)(playersCount * cardMultiplier);
        }

        public List<string> GetBonusSpotSpawn(int cardsCount)
        {
            // A simulation spot list, when set, replaces the whole lottery.
            List<string> fullControllResult = BonusSpotSpawn;
            if (fullControllResult != null)
            {
                return fullControllResult;
            }

            // The spot count depends on the number of cards. Each draw below can return null and
            // is skipped, so the list may be shorter than amount.
            int amount = BonusSpotSpawnAmountHelper.GetAmount(IslandConfiguration.BonusSpotAmountsLottery, cardsCount);
            List<string> res = new List<string>();
            for (int i = 0; i < amount; i++)
            {
                string spawnSpot = BonusSpotsHelper.GetSpotSpawn(IslandConfiguration.SpotsConfig);
                if (spawnSpot != null)
                {
                    res.Add(spawnSpot);
                }
            }
            return res;
        }

        public BingoDaubReward GetBingoDaubReward(List<string> activeAffects, string spotType)
        {
            List<BingoDaubRewardItem> daubReward = GetDaubReward(activeAffects);
            // Null for an empty or unconfigured spot type, so SpotsReward may be null.
            List<BingoSpotRewardItem> spotReward = GetBonusSpotReward(spotType);

            BingoDaubReward res = new BingoDaubReward()
            {
                DaubRewards = daubReward,
                SpotsReward = spotReward,
            };
            return res;
        }

        public BingoRoundCardReward GetWinBingoReward(int place, int cardIndex)
        {
            // A place of -1 or below means the card got no bingo, and null is returned.
            if (place > -1) // bingo
            {
                // cardIndex must be a valid index into the full-control list whenever that list
                // exists.
                BingoCardFullControlResult fullControlResult = bingoCardFullControlResults != null
                    && bingoCardFullControlResults[cardIndex] != null ? bingoCardFullControlResults[cardIndex] : null;
                if (fullControlResult != null)
                {
                    BingoRoundCardReward bingoCardReward = new BingoRoundCardReward()
                    {
                        Place = place,
                        IsFullControl = true,
                        CardPayoutRewards = new List<BingoCardPayoutItem>(),
                        TreasureChestRewardItems = new List<List<BingoTreasureChestRewardItem>>(),
                    };
                    // Scripted cards pay exactly their pre-drawn chests, one payout item per chest
                    // with no additional value. TreasureChestRewardItems stays parallel to
                    // CardPayoutRewards.
                    for (int i = 0; i < fullControlResult.TreasureChestResults.Count; i++)
                    {
                        BingoTreasureChestResultItem chest = fullControlResult.TreasureChestResults[i];
                        bingoCardReward.CardPayoutRewards.Add(new BingoCardPayoutItem()
                        {
                            additional_value = 0,
                            count = 1,
                            treasure_chest_type = chest.chest_type,
                        });
                        List<BingoTreasureChestRewardItem> bingoTreasureChestRewards = ContextLogic.GetTreasureChestResult(chest.reward);
                        bingoCardReward.TreasureChestRewardItems.Add(bingoTreasureChestRewards);
                    }
                    return bingoCardReward;
                }

                // When the payout lottery yields no chests, the method falls through and returns
                // null.
                List<BingoCardPayoutItem> payoutChest = GetPayoutCard(place);

                if (payoutChest != null && payoutChest.Count > 0)
                {
                    BingoRoundCardReward bingoCardReward = new BingoRoundCardReward()
                    {
                        Place = place,
                        CardPayoutRewards = payoutChest,
                        TreasureChestRewardItems = new List<List<BingoTreasureChestRewardItem>>(),
                    };

                    for (int i = 0; i < payoutChest.Count; i++)
                    {
                        BingoCardPayoutItem payoutItem = payoutChest[i];
                        // Entry i of TreasureChestRewardItems holds the opened contents of payout
                        // chest i.
                        List<BingoTreasureChestRewardItem> bingoTreasureChestRewards = ContextLogic.GetTreasureChestResult(payoutItem.treasure_chest_type, payoutItem.additional_value, useCollections: true, global: false);
                        bingoCardReward.TreasureChestRewardItems.Add(bingoTreasureChestRewards);
                    }

                    return bingoCardReward;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists boosters with a positive balance after subtracting their occurrences in
        /// removeList, and skips any name in disableList. For example, balance {a:2, b:1} with
        /// removeList [b] gives [a].
        /// </summary>
        public List<string> GetAvailableBoosters(List<string> removeList = null, List<string> disableList = null)
        {
            List<string> res = new List<string>();
            Dictionary<string, int> currentBalance = BingoPlayer.BoosterBalance;
            foreach (KeyValuePair<string, int> kv in currentBalance)
            {
                // Counts every duplicate in removeList, so each listed use reserves one unit of
                // that booster.
                int removed = removeList == null ? 0 : removeList.FindAll(s => s == kv.Key).Count;

                if (disableList != null && disableList.Contains(kv.Key))
                {
                    continue;
                }

                if (kv.Value - removed > 0)
                {
                    res.Add(kv.Key);
                }
            }
            return res;
        }

        private static int FindFreePosition<T>(IList<T> items, int targetValue, Func<T, int> getValueFunc, int min, int max)
        {
            if (items == null || items.Count == 0)
            {
                return targetValue;
            }

            int replace = targetValue;
            List<int> sortedValues = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                T cardResult = items[i];
                int value = getValueFunc(cardResult);
                sortedValues.Add(value);
            }

            sortedValues.Sort();

            for (int i = 0; i < sortedValues.Count; i++)
            {
                if (sortedValues[i] == replace)
                {
                    replace++;
                }
            }

            if (targetValue > max)
            {
                for (int i = 0; i < sortedValues.Count; i++)
                {
                    if (sortedValues[sortedValues.Count - i - 1] == replace)
                    {
                        replace--;
                    }
                }
            }

            if (replace < min)
            {
                replace = max;
            }

            return replace;
        }

        private List<BingoCardRestrictionWin> GetCardResultForBingoRound(int cardsCount, int playerCardCount, int otherCardsCount)
        {
            // Holds, in card order, the booster wins already assigned to earlier cards, so the
            // lottery does not promise more boosters than the balance holds.
            List<BingoCardRestrictionWin> res = new List<BingoCardRestrictionWin>();
            List<string> removeBoosters = new List<string>();
            // Uses the same formula as TotalBingosWinLimit. Win positions are clamped to this
            // number, so a value of 0 clamps every winning position to 0.
            int winnersCount = (int)((playerCardCount + otherCardsCount) * BingoWinRatio);

            List<CardResult.CardResultItem> fullControlResult = CardResultItems;

            bool isFullControl;

            for (int i = 0; i < cardsCount; i++)
            {
                isFullControl = false;
                // Source priority for each card is the simulation item at index i if the list
                // reaches that far, then a parsed scripted result, then the configured lottery.
                CardResult.CardResultItem cardResultFullControl = fullControlResult == null || fullControlResult.Count < (i + 1) ? null : fullControlResult[i];

                // cardsCount equals the number of bought cards here, matching the full-control
                // list's length.
                BingoCardFullControlResult fullControlResultNew = bingoCardFullControlResults !=
                    null && bingoCardFullControlResults[i] != null ? bingoCardFullControlResults[i] : null;

                if (cardResultFullControl == null)
                {
                    if (fullControlResultNew != null)
                    {
                        cardResultFullControl = Context.CardResult.CardResultHelper.Parse(fullControlResultNew.BingoCardResultItem.result);
                        // Only a parsed scripted result marks the card as full control. A
                        // simulation item leaves this false even when a scripted result exists,
                        // although its place is still used below.
                        isFullControl = true;
                    }
                    else
                    {
                        // The lottery only offers boosters not yet reserved by earlier cards.
                        cardResultFullControl = Context.CardResult.CardResultHelper.GetCardResultKind(IslandConfiguration.CardResultLottery, GetAvailableBoosters(removeBoosters));
                    }
                }


                // Both positions stay -1 for a card that cannot win.
                int winPosition = -1;
                int winPositionWithBooster = -1;

                if (cardResultFullControl.is_win_with_booster || cardResultFullControl.is_win_without_booster)
                {
                    // A forced position wins, then the scripted place, then the position lottery.
                    // The result is clamped to the range 1 to winnersCount.
                    winPosition = CardPosition;
                    if (winPosition < 1)
                    {
                        if (fullControlResultNew != null)
                        {
                            winPosition = fullControlResultNew.BingoCardResultItem.place;
                        }
                        else
                        {
                            winPosition = Context.CardWinPosition.CardWinPositionHelper.GetPosition(IslandConfiguration.CardWinPositionLottery, winnersCount);
                        }
                    }

                    if (winPosition < 1)
                    {
                        winPosition = 1;
                    }

                    if (winPosition > winnersCount)
                    {
                        winPosition = winnersCount;
                    }

                    winPositionWithBooster = winPosition;

                    if (cardResultFullControl.is_win_with_booster)
                    {
                        // Reserves one unit of the winning booster for later cards in this round.
                        removeBoosters.Add(cardResultFullControl.win_booster_name);
                        int improve = ImproveCardPositions;
                        if (improve < 1)
                        {
                            if (fullControlResultNew != null)
                            {
                                // A scripted card improves by the gap between its plain place and
                                // its booster place.
                                improve = fullControlResultNew.BingoCardResultItem.place - fullControlResultNew.BingoCardResultItem.place_with_booster;
                            }
                            else
                            {
                                improve = Context.ImproveWinPositionWithBooster.ImproveWinPositionWithBoosterHelper.GetKindOfImprove(IslandConfiguration.ImproveWinPositionWthBoosterLottery, cardResultFullControl.win_booster_name);
                            }
                        }

                        // For example, position 5 with improve 2 gives 3, while position 2 with
                        // improve 4 gives -2, which is raised to 1.
                        winPositionWithBooster -= improve;

                        if (winPositionWithBooster < 1)
                        {
                            winPositionWithBooster = 1;
                        }

                        if (winPositionWithBooster > winnersCount)
                        {
                            winPositionWithBooster = winnersCount;
                        }
                    }
                }

                BingoCardRestrictionWin cardToWin = new BingoCardRestrictionWin()
                {
                    is_win_without_booster = cardResultFullControl.is_win_without_booster,
                    is_win_with_booster = cardResultFullControl.is_win_with_booster,
                    win_booster_name = cardResultFullControl.win_booster_name,
                    position = winPosition,
                    is_full_controll_enabled = isFullControl,
                    position_with_booster = winPositionWithBooster,
                    lose_miss_cells_count = cardResultFullControl.lose_miss_cells_count,
                };

                res.Add(cardToWin);
            }

            return res;
        }

        /// <summary>
        /// Every daub earns a single xp item worth XpPerDaub.
        /// </summary>
        private List<BingoDaubRewardItem> GetDaubReward(List<string> activeAffects)
        {
            return new List<BingoDaubRewardItem>()
            {
                new BingoDaubRewardItem()
                {
                    type = "xp",
                    value = IslandConfiguration.XpPerDaub,
                },
            };
        }

        private List<BingoSpotRewardItem> GetBonusSpotReward(string spotType)
        {
            // TranformBonusSpot is passed in as the transform that expands quality-type rewards
            // into concrete items.
            List<SpotRewardItem> reward = BonusSpotsHelper.GetRewardForTreasureChestType(IslandConfiguration.SpotsConfig,
                spotType, TranformBonusSpot);
            if (reward == null)
            {
                return null;
            }

            List<BingoSpotRewardItem> res = new List<BingoSpotRewardItem>();
            for (int i = 0; i < reward.Count; i++)
            {
                res.Add(new BingoSpotRewardItem()
                {
                    type = reward[i].type,
                    value = reward[i].value,
                });
            }

            return res;
        }

        /// <summary>
        /// Expands a reward whose type is a booster quality or a collection quality into
        /// reward.value separate items worth 1 each. For example, a quality with value 3 becomes
        /// three concrete items. Other types return null.
        /// </summary>
        private List<SpotRewardItem> TranformBonusSpot(SpotRewardItem reward)
        {
            if (reward == null)
            {
                return null;
            }

            if (BoosterQualities.Contains(reward.type))
            {
                List<SpotRewardItem> qualityRewards = new List<SpotRewardItem>();
                for (int i = 0; i < reward.value; i++)
                {
                    // Each unit draws its own booster from the golden-bag lottery among the
                    // boosters of that quality.
                    List<string> boosterNames = BoostersHelpers.GetBoostersByQuality(GameConfiguration.BoostersConfig, reward.type);
                    string kind = BoostersByGoldenBagHelper.GetReward(GameConfiguration.BoostersByGoldenBagLottery, boosterNames);
                    qualityRewards.Add(new SpotRewardItem()
                    {
                        type = kind,
                        value = 1,
                    });
                }
                return qualityRewards;
            }

            List<string> collectionQualities = CollectionsController.GetBoosterQualities(IslandConfiguration.CollectionsSpawnProbability);
            if (collectionQualities.Contains(reward.type))
            {
                List<SpotRewardItem> qualityRewards = new List<SpotRewardItem>();
                for (int i = 0; i < reward.value; i++)
                {
                    // Each unit draws a random collection of that quality. Failed draws are logged
                    // and skipped, so fewer items than reward.value may come back.
                    CollectionsSpawnProbabilityData differentCollection = CollectionsController.GetRandomCollection(IslandConfiguration.CollectionsSpawnProbability, new List<string>() { reward.type });
                    if (differentCollection == null)
                    {
                        TeldaRen.LLogger.Current.ErrorFormat("can't transform '{0}' to collection item", reward.type);
                        continue;
                    }

                    qualityRewards.Add(new SpotRewardItem()
                    {
                        type = differentCollection.collection_name,
                        value = 1,
                    });
                }
                return qualityRewards;
            }

            return null;
        }

        private List<BingoCardPayoutItem> GetPayoutCard(int cardPosition)
        {
            // Every chest on the card gets the same bonus, the sum of the level, played-rounds and
            // room-level additional values.
            int playerAdditionalValue = AdditionalValueByLevelHelper.GetAdditionalValue(GameConfiguration.AdditionalValueByLevel, BingoPlayer.Level);
            int atLeastOnePlayedRound = AdditionalValueByRoundsHelper.GetAdditionalValue(GameConfiguration.AdditionalValueByRounds, PlayedRoundsCount);
            int roomLevelAdditionalValue = IslandConfiguration.RoomAdditionValue;

            ChestPayoutRewardData payoutData = null;
            // An active increased-payout promotion swaps in the game-wide promo payout table for
            // the island's table.
            if (Assets.Scripts.GameLogic.Instance.PromotionsController.IsIncreasedTreasureChestPayoutActiveAndAvailable())
            {
                payoutData = Context.CardPayout.CardPayoutHelper.GetPayOut(Assets.Scripts.GameLogic.Instance.AppFetcher.GameConfiguration.PromoChestPayoutConfig, cardPosition);
            }
            else
            {
                payoutData = Context.CardPayout.CardPayoutHelper.GetPayOut(IslandConfiguration.ChestPayoutConfig, cardPosition);
            }

            List<BingoCardPayoutItem> res = new List<BingoCardPayoutItem>();
            // The chest type is drawn separately for each chest, so one card can pay different
            // chest types.
            for (int i = 0; i < payoutData.treasure_chests; i++)
            {
                string chestType = Context.TreasureChestTypeByPosition.TreasureChestTypeByPositionHelper.GetTreasureChestType(IslandConfiguration.ChestTypeLottery, cardPosition);
                res.Add(new BingoCardPayoutItem()
                {
                    treasure_chest_type = chestType,
                    count = 1,
                    additional_value = playerAdditionalValue + atLeastOnePlayedRound + roomLevelAdditionalValue,
                });
            }

            return res;
        }

        public BoosterSpawnItem GetBoostersSpawn(List<string> removeList = null, List<string> disableList = null)
        {
            List<string> available = GetAvailableBoosters(removeList, disableList);
            // The booster is drawn only from available boosters. Each configured hit chance is
            // then rolled independently, giving one bool per chance.
            string boosterName = BoostersSpawnHelper.GetBoosterNameForSpawn(IslandConfiguration.BoostersSpawnConfigLottery, available);
            List<double> hits = BoostersSpawnHelper.GetChanceHit(IslandConfiguration.BoostersSpawnConfigLottery, boosterName);
            List<bool> hitsResult = new List<bool>();
            if (hits != null)
            {
                for (int i = 0; i < hits.Count; i++)
                {
                    hitsResult.Add(Randoms.GetRandomResult(hits[i]));
                }
            }
            return new BoosterSpawnItem()
            {
                BoosterName = boosterName,
                IsHits = hitsResult,
            };
        }

        public List<bool> GetBoosterHits(string boosterName)
        {
            // Uses the same per-chance rolls as GetBoostersSpawn, but for a booster chosen by the
            // caller.
            List<double> hits = BoostersSpawnHelper.GetChanceHit(IslandConfiguration.BoostersSpawnConfigLottery, boosterName);
            List<bool> hitsResult = new List<bool>();
            if (hits != null)
            {
                for (int i = 0; i < hits.Count; i++)
                {
                    hitsResult.Add(Randoms.GetRandomResult(hits[i]));
                }
            }
            return hitsResult;
        }

        public void RemoveBooster(string key)
        {
            BingoPlayer.RemoveBooster(key);
        }

        /// <summary>
        /// Hands out the next scripted card for this island. Per-alias stats count scripted cards
        /// played and chests used, the next card is CardResults[BingoCardsPlayed], and its chests
        /// are the next treasure_chests entries of TreasureChestResults. For example, with 2 cards
        /// played, 3 chests used, 6 chests in total and a card of 2 chests, it takes chests 3 and 4
        /// and the counters become 3 and 5.
        /// </summary>
        private BingoCardFullControlResult GetFullControllCardResult()
        {
            BingoFullControl fullControl = BingoFullControl;
            if (fullControl == null)
            {
                return null;
            }

            if (fullControl.CardResults == null || fullControl.CardResults.Count == 0)
            {
                return null;
            }

            if (fullControl.TreasureChestResults == null || fullControl.TreasureChestResults.Count == 0)
            {
                return null;
            }

            IBingoFullControlStats stats = BingoFullControlStats;

            if (stats == null)
            {
                return null;
            }

            if (stats.BingoFullControl == null)
            {
                // The stats list and the island's stat item are created on first use, even when
                // null is returned afterwards.
                stats.BingoFullControl = new List<BingoFullControlStatItem>();
            }

            BingoFullControlStatItem bingoControlItem = stats.BingoFullControl.Find(o => o.BingoAlias == IslandConfiguration.Alias);

            if (bingoControlItem == null)
            {
                bingoControlItem = new BingoFullControlStatItem()
                {
                    BingoAlias = IslandConfiguration.Alias,
                };
                stats.BingoFullControl.Add(bingoControlItem);
            }

            if (bingoControlItem.BingoCardsPlayed >= fullControl.CardResults.Count)
            {
                return null;
            }

            if (bingoControlItem.TreasureChestsWon >= fullControl.TreasureChestResults.Count)
            {
                return null;
            }

            BingoCardResultItem bingoCard = fullControl.CardResults[bingoControlItem.BingoCardsPlayed];
            // The card is refused when its chests would run past the scripted chest list. With 3
            // of 6 chests used and a card needing 4, 3 + 4 > 6 returns null and leaves the
            // counters unchanged.
            if (bingoControlItem.TreasureChestsWon + bingoCard.treasure_chests > fullControl.TreasureChestResults.Count)
            {
                return null;
            }
            bingoControlItem.BingoCardsPlayed = bingoControlItem.BingoCardsPlayed + 1;

            List<BingoTreasureChestResultItem> bingoTreasureChests = new List<BingoTreasureChestResultItem>();
            for (int i = 0; i < bingoCard.treasure_chests; i++)
            {
                // Stays within the list, since the card's chest count is checked against the
                // remaining chests above.
                bingoTreasureChests.Add(fullControl.TreasureChestResults[bingoControlItem.TreasureChestsWon + i]);
            }

            bingoControlItem.TreasureChestsWon += bingoCard.treasure_chests;

            return new BingoCardFullControlResult()
            {
                BingoCardResultItem = bingoCard,
                TreasureChestResults = bingoTreasureChests,
            };
        }

        /// <summary>
        /// Undoes one GetFullControllCardResult by removing its chests and one card from the
        /// island's counters. It relies on the stats list that method created.
        /// </summary>
        private void SetBackGetFullControllCardResult(BingoCardFullControlResult result)
        {
            if (result == null)
            {
                return;
            }

            IBingoFullControlStats stats = BingoFullControlStats;
            if (stats == null)
            {
                return;
            }

            BingoFullControlStatItem bingoControlItem = stats.BingoFullControl.Find(o => o.BingoAlias == IslandConfiguration.Alias);
            if (bingoControlItem == null)
            {
                return;
            }

            bingoControlItem.TreasureChestsWon -= result.TreasureChestResults.Count;
            bingoControlItem.BingoCardsPlayed--;
        }
    }
}
