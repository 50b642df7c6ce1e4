/*
 * Checks a parsed game configuration and a per-bingo-room configuration against fixed tables of
 * allowed names, and collects every problem found instead of stopping at the first one.
 * ValidateGlobal and ValidateBingo are the two entry points. Each runs many small checks through
 * shared list helpers, wraps each result in a path segment such as ".ChestConfig" or "[VALUE]",
 * and adds the results to one list of ValItem. ValidateChestConfig, ValidateTreasureChestSteps and
 * ValidateRewardItem are used from both entry points, so a change to them affects both. The
 * allowed-value tables are read-only fields, so the checks need no call order between the two
 * entry points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.ApiModels.Data;
using Context.AdditionalValueByLevel;
using Context.AdditionalValueByRounds;
using Context.BingFullControl;
using Context.BonusSpots;
using Context.BoostersByGoldenBag;
using Context.BoostersByPackageLottery;
using Context.BoostersByTreasureChest;
using Context.BoostersSpawnHit;
using Context.Boosters;
using Context.BuyCardOptions;
using Context.CardPayout;
using Context.CardResult;
using Context.CardWinPosition;
using Context.Collections;
using Context.ImproveWinPositionWithBooster;
using Context.RewardByLevel;
using Context.TreasureChest;
using Context.TreasureChestTypeByPosition;
using TalreBex;

namespace Assets.Scripts.Validator
{
    /// <summary>
    /// Holds the allowed-name tables used by both entry points. The instance keeps no state between
    /// calls, so the same object can validate the global configuration and any number of bingo
    /// configurations in any order.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Bonus names that may appear in Bonuses. ValidateBonuses checks each entry's Name against
        /// this list, and also passes the list to the HasSet check.
        /// </summary>
        private readonly List<string> bonusNames = new List<string>
        {
            "facebook", "rateUs"
        };

        /// <summary>
        /// Booster names accepted by the booster lotteries, BoostersConfig, package lottery values
        /// and BoostersSpawnConfigLottery. Editing this list changes what every one of those
        /// sections accepts.
        /// </summary>
        private readonly List<string> boosterNames = new List<string>
        {
            "free_spot_booster", "extra_coins_booster", "golden_bag_booster", "double_free_spot_booster",
            "double_xp_booster", "instant_booster", "collection_booster", "anti_cooldown_booster",
            "bomb_booster", 
        };

        /// <summary>
        /// Qualities allowed for booster_quality in BoostersConfig.
        /// </summary>
        private readonly List<string> boosterQualities = new List<string>
        {
            "common_quality_booster", "rare_quality_booster", "unique_quality_booster",
        };

        /// <summary>
        /// Qualities allowed for collection_quality in CollectionsSpawnProbability.
        /// </summary>
        private readonly List<string> collectionQualities = new List<string>
        {
            "common_quality_collection", "rare_quality_collection", "unique_quality_collection",
        };

        /// <summary>
        /// Chest type names. They are checked against ChestTypeConfig, the ChestTypes keys, the
        /// reward chest types by level, the ChestTypeLottery type keys and the FullControl chest
        /// results.
        /// </summary>
        private readonly List<string> treasureChestTypes = new List<string>
        {
            "wooden", "bronze", "silver", "gold", "rainbow",
        };
        
        /// <summary>
        /// Treasure chest step names. They serve as keys of every step dictionary and as the string
        /// entries of each ChestTypeConfig reward list.
        /// </summary>
        private readonly List<string> treasureChestStepNames = new List<string>
        {
            "bingo_credits", "coins", "boosters", "collections",
        };
        
        /// <summary>
        /// Keys allowed in BoostersByPackageLottery: a "default" entry plus one per booster
        /// quality.
        /// </summary>
        private readonly List<string> boostersByPackageLotteryKeys = new List<string>
        {
            "default", "common_quality_booster", "rare_quality_booster", "unique_quality_booster",
        };

        /// <summary>
        /// Reward keys allowed in the FullControl treasure chest result rewards. This is the union
        /// of the step names' reward types.
        /// </summary>
        private readonly List<string> treasureChestRewardTypes = new List<string>
        {
            "bingo_credits", "coins", "common_quality_booster", "rare_quality_booster",
            "unique_quality_booster", "common_quality_collection", "rare_quality_collection",
            "unique_quality_collection",
        };
        
        /// <summary>
        /// Maps each step name to the reward types that step may give. ValidateTreasureChestSteps
        /// uses it, so a "boosters" step may only give booster qualities and never coins. Its keys
        /// must stay in line with treasureChestStepNames, because a step key missing here has its
        /// rewards skipped.
        /// </summary>
        private readonly Dictionary<string, List<string>> treasureChestRewardTypesByStepName = new Dictionary<string, List<string>>
        {
            {
                "bingo_credits", new List<string>
                {
                    "bingo_credits",
                }
            },
            {
                "coins", new List<string>
                {
                    "coins",
                }
            },
            {
                "boosters", new List<string>
                {
                    "common_quality_booster", "rare_quality_booster", "unique_quality_booster",
                }
            },
            {
                "collections", new List<string>
                {
                    "common_quality_collection", "rare_quality_collection", "unique_quality_collection",
                }
            },
        };
        
        /// <summary>
        /// Card result kinds. The same twelve strings are used for CardResultLottery kinds and for
        /// FullControl card results.
        /// </summary>
        private readonly List<string> cardResultLotteryKinds = new List<string>
        {
            "lose_far", "lose_close", "lose_almost", "win", "win_win_free_spot_booster",
            "win_win_double_free_spot_booster", "win_win_instant_booster", "win_win_bomb_booster",
            "lose_win_free_spot_booster", "lose_win_double_free_spot_booster", "lose_win_instant_booster",
            "lose_win_bomb_booster",
        };
#region ActiveTesting
        /// <summary>
        /// Kinds allowed in ImproveWinPositionWthBoosterLottery.
        /// </summary>
        private readonly List<string> improveWinPositionWthBoosterLotteryKinds = new List<string>
        {
            "lot_improve", "little_improve", "no_improve",
        };
        /// <summary>
        /// Booster names allowed as keys of each ImproveWinPositionWthBoosterLottery item's
        /// boosters dictionary. This is a subset of boosterNames.
        /// </summary>
        private readonly List<string> improveWinPositionWthBoosterBoosters = new List<string>
        {
            "free_spot_booster", "double_free_spot_booster", "bomb_booster", "instant_booster",
        };
#endregion
        
        /// <summary>
        /// Spot names. They are checked against SpotSpawnProbabilities and used as the keys of
        /// SpotRewardsLottery.
        /// </summary>
        private readonly List<string> spotSpawnNames = new List<string>
        {
            "golden_bag_spot", "xp_spot", "coins_spot",
        };
        
        private readonly List<string> spotRewardTypes = new List<string>
        {
            "coins", "bingo_credits", "common_quality_booster",
            "rare_quality_booster", "unique_quality_booster",
        };
        
        /// <summary>
        /// Reward types allowed per spot, used for the SpotRewardsLottery values. Only
        /// golden_bag_spot allows more than one type. Its keys must match spotSpawnNames, or that
        /// spot's rewards are skipped.
        /// </summary>
        private readonly Dictionary<string, List<string>> spotRewardTypesBySpawnNames = new Dictionary<string, List<string>>
        {
            {
                "golden_bag_spot", new List<string>
                {
                    "coins", "bingo_credits", "xp", "common_quality_booster",
                    "rare_quality_booster", "unique_quality_booster",
                }
            },
            {
                "xp_spot", new List<string>
                {
                    "xp",
                }
            },
            {
                "coins_spot", new List<string>
                {
                    "coins",
                }
            },
        };
        #region GlobalValidation
        /// <summary>
        /// Validates the whole global configuration and returns all findings with
        /// "GameConfiguration" appended as the outermost context. Each section's findings first get
        /// their own field path, so a nested finding carries the full path down to the failing
        /// field.
        /// </summary>
        public List<ValItem> ValidateGlobal(GameConfigurationData global)
        {
            var res = new List<ValItem>();

            // The null check on the root is recorded first; the sections below then read its
            // members.
            global.ValidateNotNull().AppentdTo(res);
            global.AdditionalValueByLevel.ValidateList().AppendContext(".AdditionalValueByLevel").AppentdTo(res);
            global.AdditionalValueByRounds.ValidateList().AppendContext(".AdditionalValueByRounds").AppentdTo(res);
            
            ValidateLevelsConfigurations(global.LevelsConfigurations).AppendContext(".LevelsConfigurations").AppentdTo(res);
            
            ValidateBonuses(global.Bonuses).AppendContext(".Bonuses").AppentdTo(res);
            
            ValidateBingoLobby(global.BingoLobby).AppendContext(".BingoLobby").AppentdTo(res);
            
            ValidatePopupConfiguration(global.Popups).AppendContext(".Popups").AppentdTo(res);
            
            ValidateRewardByLevel(global.RewardByLevel).AppendContext(".RewardByLevel").AppentdTo(res);
            
            ValidateBoostersConfig(global.BoostersConfig).AppendContext(".BoostersConfig").AppentdTo(res);
            
            global.BoostersByTreasureChestLottery.ValidateList()
                .AppendContext(".BoostersByTreasureChestLottery").AppentdTo(res);

            // Every booster_name in the treasure chest booster lottery must be a known booster.
            // The list itself is checked separately above.
            global.BoostersByTreasureChestLottery
                .ValidateListFieldOneOfSet("booster_name", this.boosterNames, t => t.booster_name)
                .AppendContext(".BoostersByTreasureChestLottery").AppentdTo(res);
            
            global.BoostersByGoldenBagLottery.ValidateList()
                .AppendContext(".BoostersByGoldenBagLottery").AppentdTo(res);
            
            global.BoostersByGoldenBagLottery
                .ValidateListFieldOneOfSet("booster_name", this.boosterNames, t => t.booster_name)
                .AppendContext(".BoostersByGoldenBagLottery").AppentdTo(res);
			
            global.BoostersByPackageLottery.ValidateList().AppendContext(".BoostersByPackageLottery").AppentdTo(res);
			
            // Package lottery keys are checked twice: each key must be allowed, and the keys are
            // also compared as a set against the allowed keys.
            global.BoostersByPackageLottery
                .ValidateListStringFieldOneOfSet("[KEY]", this.boostersByPackageLotteryKeys, t => t.Key)
                .AppendContext(".BoostersByPackageLottery").AppentdTo(res);
			
            global.BoostersByPackageLottery
                .ValidateListFieldHasSet("[KEY]", t => t.Key, boostersByPackageLotteryKeys, false)
                .AppendContext(".BoostersByPackageLottery").AppentdTo(res);
            
            // Each package lottery value is its own booster list. It is checked as a list, checked
            // for known booster names, and compared as a set against boosterNames. Findings get
            // "[VALUE]" inside the lambda, and ".BoostersByPackageLottery" is added outside it.
            global.BoostersByPackageLottery.ValidateListItem(true, kv =>
            {
                var subRes = new List<ValItem>();
                
                kv.Value.ValidateList()
                    .AppendContext("[VALUE]").AppentdTo(subRes);
            
                kv.Value
                    .ValidateListFieldOneOfSet("booster_name", this.boosterNames, t => t.booster_name)
                    .AppendContext("[VALUE]").AppentdTo(subRes);
            
                kv.Value
                    .ValidateListFieldHasSet("booster_name", t => t.booster_name, boosterNames, false)
                    .AppendContext("[VALUE]").AppentdTo(subRes);
                return subRes;
            }).AppendContext(".BoostersByPackageLottery").AppentdTo(res);
			
            ValidateChestConfig(global.ChestConfig).AppendContext(".ChestConfig").AppentdTo(res);
			
            // The root context is appended last, so it sits outside every path segment added by
            // the sections.
            return res.AppendContext("GameConfiguration");
        }

        /// <summary>
        /// Checks that levels form a strictly increasing ladder. It works on a copy sorted by
        /// Experience, so the caller's list order does not matter and is not changed. A null list
        /// becomes an empty copy, so null and empty are treated the same here.
        /// </summary>
        private List<ValItem> ValidateLevelsConfigurations(List<LevelConfigItem> levelsConfigurations)
        {
            var res = new List<ValItem>();
            var levelsConfigurationsSorted = new List<LevelConfigItem>();

            if (levelsConfigurations != null)
                levelsConfigurationsSorted.AddRange(levelsConfigurations);
            
            // Sorting first means the level rule below compares levels in experience order. For
            // example, entries {Level 1, Exp 0}, {Level 3, Exp 100}, {Level 2, Exp 200} stay in
            // that order, and index 2 is reported because level 2 is not greater than 3.
            levelsConfigurationsSorted.Sort((a, b) => a.Experience.CompareTo(b.Experience));
            
            levelsConfigurationsSorted.ValidateList().AppentdTo(res);

            if (levelsConfigurationsSorted.Count > 0)
            {
                for (var i = 0; i < levelsConfigurationsSorted.Count; i++)
                {
                    var prev = i > 0 ? levelsConfigurationsSorted[i - 1] : null;
                    var current = levelsConfigurationsSorted[i];

                    // Null entries are skipped here. An entry that follows a null one is not
                    // compared with anything, because its prev is null.
                    if (current == null) continue;
                    
                    if (current.Level < 1)
                        res.ErrF("[{0}].Level == {1} but expexted '>= 1'", i, current.Level);
                    
                    // The first entry must be level 1 or 2. Only when it is level 1 must its
                    // experience be 0; a first entry at level 2 may have any experience.
                    if (i == 0)
                    {
                        if (current.Level > 2)
                            res.ErrF("[0].Level == {0} but expexted '1 or 2'", current.Level);
                        else if (current.Level == 1 && current.Experience != 0)
                            res.ErrF("[0].Experience == {0} but expexted '0'", current.Experience);
                    }
                    else if (prev != null)
                    {
                        // Both experience and level must grow strictly. Two entries with equal
                        // experience are reported even though sorting put them side by side: with
                        // {Level 1, Exp 0}, {Level 2, Exp 100}, {Level 3, Exp 100}, index 2 fails
                        // the experience rule.
                        if (prev.Experience >= current.Experience)
                            res.ErrF("[{0}].Experience == {1} but expexted '> prev.Experience'",
                                i, current.Experience);
                        
                        if (prev.Level >= current.Level)
                            res.ErrF("[{0}].Level == {1} but expexted '> prev.Level'",
                                i, current.Level);
                    }
                }    
            }
            
            return res;
        }
        
        /// <summary>
        /// Checks bonuses. Names must be non-empty and from bonusNames, the names are compared as a
        /// set with bonusNames, and each bonus must have a non-null Reward.
        /// </summary>
        private List<ValItem> ValidateBonuses(List<BonusConfigItem> bonuses)
        {
            var result = new List<ValItem>();

            bonuses.ValidateList().AppentdTo(result);
            
            bonuses
                .ValidateListFieldOneOfSet("Name", this.bonusNames, t => t.Name).AppentdTo(result);

            bonuses
                .ValidateListField("Name", "not null and not empty", t => t.Name, (value) => !String.IsNullOrEmpty(value))
                .AppentdTo(result);

            bonuses.ValidateListFieldHasSet("Name", t => t.Name, bonusNames, true).AppentdTo(result);
            
            // ValidateRewardItem only checks for null, so this finds missing rewards and not their
            // contents.
            bonuses.ValidateListItem(true, (item) =>
                ValidateRewardItem(item.Reward)
                    .AppendContext(".Reward")).AppentdTo(result);

            return result;
        }
        
        /// <summary>
        /// Only the list itself is checked for the bingo lobby; its items are not looked into.
        /// </summary>
        private List<ValItem> ValidateBingoLobby(List<BingoLobbyConfigItem> bingoLobby)
        {
            var result = new List<ValItem>();

            bingoLobby.ValidateList().AppentdTo(result);

            return result;
        }
        
        /// <summary>
        /// Only the list itself is checked for popups; its items are not looked into.
        /// </summary>
        private List<ValItem> ValidatePopupConfiguration(List<PopupConfiguration> popups)
        {
            var result = new List<ValItem>();

            popups.ValidateList().AppentdTo(result);

            return result;
        }

        /// <summary>
        /// Checks BoostersConfig. booster_name and booster_quality must each be non-empty and from
        /// their tables. Both fields are also compared as sets, with true passed for names and
        /// false for qualities.
        /// </summary>
        private List<ValItem> ValidateBoostersConfig(List<BoostersConfigData> boostersConfig)
        {
            var result = new List<ValItem>();

            boostersConfig.ValidateList().AppentdTo(result);

            boostersConfig
                .ValidateListFieldOneOfSet("booster_name", this.boosterNames, t => t.booster_name).AppentdTo(result);

            boostersConfig
                .ValidateListField("booster_name", "not null and not empty", t => t.booster_name,
                    (value) => !String.IsNullOrEmpty(value)).AppentdTo(result);

            boostersConfig.ValidateListFieldHasSet("booster_name", t => t.booster_name, boosterNames, true)
                .AppentdTo(result);
            
            boostersConfig
                .ValidateListField("booster_quality", "not null and not empty", t => t.booster_quality,
                    (value) => !String.IsNullOrEmpty(value)).AppentdTo(result);
            
            boostersConfig
                .ValidateListFieldOneOfSet("booster_quality", this.boosterQualities, t => t.booster_quality)
                .AppentdTo(result);

            boostersConfig.ValidateListFieldHasSet("booster_quality", t => t.booster_quality,
                    boosterQualities, false).AppentdTo(result);
            
            return result;
        }

        /// <summary>
        /// Checks reward-by-level entries. Only the treasure_chest_type of each entry's rewards is
        /// looked at, and it must be a known chest type.
        /// </summary>
        private List<ValItem> ValidateRewardByLevel(List<RewardByLevelData> rewardByLevel)
        {
            var result = new List<ValItem>();
            
            rewardByLevel.ValidateList().AppentdTo(result);

            rewardByLevel.ValidateListItem(true, (item) =>
                {
                    // An entry with a null or empty reward list returns null instead of a list of
                    // findings, so that entry adds nothing.
                    if (item.reward == null || item.reward.Count == 0)
                        return null;
                    
                    return item.reward
                        .ValidateListFieldOneOfSet("treasure_chest_type", this.treasureChestTypes, it => it.treasure_chest_type)
                        .AppendContext(".reward");
                }).AppentdTo(result);
            
            return result;
        }
        
        /// <summary>
        /// Validates a chest configuration. It is shared by the global and per-bingo validation, so
        /// both use the same rules. If chestConfig is null, only the null finding is recorded and
        /// none of its members are read.
        /// </summary>
        private List<ValItem> ValidateChestConfig(ChestConfigData chestConfig)
        {
            var result = new List<ValItem>();

            chestConfig.ValidateNotNull().AppentdTo(result);

            if (chestConfig != null)
            {
                chestConfig.ChestTypeConfig.ValidateList().AppendContext(".ChestTypeConfig").AppentdTo(result);

                // Chest types in ChestTypeConfig must be known, and they are also compared as a
                // set with all chest types.
                chestConfig.ChestTypeConfig
                    .ValidateListFieldOneOfSet("chest_type", this.treasureChestTypes, item => item.chest_type)
                    .AppendContext(".ChestTypeConfig").AppentdTo(result);

                chestConfig.ChestTypeConfig
                    .ValidateListFieldHasSet("chest_type", item => item.chest_type, this.treasureChestTypes, true)
                    .AppendContext(".ChestTypeConfig").AppentdTo(result);

                chestConfig.ChestTypeConfig.ValidateListItem(true, (item) =>
                {
                    var subRes = new List<ValItem>();
                    
                    item.reward.ValidateList().AppendContext(".reward").AppentdTo(subRes);
        
                    // Each ChestTypeConfig reward is a list of plain strings. The selector returns
                    // the string itself and the field name is empty, so each entry must be a step
                    // name.
                    item.reward
                        .ValidateListFieldOneOfSet(String.Empty, this.treasureChestStepNames, it2 => it2)
                        .AppendContext(".reward").AppentdTo(subRes);
                    
                    return subRes;
                }).AppendContext(".ChestTypeConfig").AppentdTo(result);
                
                // ChestRewardsLottery is a single step dictionary. ChestTypes holds one step
                // dictionary per chest type, and each of those gets the same step checks.
                ValidateTreasureChestSteps(chestConfig.ChestRewardsLottery).AppendContext(".ChestRewardsLottery").AppentdTo(result);
                
                chestConfig.ChestTypes.ValidateList().AppendContext(".ChestTypes").AppentdTo(result);
                
                chestConfig.ChestTypes
                    .ValidateListStringFieldOneOfSet("[KEY]", this.treasureChestTypes, kv => kv.Key).AppendContext(".ChestTypes")
                    .AppentdTo(result);
                
                chestConfig.ChestTypes.ValidateListItem(true, (kv) =>
                {
                    var subRes = new List<ValItem>();
                    
                    ValidateTreasureChestSteps(kv.Value).AppendContext("[VALUE]").AppentdTo(subRes);

                    return subRes;
                }).AppendContext(".ChestTypes").AppentdTo(result);
            }
            
            return result;
        }

        /// <summary>
        /// Validates a dictionary from step name to reward steps. Keys must be step names, and each
        /// step's rewards may only use the types that treasureChestRewardTypesByStepName allows for
        /// that key. For example, a "coins" step whose reward has type "bingo_credits" is reported,
        /// because "coins" allows only "coins".
        /// </summary>
        private List<ValItem> ValidateTreasureChestSteps(Dictionary<string, List<TreasureChestRewardStepData>> steps)
        {
            var result = new List<ValItem>();

            steps.ValidateList().AppentdTo(result);

            steps
                .ValidateListStringFieldOneOfSet("[KEY]", this.treasureChestStepNames, kv => kv.Key).AppentdTo(result);
            steps.ValidateListItem(true, kv =>
            {
                var res = new List<ValItem>();
                kv.Value.ValidateList().AppendContext("[VALUE]").AppentdTo(res);
                // A key that is not one of the step names is reported by the key check above, and
                // its rewards are not checked.
                List<string> stepRewardTypes;
                if (!this.treasureChestRewardTypesByStepName.TryGetValue(kv.Key, out stepRewardTypes))
                    return res;

                // stepRewardTypes is chosen per key, so the same reward type can be valid under
                // one step and rejected under another.
                kv.Value.ValidateListItem(true, (item) =>
                {
                    var subRes = new List<ValItem>();
                    
                    item.reward.ValidateList().AppendContext(".reward").AppentdTo(subRes);
        
                    item.reward
                        .ValidateListFieldOneOfSet("type", stepRewardTypes, it => it.type)
                        .AppendContext(".reward").AppentdTo(subRes);
                    
                    return subRes;
                }).AppendContext("[VALUE]").AppentdTo(res);
                return res;
            }).AppentdTo(result);

            return result;
        }
        
        /// <summary>
        /// Reports a single finding when the reward is null and nothing otherwise. The message
        /// starts with " == null" so that it follows the field path the caller appends.
        /// </summary>
        private List<ValItem> ValidateRewardItem(RewardItem rewardItem)
        {
            var result = new List<ValItem>();
            
            if (rewardItem == null)
                result.Err(" == null but expexted 'not null'");

            return result;
        }
        #endregion

        /// <summary>
        /// Validates one bingo configuration and wraps all findings in "BingoConfiguration[alias]".
        /// The global configuration is not read beyond a null test: when it is null, nothing is
        /// checked and an empty list comes back.
        /// </summary>
        public List<ValItem> ValidateBingo(BingoConfigurationData bingo, GameConfigurationData global,
            string alias)
        {
            var result = new List<ValItem>();

            if (global == null)
                return result;

            bingo.ValidateNotNull().AppentdTo(result);

            bingo.Resources.ValidateList().AppendContext(".Resources").AppentdTo(result);

            bingo.BuyCardOptions.ValidateList().AppendContext(".BuyCardOptions").AppentdTo(result);
            
            // cards_count must equal the option's position plus one. Options [1, 2, 3] pass.
            // Options [1, 3] report index 1, and the expected text built from the index reads "2".
            bingo.BuyCardOptions
                .ValidateListField("cards_count", (item, value, index) => (index + 1).ToString(),
                    (item, index) => item.cards_count,
                    (item, value, index) => value == index + 1).AppendContext(".BuyCardOptions").AppentdTo(result);
            
            bingo.BuyCardOptions
                .ValidateListField("required_level", (item, value, index) => "greater zero",
                    (item, index) => item.required_level,
                    (item, value, index) => value > 0).AppendContext(".BuyCardOptions").AppentdTo(result);
            
            // A missing price is read as 0 credits, so an option without a price fails the
            // "greater zero" rule instead of being skipped.
            bingo.BuyCardOptions
                .ValidateListField("price.bingo_credits", (item, value, index) => "greater zero",
                    (item, index) => item.price == null ? 0 : item.price.bingo_credits,
                    (item, value, index) => value > 0).AppendContext(".BuyCardOptions").AppentdTo(result);
            
            bingo.CardResultLottery.ValidateList().AppendContext(".CardResultLottery").AppentdTo(result);
            
            bingo.CardResultLottery
                .ValidateListFieldOneOfSet("kind", this.cardResultLotteryKinds, item => item.kind)
                .AppendContext(".CardResultLottery").AppentdTo(result);
            
            // All card result kinds are compared as a set with CardResultLottery, on top of the
            // per-item kind check above.
            bingo.CardResultLottery
                .ValidateListFieldHasSet("kind", item => item.kind, this.cardResultLotteryKinds, true)
                .AppendContext(".CardResultLottery").AppentdTo(result);
            
            bingo.CardWinPositionLottery.ValidateList().AppendContext(".CardWinPositionLottery").AppentdTo(result);
            
            // The allowed positions come from Help.GenerateIntegers with 1 and the list's own
            // Count, not from a constant. The set therefore changes with the length of
            // CardWinPositionLottery.
            var fiveIntegersForCardWinPositionLottery =
                Help.GenerateIntegers(1, bingo.CardWinPositionLottery.Count);
            bingo.CardWinPositionLottery
                .ValidateListFieldOneOfSet("position", fiveIntegersForCardWinPositionLottery, item => item.position)
                .AppendContext(".CardWinPositionLottery").AppentdTo(result);
            
            bingo.CardWinPositionLottery
                .ValidateListFieldHasSet("position", item => item.position, fiveIntegersForCardWinPositionLottery, true)
                .AppendContext(".CardWinPositionLottery").AppentdTo(result);
            
            #region ActiveTesting
            bingo.ImproveWinPositionWthBoosterLottery.ValidateList()
                .AppendContext(".ImproveWinPositionWthBoosterLottery").AppentdTo(result);
            
            bingo.ImproveWinPositionWthBoosterLottery
                .ValidateListFieldOneOfSet("kind", this.improveWinPositionWthBoosterLotteryKinds, item => item.kind)
                .AppendContext(".ImproveWinPositionWthBoosterLottery").AppentdTo(result);
            
            bingo.ImproveWinPositionWthBoosterLottery
                .ValidateListFieldHasSet("kind", item => item.kind, improveWinPositionWthBoosterLotteryKinds, true)
                .AppendContext(".ImproveWinPositionWthBoosterLottery").AppentdTo(result);
            
            // Each item's boosters dictionary must use keys from
            // improveWinPositionWthBoosterBoosters, and its keys are compared as a set with that
            // list.
            bingo.ImproveWinPositionWthBoosterLottery.ValidateListItem(true, (item) =>
            {
                var res = new List<ValItem>();
                
                item.boosters.ValidateList().AppendContext(".boosters").AppentdTo(res);
        
                item.boosters
                    .ValidateListStringFieldOneOfSet("[KEY]", this.improveWinPositionWthBoosterBoosters, p => p.Key)
                    .AppendContext(".boosters").AppentdTo(res);

                item.boosters
                    .ValidateListFieldHasSet("[KEY]", p => p.Key, this.improveWinPositionWthBoosterBoosters, true)
                    .AppendContext(".boosters").AppentdTo(res);
                
                return res;
            }).AppendContext(".ImproveWinPositionWthBoosterLottery").AppentdTo(result);
            #endregion
            
            bingo.ChestTypeLottery.ValidateList().AppendContext(".ChestTypeLottery").AppentdTo(result);

            // As with the win positions, the allowed ChestTypeLottery positions come from this
            // list's own Count.
            var TenIntegersForChestTypeLottery = Help.GenerateIntegers(1, bingo.ChestTypeLottery.Count);
            bingo.ChestTypeLottery
                .ValidateListFieldOneOfSet("position", TenIntegersForChestTypeLottery, item => item.position)
                .AppendContext(".ChestTypeLottery").AppentdTo(result);
            
            bingo.ChestTypeLottery
                .ValidateListFieldHasSet("position", item => item.position, TenIntegersForChestTypeLottery, true)
                .AppendContext(".ChestTypeLottery").AppentdTo(result);

            // Each chest type lottery item maps chest types to values. Its keys must be chest
            // types and are compared as a set with all chest types.
            bingo.ChestTypeLottery.ValidateListItem(true, (item) =>
            {
                var subRes = new List<ValItem>();
                
                item.type.ValidateList().AppendContext(".type").AppentdTo(subRes);
        
                item.type
                    .ValidateListStringFieldOneOfSet("[KEY]", this.treasureChestTypes, p => p.Key)
                    .AppendContext(".type").AppentdTo(subRes);

                item.type
                    .ValidateListFieldHasSet("[KEY]", p => p.Key, this.treasureChestTypes, true)
                    .AppendContext(".type").AppentdTo(subRes);
                
                return subRes;
            }).AppendContext(".ChestTypeLottery").AppentdTo(result);
            
            bingo.ChestPayoutConfig.ValidateList().AppendContext(".ChestPayoutConfig").AppentdTo(result);

            // The allowed ChestPayoutConfig positions also come from its own Count, apart from
            // ChestTypeLottery, so the two lists may differ in length.
            var TenIntegersForChestPayoutConfig = Help.GenerateIntegers(1, bingo.ChestPayoutConfig.Count);
            bingo.ChestPayoutConfig
                .ValidateListFieldOneOfSet("position", TenIntegersForChestPayoutConfig, item => item.position)
                .AppendContext(".ChestPayoutConfig").AppentdTo(result);
            
            bingo.ChestPayoutConfig
                .ValidateListFieldHasSet("position", item => item.position, TenIntegersForChestPayoutConfig, true)
                .AppendContext(".ChestPayoutConfig").AppentdTo(result);

            // Only the list itself is checked for bonus spot amounts.
            bingo.BonusSpotAmountsLottery.ValidateList().AppendContext(".BonusSpotAmountsLottery").AppentdTo(result);

            bingo.BoostersSpawnConfigLottery.ValidateList().AppendContext(".BoostersSpawnConfigLottery").AppentdTo(result);

            bingo.BoostersSpawnConfigLottery
                .ValidateListFieldOneOfSet("booster_name", this.boosterNames, p => p.booster_name)
                .AppendContext(".BoostersSpawnConfigLottery").AppentdTo(result);

            bingo.BoostersSpawnConfigLottery
                .ValidateListFieldHasSet("booster_name", p => p.booster_name, this.boosterNames, true)
                .AppendContext(".BoostersSpawnConfigLottery").AppentdTo(result);

            // The spot sections below run only when SpotsConfig is present. A missing SpotsConfig
            // gives one finding and nothing more.
            bingo.SpotsConfig.ValidateNotNull().AppendContext(".SpotsConfig").AppentdTo(result);
                
            if (bingo.SpotsConfig != null)
            {
                bingo.SpotsConfig.SpotSpawnProbabilities.ValidateList()
                    .AppendContext(".SpotsConfig.SpotSpawnProbabilities").AppentdTo(result);

                bingo.SpotsConfig.SpotSpawnProbabilities
                    .ValidateListFieldOneOfSet("spot_name", this.spotSpawnNames, p => p.spot_name)
                    .AppendContext(".SpotsConfig.SpotSpawnProbabilities").AppentdTo(result);

                bingo.SpotsConfig.SpotSpawnProbabilities
                    .ValidateListFieldHasSet("spot_name", p => p.spot_name, this.spotSpawnNames, true)
                    .AppendContext(".SpotsConfig.SpotSpawnProbabilities").AppentdTo(result);
                
                
                
                bingo.SpotsConfig.SpotRewardsLottery.ValidateList().AppendContext(".SpotsConfig.SpotRewardsLottery")
                    .AppentdTo(result);
                
                // SpotRewardsLottery keys must be spot names and are compared as a set with all
                // spot names. The reward types are then limited per key below.
                bingo.SpotsConfig.SpotRewardsLottery
                    .ValidateListStringFieldOneOfSet("[KEY]", this.spotSpawnNames, p => p.Key)
                    .AppendContext(".SpotsConfig.SpotRewardsLottery").AppentdTo(result);
                
                bingo.SpotsConfig.SpotRewardsLottery
                    .ValidateListFieldHasSet("[KEY]", p => p.Key, this.spotSpawnNames, true)
                    .AppendContext(".SpotsConfig.SpotRewardsLottery").AppentdTo(result);
                
                bingo.SpotsConfig.SpotRewardsLottery.ValidateListItem(true, (kv) =>
                {
                    var res = new List<ValItem>();
                    kv.Value.ValidateList().AppendContext("[Value]").AppentdTo(res);
                    // A key outside spotSpawnNames is reported by the key check above, and its
                    // rewards are not checked.
                    List<string> rewardTypes;
                    if (!this.spotRewardTypesBySpawnNames.TryGetValue(kv.Key, out rewardTypes))
                        return res;
                    
                    // rewardTypes depends on the key. For example, an "xp_spot" reward of type
                    // "coins" is reported, while a "golden_bag_spot" reward of type "xp" passes.
                    kv.Value.ValidateListItem(true, (item) =>
                    {
                        var subRes = new List<ValItem>();
                    
                        item.reward.ValidateList().AppendContext(".reward").AppentdTo(subRes);
        
                        item.reward
                            .ValidateListFieldOneOfSet("type", rewardTypes, p => p.type)
                            .AppendContext(".reward").AppentdTo(subRes);
                        
                        return subRes;
                    }).AppendContext("[Value]").AppentdTo(res);
                    return res;
                }).AppendContext(".SpotsConfig.SpotRewardsLottery").AppentdTo(result);
            }

            // FullControl is checked only when both result lists are present and non-empty. If
            // either is missing or empty, the whole block is skipped and nothing is reported for
            // FullControl.
            if (bingo.FullControl != null
                && bingo.FullControl.CardResults != null
                && bingo.FullControl.TreasureChestResults != null
                && bingo.FullControl.CardResults.Count > 0
                && bingo.FullControl.TreasureChestResults.Count > 0)
            {
                bingo.FullControl.CardResults.ValidateList()
                    .AppendContext(".FullControl.CardResults").AppentdTo(result);

                // Forced card results use the same kinds as CardResultLottery.
                bingo.FullControl.CardResults
                    .ValidateListFieldOneOfSet("result", this.cardResultLotteryKinds, p => p.result)
                    .AppendContext(".FullControl.CardResults").AppentdTo(result);
                
                bingo.FullControl.TreasureChestResults.ValidateList()
                    .AppendContext(".FullControl.TreasureChestResults").AppentdTo(result);

                bingo.FullControl.TreasureChestResults
                    .ValidateListFieldOneOfSet("chest_type", this.treasureChestTypes, p => p.chest_type)
                    .AppendContext(".FullControl.TreasureChestResults").AppentdTo(result);
                
                // Each forced chest result's reward dictionary must be keyed by one of the reward
                // types in treasureChestRewardTypes.
                bingo.FullControl.TreasureChestResults.ValidateListItem(true, (item) =>
                {
                    var subRes = new List<ValItem>();
                    
                    item.reward.ValidateList().AppendContext(".reward").AppentdTo(subRes);

                    item.reward
                        .ValidateListStringFieldOneOfSet("[KEY]", this.treasureChestRewardTypes, p => p.Key)
                        .AppendContext(".reward").AppentdTo(subRes);
                    
                    return subRes;
                }).AppendContext(".FullControl.TreasureChestResults").AppentdTo(result);
            }

            bingo.CollectionsSpawnProbability.ValidateList().AppendContext(".CollectionsSpawnProbability")
                .AppentdTo(result);

            bingo.CollectionsSpawnProbability
                .ValidateListFieldOneOfSet("collection_quality", this.collectionQualities,
                    p => p.collection_quality)
                .AppendContext(".CollectionsSpawnProbability").AppentdTo(result);
            
            // Collection qualities are compared as a set with false passed, as for booster
            // qualities.
            bingo.CollectionsSpawnProbability
                .ValidateListFieldHasSet("collection_quality", p => p.collection_quality,
                    collectionQualities, false)
                .AppendContext(".CollectionsSpawnProbability").AppentdTo(result);
            
            // collection_name must be non-null and start with "collection_". For example,
            // "collection_cats" passes and "cats" fails.
            bingo.CollectionsSpawnProbability
                .ValidateListField("collection_name", "collection_*",
                    p => p.collection_name, (value) => value != null && value.StartsWith("collection_"))
                .AppendContext(".CollectionsSpawnProbability").AppentdTo(result);
            
            ValidateRewardItem(bingo.CollectionReward).AppendContext(".CollectionReward").AppentdTo(result);
            
            // This runs the same chest rules as the global configuration, with its findings under
            // ".ChestConfig" of this bingo.
            ValidateChestConfig(bingo.ChestConfig).AppendContext(".ChestConfig").AppentdTo(result);

            // The alias goes into the outermost context so that findings from different bingo
            // configurations can be told apart.
            return result.AppendContext(string.Format("BingoConfiguration[{0}]", alias));
        }
    }
}
