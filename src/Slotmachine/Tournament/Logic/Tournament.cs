/*
 * Runs a repeating cycle of tournaments, one per bet range, in which the player's spin rewards are
 * recorded alongside the bots of a TournamentMechanic. The constructor restores state saved under
 * "pref_tournament", checks and fills in the configuration, and flattens it into tuple lists.
 * GetTournamentInfos first calls Update, which turns ended tournaments into result snapshots and,
 * while the current play window is open, creates three new TournamentItem objects with random
 * prize pools. PlayerAddReward routes a spin to the item whose range holds the bet, and Save
 * writes state only after a newly accepted spin. Each TournamentItem can be turned into
 * TournamentItemData and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Slotmachine.Tournament.Logic.Models;
using TalreBex.AssetsManagment;

namespace Slotmachine.Tournament.Logic
{
    public class Tournament
    {
        /// <summary>
        /// Bet ranges with inclusive bounds, one tournament per entry. Update indexes
        /// prizePoolRanges with the same i, so the order of both lists must match.
        /// </summary>
        public static readonly List<Tuple<Int32, Int32>> Ranges = new List<Tuple<int, int>>()
        {
            new Tuple<int, int>(0, 500),
            new Tuple<int, int>(501, 5000),
            new Tuple<int, int>(5001, Int32.MaxValue),
        };

        readonly TalreBex.Convertors.IJsonConvertor jsonConvertor;

        /// <summary>
        /// Flattened SettingsProbabilities: (Probability, Spins, list of (Reward, Probability),
        /// Bet); Create keeps only the entries whose Bet lies inside its range.
        /// </summary>
        readonly List<Tuple<Double, Int32, List<Tuple<Int32, Double>>, Int32>> settingsProbabilities;

        /// <summary>
        /// Flattened RestrictionProbabilities: (Restriction, Probability, Coefficient); Create
        /// draws one Restriction using Item2.
        /// </summary>
        readonly List<Tuple<Int32, Double, Double>> restrictionProbabilities;

        /// <summary>
        /// One [low, high] pair per entry of Ranges, from which Update draws each prize pool.
        /// </summary>
        List<List<Int32>>     prizePoolRanges;
        /// <summary>
        /// Per-place shares of the current prize, handed to every new TournamentItem for its
        /// CalcRewards.
        /// </summary>
        List<Double>          placeCoefficients;

        /// <summary>
        /// Running tournaments. They are all created together with the same start and duration, so
        /// timing is read from index 0 alone.
        /// </summary>
        readonly List<TournamentItem> tournamentItems;
        /// <summary>
        /// Snapshots of the last finished cycle, replaced each time Update sees the running items
        /// end.
        /// </summary>
        readonly List<TournamentResultItemData> tournamentResultItems;

        /// <summary>
        /// duration2StartTournament plus durationTournament is the cycle length: play time followed
        /// by a pause before the next start.
        /// </summary>
        readonly Int32 duration2StartTournament;
        readonly Int32 durationTournament;

        /// <summary>
        /// Set by PlayerAddReward on each accepted spin; Save writes only when this is newer than
        /// lastSaveMillseconsTimeStamp.
        /// </summary>
        Int64 lastUserSpinMillseconsTimeStamp;
        Int64 lastSaveMillseconsTimeStamp;

        /// <summary>
        /// Anchor second from which cycles are counted in Update and GetTournamentInfo.
        /// </summary>
        readonly Int32 tournamentStartPoint;

        /// <summary>
        /// secondsTimeStamp only decides whether restored tournaments have already ended; creation
        /// of new ones waits for Update.
        /// </summary>
        public Tournament(TournamentConfigurationData configuration,
                          Int32 secondsTimeStamp,
                          TalreBex.Convertors.IJsonConvertor jsonConvertor)
        {
            this.jsonConvertor = jsonConvertor;

            if (configuration == null)
            {
                throw new Exception("[Tournament] ctor. configuration is null");
            }

            // placeCoefficients take each restriction entry's Coefficient in order and are read
            // before CheckConfig can add its default entry.
            this.prizePoolRanges = configuration.PrizePoolRanges;

            this.placeCoefficients = new List<Double>();
            if (configuration.RestrictionProbabilities != null)
            {
                foreach (var restrictionItemData in configuration.RestrictionProbabilities)
                {
                    this.placeCoefficients.Add(restrictionItemData.Coefficient);
                }
            }

            // Without configured prize pool ranges, both the ranges and the place shares fall back
            // to defaults: three pools and shares 0.5, 0.3 and 0.2 of the current prize.
            if (prizePoolRanges == null)
            {
                this.prizePoolRanges = new List<List<Int32>>()
                {
                    new List<int>(){0, 1000},
                    new List<int>(){1000, 2000},
                    new List<int>(){2000, 3000},
                };
                this.placeCoefficients = new List<Double>()
                {
                    0.5,
                    0.3,
                    0.2
                };
            }

            // Must run before the loops below, which index RestrictionProbabilities and
            // SettingsProbabilities without null checks; it throws unless prizePoolRanges holds
            // three valid pairs.
            CheckConfig(configuration);

            this.tournamentResultItems = new List<TournamentResultItemData>();
            this.tournamentStartPoint = configuration.StartPoint;
            this.durationTournament = configuration.Duration;
            this.duration2StartTournament = configuration.DurationToStart;
            this.tournamentItems = new List<TournamentItem>();

            // A failed load may have added some entries before throwing, so both lists are
            // emptied.
            if (!LoadFromLocalStorage())
            {
                tournamentItems.Clear();
                tournamentResultItems.Clear();
            }
            else
            {
                if (tournamentItems.Count > 0)
                {
                    TournamentItem firstTournamentItemData = tournamentItems[0];
                    Int32 startTimeUtc = firstTournamentItemData.StartTimeUtc;
                    Int32 durationSeconds = firstTournamentItemData.DurationSeconds;

                    // Example: start 1000, duration 3600 and now 4700 give 4600 < 4700, so the
                    // restored tournaments are dropped.
                    Boolean checkEnded = (startTimeUtc + durationSeconds) < secondsTimeStamp;
                    if (checkEnded)
                    {
                        tournamentItems.Clear();
                    }
                }
                // Restored results are discarded in both branches; results come back only when
                // Update sees running items end.
                tournamentResultItems.Clear();
            }

            //	Prepare data
            settingsProbabilities = new List<Tuple<Double, Int32, List<Tuple<Int32, Double>>, Int32>>();
            restrictionProbabilities = new List<Tuple<Int32, Double, Double>>();

            List<TournamentConfigurationData.RestrictionItemData> restrictionProbabilitiesData = configuration.RestrictionProbabilities;
            // CheckConfig guaranteed at least one restriction entry here.
            for (Int32 i = 0; i < restrictionProbabilitiesData.Count; i++)
            {
                restrictionProbabilities.Add(
                    new Tuple<Int32, Double, Double>(
                        restrictionProbabilitiesData[i].Restriction,
                        restrictionProbabilitiesData[i].Probability,
                        restrictionProbabilitiesData[i].Coefficient));
            }

            List<TournamentConfigurationData.SettingItemData> settingsProbabilitiesData = configuration.SettingsProbabilities;
            // CheckConfig guaranteed at least one setting, each with a non-empty reward list.
            for (Int32 i = 0; i < settingsProbabilitiesData.Count; i++)
            {
                List<TournamentConfigurationData.RewardItemData> rewardProbabilitiesData = settingsProbabilitiesData[i].RewardProbabilities;
                List<Tuple<Int32, Double>> rewardProbabilities = new List<Tuple<Int32, Double>>();
                for (Int32 j = 0; j < rewardProbabilitiesData.Count; j++)
                {
                    rewardProbabilities.Add(new Tuple<Int32, Double>(rewardProbabilitiesData[j].Reward, rewardProbabilitiesData[j].Probability));
                }

                settingsProbabilities.Add(
                    new Tuple<Double, Int32, List<Tuple<Int32, Double>>, Int32>(
                        settingsProbabilitiesData[i].Probability,
                        settingsProbabilitiesData[i].Spins,
                        rewardProbabilities,
                        settingsProbabilitiesData[i].Bet));
            }
        }

        /// <summary>
        /// Stores the JSON under the same key that LoadTournament reads.
        /// </summary>
        void SaveTournament(TournamentData tournament)
        {
			var json = this.jsonConvertor.ToJson<TournamentData>(tournament);

            TalreBex.AssetsManagment.LocalResources.SaveText("pref_tournament", json);
        }

        /// <summary>
        /// Returns null when nothing is stored or the text is empty; parse errors reach
        /// LoadFromLocalStorage, which catches them.
        /// </summary>
        TournamentData LoadTournament()
        {
            var content = TalreBex.AssetsManagment.LocalResources.LoadText("pref_tournament");

            if (String.IsNullOrEmpty(content))
                return null;

            return this.jsonConvertor.ParseJson<TournamentData>(content);
        }


        /// <summary>
        /// Fills missing or empty lists on the configuration object with defaults, logging an error
        /// for each, and throws only for bad prize pool ranges.
        /// </summary>
        void CheckConfig(TournamentConfigurationData configuration)
        {
            if (configuration.RestrictionProbabilities == null || configuration.RestrictionProbabilities.Count == 0)
            {
                TeldaRen.LLogger.Current.Error("[Tournament] ctor. configuration.RestrictionProbabilities is null");
                if (configuration.RestrictionProbabilities == null)
                    configuration.RestrictionProbabilities = new List<TournamentConfigurationData.RestrictionItemData>();
                // The default entry is restriction 0 with probability 1; no Coefficient is set
                // here.
                configuration.RestrictionProbabilities.Add(
                    new TournamentConfigurationData.RestrictionItemData
                    {
                        Restriction = 0,
                        Probability = 1,
                    }
                );
            }

            if (configuration.SettingsProbabilities == null || configuration.SettingsProbabilities.Count == 0)
            {
                TeldaRen.LLogger.Current.Error("[Tournament] ctor. configuration.SettingsProbabilities is null");

                if (configuration.SettingsProbabilities == null)
                    configuration.SettingsProbabilities = new List<TournamentConfigurationData.SettingItemData>();

                // The default setting bets 50, so in Create only the 0-500 range keeps it and the
                // other ranges get no histos.
                configuration.SettingsProbabilities.Add(
                    new TournamentConfigurationData.SettingItemData
                    {
                        Bet = 50,
                        Probability = 1,
                        Spins = 15,
                        RewardProbabilities = new List<TournamentConfigurationData.RewardItemData>()
                        {
                            new TournamentConfigurationData.RewardItemData(){Probability = 0.8, Reward = 0},
                            new TournamentConfigurationData.RewardItemData(){Probability = 0.1, Reward = 50},
                            new TournamentConfigurationData.RewardItemData(){Probability = 0.1, Reward = 100},
                        },
                    }
                );
            }

            else
            {
                // Reached only when settings exist; each one without rewards gets the same three
                // default reward probabilities.
                for (var index = 0; index < configuration.SettingsProbabilities.Count; index++)
                {
                    if (configuration.SettingsProbabilities[index].RewardProbabilities == null || configuration.SettingsProbabilities[index].RewardProbabilities.Count == 0)
                    {
                        TeldaRen.LLogger.Current.Error("[Tournament] ctor. configuration.SettingsProbabilities.RewardProbabilities is empty");

                        if (configuration.SettingsProbabilities[index].RewardProbabilities == null)
                            configuration.SettingsProbabilities[index].RewardProbabilities = new List<TournamentConfigurationData.RewardItemData>();

                        configuration.SettingsProbabilities[index].RewardProbabilities.AddRange(
                            new List<TournamentConfigurationData.RewardItemData>()
                            {
                                new TournamentConfigurationData.RewardItemData(){Probability = 0.8, Reward = 0},
                                new TournamentConfigurationData.RewardItemData(){Probability = 0.1, Reward = 50},
                                new TournamentConfigurationData.RewardItemData(){Probability = 0.1, Reward = 100}
                            }
                        );
                    }
                }


            }

            // Update reads prizePoolRanges[i] for every entry of Ranges, so exactly three pairs
            // are required.
            if (this.prizePoolRanges == null || prizePoolRanges.Count != 3)
            {
                throw new Exception("[Tournament] ctor. configuration.prizePoolRanges is not valid");
            }

            for (int i = 0; i < prizePoolRanges.Count; i++)
            {
                var prizePoolRange = this.prizePoolRanges[i];

                // Each pair must be [low, high] with low <= high, because Update passes them to
                // Lottery.RandomFromRange in that order.
                if (prizePoolRange == null || prizePoolRange.Count != 2 || prizePoolRange[0] > prizePoolRange[1])
                {
                    throw new Exception("[Tournament] ctor. configuration.prizePoolRanges is not valid");
                }
            }
        }

        /// <summary>
        /// Moves ended tournaments into results and starts new ones for the current cycle; it is
        /// called only from GetTournamentInfos.
        /// </summary>
        void Update(Int32 secondsTimeStamp)
        {
            Int32 second = secondsTimeStamp;
            // Example: start point 0, duration 3600 and pause 600 give a cycle of 4200. At 5000,
            // mod is 800, start 4200 and end 7800, so new items may start. At 8000, mod is 3800
            // and 8000 > 7800, so nothing starts until 8400. If both durations are zero, the
            // modulo throws DivideByZeroException.
            Int32 mod = (second - this.tournamentStartPoint) % (duration2StartTournament + durationTournament);
            Int32 startTournament = second - mod;
            Int32 endTournament = startTournament + durationTournament;

            Boolean checkNeedToStart = second > endTournament;
            if (tournamentItems.Count > 0)
            {
                TournamentItem firstTournamentItemData = tournamentItems[0];
                Int32 startTimeUtc = firstTournamentItemData.StartTimeUtc;
                Int32 durationSeconds = firstTournamentItemData.DurationSeconds;

                // Ended is judged from the first item only, since all items share its timing.
                Boolean checkEnded = (startTimeUtc + durationSeconds) < secondsTimeStamp;
                if (checkEnded)
                {
                    tournamentResultItems.Clear();

                    // Each item is advanced to now before its places are captured, so the snapshot
                    // reflects the mechanic at this second.
                    for (Int32 i = 0; i < tournamentItems.Count; i++)
                    {
                        firstTournamentItemData = tournamentItems[i];
                        firstTournamentItemData.Update(secondsTimeStamp);

                        // StartTimeUtc and DurationSeconds come from the first item; Rewards is
                        // the item's own list object, as its Update just computed it.
                        tournamentResultItems.Add(new TournamentResultItemData()
                        {
                            StartTimeUtc = startTimeUtc,
                            DurationSeconds = durationSeconds,
                            RangeFrom = firstTournamentItemData.RangeFrom,
                            RangeTo = firstTournamentItemData.RangeTo,
                            Rewards = firstTournamentItemData.Rewards,
                            Places = firstTournamentItemData.Mechanic.GetAllPlaces(),
                        });
                    }

                    // Emptying the list lets the block below refill it in the same call when the
                    // new cycle's play window is open.
                    tournamentItems.Clear();
                }
            }
            // New tournaments start only inside the play window and only when none are running, so
            // repeated calls in one window create them once.
            if (!checkNeedToStart && tournamentItems.Count == 0)
            {
                for (Int32 i = 0; i < Tournament.Ranges.Count; i++)
                {
                    var range = Tournament.Ranges[i];
                    var prizePoolRange = this.prizePoolRanges[i];

                    System.Int32 prizePool = Lottery.RandomFromRange(prizePoolRange[0], prizePoolRange[1]);

                    // The start passed is the cycle start, not now, so a tournament created late
                    // in the window is already partly elapsed.
                    TournamentItem tournamentItem = TournamentItem.Create(startTournament,
                                                                            durationTournament,
                                                                            range.Item1,
                                                                            range.Item2,
                                                                            settingsProbabilities,
                                                                            restrictionProbabilities,
                                                                            prizePool,
                                                                            placeCoefficients);
                    tournamentItem.SetPlayerActiveState(true);

                    tournamentItems.Add(tournamentItem);
                }
            }
        }

        /// <summary>
        /// Probes each range with a bet of RangeFrom + 1, i.e. 1, 502 and 5002, each inside its own
        /// range.
        /// </summary>
        public List<TournamentInfos> GetTournamentInfos(Int32 secondsTimeStamp)
        {
            Update(secondsTimeStamp);

            List<TournamentInfos> result = new List<TournamentInfos>();
            for (Int32 i = 0; i < Tournament.Ranges.Count; i++)
            {
                Tuple<Int32, Int32> range = Tournament.Ranges[i];
                result.Add(GetTournamentInfo(range.Item1 + 1, secondsTimeStamp));
            }
            return result;
        }

        /// <summary>
        /// For the range holding bet, fills the range bounds, the next start time, the running
        /// tournament as Active and the last result as Ended.
        /// </summary>
        TournamentInfos GetTournamentInfo(Int32 bet, Int32 secondsTimeStamp)
        {
            TournamentInfos tournamentInfos = new TournamentInfos();

            for (Int32 i = 0; i < Tournament.Ranges.Count; i++)
            {
                Tuple<Int32, Int32> range = Tournament.Ranges[i];
                // There is no break, but the ranges do not overlap, so at most one matches; with
                // no match RangeFrom and RangeTo are left unset.
                if (bet >= range.Item1 && bet <= range.Item2)
                {
                    tournamentInfos.RangeFrom = range.Item1;
                    tournamentInfos.RangeTo = range.Item2;
                }
            }

            Int32 second = secondsTimeStamp;
            Int32 mod = (second - this.tournamentStartPoint) % (duration2StartTournament + durationTournament);
            Int32 startTournament = second - mod;
            Int32 endTournament = startTournament + durationTournament;
            // The next start is the current cycle start plus one full cycle; in the Update
            // example, 4200 + 4200 = 8400.
            Int32 startNewTournament = endTournament + duration2StartTournament;
            
            tournamentInfos.NextStartTimeUtc = startNewTournament;

            for (Int32 i = 0; i < tournamentItems.Count; i++)
            {
                TournamentItem item = tournamentItems[i];

                // Only the first matching running item is used.
                if (item.IsMatchBet(bet))
                {
                    //  Active tournament
                    item.Update(secondsTimeStamp);

                    TournamentInfo tournamentInfo = new TournamentInfo();

                    tournamentInfo.StartTimeUtc = item.StartTimeUtc;
                    tournamentInfo.DurationSeconds = item.DurationSeconds;
                    tournamentInfo.Rewards = item.Rewards;
                    tournamentInfo.RangeFrom = item.RangeFrom;
                    tournamentInfo.RangeTo = item.RangeTo;

                    tournamentInfo.PlayerWith2Neighborhood = item.GetPlayerWith2Neighborhood();
                    // Top size follows Rewards.Count, which CalcRewards limits to positive
                    // rewards, so fewer places are shown while the prize is small.
                    tournamentInfo.Top = item.GetTop(item.Rewards.Count);

                    tournamentInfos.Active = tournamentInfo;

                    break;
                }
            }

            for (Int32 i = 0; i < tournamentResultItems.Count; i++)
            {
                TournamentResultItemData item = tournamentResultItems[i];

                // Results are matched by their stored range, so a bet finds the snapshot of its
                // own range.
                if (bet >= item.RangeFrom && bet <= item.RangeTo)
                {
                    TournamentInfo tournamentInfo = new TournamentInfo();

                    tournamentInfo.StartTimeUtc = item.StartTimeUtc;
                    tournamentInfo.DurationSeconds = item.DurationSeconds;
                    tournamentInfo.Rewards = item.Rewards;
                    tournamentInfo.RangeFrom = item.RangeFrom;
                    tournamentInfo.RangeTo = item.RangeTo;

                    // This throws when the result has no place with the player key, and the
                    // exception propagates out of GetTournamentInfos.
                    tournamentInfo.PlayerWith2Neighborhood = item.GetPlayerWith2Neighborhood();
                    tournamentInfo.Top = item.GetTop(item.Rewards.Count);

                    tournamentInfos.Ended = tournamentInfo;

                    break;
                }
            }

            // With neither a running nor a finished tournament, a placeholder with zero rewards
            // and empty lists becomes Ended, so at least one of the two is always set.
            if (tournamentInfos.Active == null && tournamentInfos.Ended == null)
            {
                tournamentInfos.Ended = new TournamentInfo
                {
                    DurationSeconds = durationTournament,
                    PlayerWith2Neighborhood = new List<TournamentPlace>(),
                    RangeFrom = tournamentInfos.RangeFrom,
                    RangeTo = tournamentInfos.RangeTo,
                    Rewards = new List<Int32>() { 0, 0, 0 },
                    StartTimeUtc = 0,
                    Top = new List<TournamentPlace>()
                };
            }
            return tournamentInfos;
        }

        /// <summary>
        /// Returns false when no running item holds bet, or when that item rejects the time.
        /// </summary>
        public Boolean PlayerAddReward(Int32 bet, Int32 reward, Int64 millseconsTimeStamp)
        {
            for (Int32 i = 0; i < tournamentItems.Count; i++)
            {
                TournamentItem item = tournamentItems[i];

                if (item.IsMatchBet(bet))
                {
                    Boolean result = item.AddPlayerReward(reward, millseconsTimeStamp);
                    if (result)
                    {
                        // Only accepted spins move this stamp, and that is what makes Save write.
                        lastUserSpinMillseconsTimeStamp = millseconsTimeStamp;
                    }
                    return result;
                }
            }

            return false;
        }

        public void Destory()
        {
        }

        /// <summary>
        /// Without a newer accepted spin, returns true and writes nothing. Example: saved at 1000
        /// and spin at 1500, so it writes and records 1500; a second call returns true at once.
        /// </summary>
        public Boolean Save()
        {
            if (lastSaveMillseconsTimeStamp < lastUserSpinMillseconsTimeStamp)
            {
                lastSaveMillseconsTimeStamp = lastUserSpinMillseconsTimeStamp;
                return SaveToLocalStorage();
            }

            return true;
        }

        /// <summary>
        /// Converts each running item to its saved form, adds the result snapshots as they are,
        /// then stores the JSON; any exception is logged and reported as false.
        /// </summary>
        Boolean SaveToLocalStorage()
        {
            try
            {
                TournamentData data = new TournamentData();
                data.TournamentItems = new List<TournamentItemData>();
                data.TournamentResultItems = new List<TournamentResultItemData>();

                for (Int32 i = 0; i < this.tournamentItems.Count; i++)
                {
                    data.TournamentItems.Add(this.tournamentItems[i].GetTournamentItemData());
                }

                for (Int32 i = 0; i < this.tournamentResultItems.Count; i++)
                {
                    data.TournamentResultItems.Add(this.tournamentResultItems[i]);
                }

                SaveTournament(data);

                return true;
            }
            catch (Exception e)
            {
                TeldaRen.LLogger.Current.Error(e, "[Tournament] SaveToLocalStorage");
                return false;
            }
        }

        /// <summary>
        /// Appends to the lists the constructor just created; returns false when nothing is stored
        /// or anything throws, and the constructor then empties both lists.
        /// </summary>
        Boolean LoadFromLocalStorage()
        {
            try
            {
                TournamentData data = LoadTournament();

                if (data == null)
                    return false;

                if (data.TournamentItems != null)
                {
                    for (Int32 i = 0; i < data.TournamentItems.Count; i++)
                    {
                        // Missing Players or RewardItems in the saved data throw here and are
                        // caught below.
                        var item = TournamentItem.FromTournamentItemData(data.TournamentItems[i]);
                        this.tournamentItems.Add(item);
                    }
                }

                if (data.TournamentResultItems != null)
                {
                    for (Int32 i = 0; i < data.TournamentResultItems.Count; i++)
                    {
                        this.tournamentResultItems.Add(data.TournamentResultItems[i]);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                TeldaRen.LLogger.Current.Error(e, "[Tournament] LoadFromLocalStorage");
                return false;
            }
        }
    }


    /// <summary>
    /// One tournament for one bet range: timing, prize pool and per-place rewards, plus a
    /// TournamentMechanic holding the player and bots. The private constructor is used only by
    /// Create and FromTournamentItemData, which both set Mechanic before returning.
    /// </summary>
    public class TournamentItem
    {
        /// <summary>
        /// Key under which the mechanic tracks the player; result places are searched for the same
        /// value.
        /// </summary>
        const String PlayerKey = "0";

        public TournamentMechanic Mechanic;

        TournamentItem(Int32 startTimeUtc, Int32 durationSeconds, Int32 rangeFrom, Int32 rangeTo, Int32 prizePool, List<Double> rewardsCoefficients)
        {
            this.StartTimeUtc = startTimeUtc;
            this.DurationSeconds = durationSeconds;
            this.RangeFrom = rangeFrom;
            this.RangeTo = rangeTo;

            this.PlaceCoefficients = rewardsCoefficients;

            this.PrizePool = prizePool;
        }

        public Int32 StartTimeUtc { get; private set; }

        public Int32 DurationSeconds { get; private set; }

        public Int32 RangeFrom { get; private set; }

        public Int32 RangeTo { get; private set; }

        public Int32 Reward1 { get; private set; }

        public Int32 Reward2 { get; private set; }

        public Int32 Reward3 { get; private set; }

        public List<Int32> Rewards { get; private set; }

        public Int32 PrizePool { get; private set; }

        public Double Place1Coefficient { get; private set; }

        public Double Place2Coefficient { get; private set; }

        public Double Place3Coefficient { get; private set; }

        /// <summary>
        /// Shares of the current prize by place; CalcRewards multiplies each share by the prize.
        /// </summary>
        public List<Double> PlaceCoefficients { get; private set; }

        /// <summary>
        /// Rewards keeps only the shares that truncate to more than zero. With shares 0.5, 0.3 and
        /// 0.2, a prize of 10 gives [5, 3, 2], while a prize of 4 gives 2, 1 and 0, so Rewards is
        /// [2, 1].
        /// </summary>
        void CalcRewards(Int32 rewardSum)
        {
            var coefficient1 = this.Place1Coefficient;
            var coefficient2 = this.Place2Coefficient;
            var coefficient3 = this.Place3Coefficient;

            this.Reward3 = (Int32)(rewardSum * coefficient3);
            this.Reward2 = (Int32)(rewardSum * coefficient2);
            this.Reward1 = (Int32)(rewardSum * coefficient1);

            this.Rewards = new List<Int32>();

            // With null PlaceCoefficients, Rewards stays an empty list.
            if (PlaceCoefficients != null)
            {
                foreach (var placeCoefficient in PlaceCoefficients)
                {
                    var reward = (Int32)(rewardSum * placeCoefficient);

                    if (reward > 0)
                    {
                        Rewards.Add(reward);
                    }
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public Boolean IsMatchBet(Int32 bet)
        {
            return bet >= RangeFrom && bet <= RangeTo;
        }

        /// <summary>
        /// Recomputes the current prize as the elapsed share of PrizePool and advances the mechanic
        /// to the elapsed seconds.
        /// </summary>
        public void Update(Int32 seconsTimeStamp)
        {
            Int32 seconds = seconsTimeStamp - StartTimeUtc;
            Int32 discretization = 3;
            // Elapsed time for the prize is rounded down to a multiple of 3, so the prize moves in
            // 3-second steps; the mechanic still gets the exact seconds. Example: duration 3600,
            // pool 1800 and elapsed 1000 give 999, coefficient 0.2775 and prize 499.
            Int32 _seconds = discretization * (seconds / discretization);
            Double coefficient = (Double)_seconds / (Double)(DurationSeconds);

            this.Mechanic.UpdateStateToTime(seconds);

            // The coefficient is not clamped, so a time past the end gives a prize above
            // PrizePool.
            Int32 reward = (Int32)(coefficient * PrizePool);

            CalcRewards(reward);

        }

        public List<TournamentPlace> GetTop(Int32 count)
        {
            return this.Mechanic.GetTop(count);
        }

        public List<TournamentPlace> GetPlayerWith2Neighborhood()
        {
            return this.Mechanic.GetPlayerWith2Neighborhood();
        }

        /// <summary>
        /// Accepts a reward only strictly inside the tournament, counted in whole seconds from its
        /// start, and marks the player active before recording it.
        /// </summary>
        public Boolean AddPlayerReward(Int32 reward, Int64 millseconsTimeStamp)
        {
            Int32 seconds = ((Int32)(millseconsTimeStamp / 1000)) - StartTimeUtc;
            // Example: start 1000, duration 3600 and stamp 1500000 ms give 500 seconds, which is
            // accepted; second 0 and second 3600 are both rejected.
            if (seconds > 0 && seconds < DurationSeconds)
            {
                Mechanic.SetActive(TournamentItem.PlayerKey, true);
                Mechanic.AddPlayerReward(reward, seconds);

                return true;
            }

            return false;
        }

        public void SetPlayerActiveState(Boolean isActive)
        {
            Mechanic.SetActive(TournamentItem.PlayerKey, isActive);
        }

        /// <summary>
        /// Draws a restriction, keeps the settings whose bet fits the range, draws 99 histos from
        /// them, then creates the mechanic over the tournament's duration.
        /// </summary>
        public static TournamentItem Create(Int32 startTimeUtc, 
                                            Int32 durationSeconds,
                                            Int32 rangeFrom, 
                                            Int32 rangeTo, 
                                            List<Tuple<Double, Int32, List<Tuple<Int32, Double>>, Int32>> settingsProbabilities, 
                                            List<Tuple<Int32, Double, Double>> restrictionProbabilities,
                                            Int32 prizePool,
                                            List<Double> placeCoefficients)
        {
            TournamentItem item = new TournamentItem(startTimeUtc,
                                                    durationSeconds,
                                                    rangeFrom,
                                                    rangeTo,
                                                    prizePool,
                                                    placeCoefficients);

            Int32 maxRange = durationSeconds;
            // Item2 (the probability) is passed as the selector, and Item1 (the restriction) is
            // kept.
            Int32 restriction = Lottery.Random<Tuple<Int32, Double, Double>>(restrictionProbabilities,
                                        (tuple) => { return tuple.Item2; }).Item1;

            List<Tuple<Double, Int32, List<Tuple<Int32, Double>>>> settingsData = 
                new List<Tuple<Double, Int32, List<Tuple<Int32, Double>>>>();

            for (int i = 0; i < settingsProbabilities.Count; i++)
            {
                var settingsProbabilitie = settingsProbabilities[i];
                var bet = settingsProbabilitie.Item4;

                // Bet is dropped once filtering is done.
                if (bet >= rangeFrom && bet <= rangeTo)
                {
                    settingsData.Add(
                        new Tuple<double, int, List<Tuple<int, double>>>(settingsProbabilitie.Item1,
                            settingsProbabilitie.Item2, settingsProbabilitie.Item3));
                }
            }

            Dictionary<String, HistoMap> histos = new Dictionary<String, HistoMap>();
            // When no setting fits the range, histos stays empty and the mechanic is created
            // without any.
            if (settingsData.Count > 0)
            {
                for (Int32 i = 0; i < 99; i++)
                {
                    // Keys such as "0-500-7" differ by i, so Add never meets a duplicate.
                    String key = String.Format("{0}-{1}-{2}", rangeFrom, rangeTo, i);

                    // Each of the 99 draws picks a setting independently, passing Item1 (its
                    // probability) as the selector.
                    Tuple<Double, Int32, List<Tuple<Int32, Double>>> settings = 
                        Lottery.Random<Tuple<Double, Int32, List<Tuple<Int32, Double>>>>(settingsData,
                                                                        (tuple) => { return tuple.Item1; });

                    Int32 spins = settings.Item2;
                    List<Tuple<Int32, Double>> rewardProbabilities = settings.Item3;

                    // The drawn setting's spins and reward probabilities go to GenerateHistoMap
                    // with the duration as maxRange.
                    HistoMap histoMap = TournamentMechanic.GenerateHistoMap(spins, rewardProbabilities, maxRange, 1);

                    histos.Add(key, histoMap);
                }
            }

            

            // The player key is passed separately, and histos from Create holds no entry under it.
            item.Mechanic = new TournamentMechanic(maxRange, restriction, histos, TournamentItem.PlayerKey);

            return item;
        }

        /// <summary>
        /// Snapshot for saving: the scalar fields, the mechanic's restriction, and one PlayerData
        /// per participant with its HistoMap items copied as T and D. Rewards is not stored, so a
        /// restored item has no Rewards until Update runs; PlaceCoefficients is the same list
        /// object.
        /// </summary>
        public TournamentItemData GetTournamentItemData()
        {
            TournamentItemData tournamentItemData = new TournamentItemData()
            {
                StartTimeUtc = StartTimeUtc,
                DurationSeconds = DurationSeconds,
                RangeFrom = RangeFrom,
                RangeTo = RangeTo,

                Reward1 = Reward1,
                Reward2 = Reward2,
                Reward3 = Reward3,

                PrizePool = PrizePool,

                Place1Coefficient = Place1Coefficient,
                Place2Coefficient = Place2Coefficient,
                Place3Coefficient = Place3Coefficient,
                PlaceCoefficients = PlaceCoefficients,

                Restriction = Mechanic.Restriction,

                Players = new List<TournamentItemData.PlayerData>()
            };

            List<TournamentItemData.PlayerData> players = tournamentItemData.Players;

            {
                TournamentMechanic.Bot bot = this.Mechanic.Player;

                List<TournamentItemData.RewardItemData> rewardItemDatas = new List<TournamentItemData.RewardItemData>();

                players.Add(new TournamentItemData.PlayerData
                {
                    Active = bot.Active,
                    Key = bot.Key,
                    RewardItems = rewardItemDatas
                });

                foreach (HistoMap.Item item in bot.HistoMap.Items)
                {
                    rewardItemDatas.Add(new TournamentItemData.RewardItemData()
                    {
                        T = item.T,
                        D = item.D,
                    });
                }
            }

            // Bots follow the player in the same shape, and FromTournamentItemData keys each one
            // by its Key.
            foreach (TournamentMechanic.Bot bot in this.Mechanic.Bots)
            {
                List<TournamentItemData.RewardItemData> rewardItemDatas = new List<TournamentItemData.RewardItemData>();

                players.Add(new TournamentItemData.PlayerData
                {
                    Active = bot.Active,
                    Key = bot.Key,
                    RewardItems = rewardItemDatas
                });

                foreach (HistoMap.Item item in bot.HistoMap.Items)
                {
                    rewardItemDatas.Add(new TournamentItemData.RewardItemData()
                    {
                        T = item.T,
                        D = item.D,
                    });
                }
            }

            return tournamentItemData;

        }

        /// <summary>
        /// Replays each player's entries into a HistoMap keyed by that player's Key, including the
        /// player's own "0", and reuses the saved restriction instead of drawing a new one.
        /// </summary>
        public static TournamentItem FromTournamentItemData(TournamentItemData tournamentItemData)
        {
            // Place coefficients come from the saved list, so restored rewards depend on what
            // the data holds.
            TournamentItem tournamentItem = new TournamentItem(tournamentItemData.StartTimeUtc, 
                                                        tournamentItemData.DurationSeconds, 
                                                        tournamentItemData.RangeFrom,
                                                        tournamentItemData.RangeTo, 
                                                        tournamentItemData.PrizePool, 
                                                        tournamentItemData.PlaceCoefficients);

            Dictionary<String, HistoMap> histos = new Dictionary<String, HistoMap>();

            List<TournamentItemData.PlayerData> players = tournamentItemData.Players;
            for (Int32 i = 0; i < players.Count; i++)
            {
                var playerData = players[i];

                HistoMap histoMap = new HistoMap();

                for (Int32 j = 0; j < playerData.RewardItems.Count; j++)
                {
                    TournamentItemData.RewardItemData rewardItemData = playerData.RewardItems[j];

                    histoMap.Add(rewardItemData.T, rewardItemData.D);
                }

                // Dictionary.Add throws on a duplicate Key; LoadFromLocalStorage catches that and
                // the whole load is discarded.
                histos.Add(playerData.Key, histoMap);
            }

            // The saved duration is used as the mechanic's range, matching maxRange in Create.
            tournamentItem.Mechanic = new TournamentMechanic(tournamentItemData.DurationSeconds,
                                                        tournamentItemData.Restriction,
                                                        histos,
                                                        TournamentItem.PlayerKey);

            return tournamentItem;
        }
    }

}
