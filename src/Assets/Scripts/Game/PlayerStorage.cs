/*
 * Keeps the player's profile for a bingo and slot game in memory: coin, bingo credit and booster
 * balances, collections, named bonus timestamps, freebie and FTUE records, rating data and a few
 * pending claimable rewards. Server state arrives through ApplyPlayer and configuration through
 * ApplyGameConfiguration, and either order works because both initialise the unlock controllers
 * once the level controller is ready. Changes made through ApplyReward update the fields first,
 * then raise one event per kind of change, and for most kinds also clear the synced flag. Save
 * then sends a GetPlayerData snapshot. Daily, hourly, welcome and facebook bonuses each read and
 * write a timestamp entry in Bonuses, and their rewards are looked up by that same name in the
 * bonus configuration.
 */
namespace Assets.Scripts.Game
{
    using global::TalreBex;
    using global::TalreBex.Helpers;
    using global::TalreBex.UI.Canvas;
    using global::TeldaRen;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Assets.Scripts.Game.ApiModels.Data;
    using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.UI.Screens;
    using Context;
    using Context.BingFullControl;
    using Context.Collections;
    using Slotmachine.Loby.Models;

    using Assets.Scripts.Game.UnlockableContent;


    /// <summary>
    /// Reaches shared singletons (GameLogic.Instance, GameApp, ContextLogic, ScreensContainer)
    /// directly instead of receiving them. Most methods therefore depend on those being ready when
    /// they are called.
    /// </summary>
    public class PlayerStorage : IBingoPlayerData, IBingoFullControlStats
    {
        /// <summary>
        /// Bonus definitions from the last ApplyGameConfiguration. GetRewardFor searches this list
        /// by name, so it stays null until a configuration has been applied.
        /// </summary>
        private List<BonusConfigItem> bonusesConfig;
        /// <summary>
        /// The two pawn shop reroll counters live only in memory. GetPlayerData does not include
        /// them, so they are lost when the profile is reloaded.
        /// </summary>
        private int currentFreePawnShopRerolls;
        private int currentPaidPawnShopRerolls;

        /// <summary>
        /// Cache for TotalBoostersCount. -1 means the sum must be recomputed, and every booster
        /// change resets it to -1.
        /// </summary>
        private int totalBoostersCount = -1;
        /// <summary>
        /// A daily streak continues only if the bonus is claimed within this many seconds (24
        /// hours) after it unlocks.
        /// </summary>
        private const int DailyDurationSeconds = 86400;
        /// <summary>
        /// Default hourly bonus interval (14400 s = 4 h). SecondLeftToHourlyBonus overwrites it
        /// whenever the configuration supplies a non-zero value, and the new value stays for later
        /// calls.
        /// </summary>
        private int HourlyDurationSeconds = 14400;
        /// <summary>
        /// Starts true, so a fresh instance sends nothing on Save until something changes or the
        /// save is forced.
        /// </summary>
        private bool synced = true;

        public PlayerStorage()
        {
            // Level and experience are delegated to this controller. Backup and Restore use its
            // own storage rather than the server.
            this.LevelController = new LevelController(GameStorage.PlayerPrefsStorager);


            // The predicate reports an item as newly unlocked only if its required level lies in
            // (lastCheckedLevel, level]. Example: RequiredLevels 5 with lastCheckedLevel 4 and
            // level 5 gives true. With lastCheckedLevel 5 it gives false, and with level 4 it
            // gives false. Missing, coming-soon and featured entries are never reported.
            this.BingoUnlockController = new UnlockController<BingoLobbyConfigItem>((BingoLobbyConfigItem item, int lastCheckedLevel, int level) =>
            {
                if (item == null)
                    return false;
                if (item.IsComingSoon)
                    return false;
                if (ContextLogic.IsFeaturedBingo(item.Alias))
                    return false;
                if (item.RequiredLevels > level)
                    return false;
                // Level 1 entries are open from the start, so they never count as an unlock event.
                if (item.RequiredLevels == 1)
                    return false;
                if (item.RequiredLevels <= lastCheckedLevel)
                    return false;
                return true;
            });

            // The same rules apply for slot machines, except that IsComingSoon is numeric here and
            // any positive value excludes the item.
            this.SlotUnlockController = new UnlockController<LobbyConfigItem>((LobbyConfigItem item, int lastCheckedLevel, int level) =>
            {
                if (item == null)
                    return false;
                if (item.IsComingSoon > 0)
                    return false;
                if (ContextLogic.IsFeaturedSlot(item.Alias))
                    return false;
                if (item.RequiredLevels > level)
                    return false;
                if (item.RequiredLevels == 1)
                    return false;
                if (item.RequiredLevels <= lastCheckedLevel)
                    return false;
                return true;
            });

            // These containers start empty, so the accessors work before ApplyPlayer, which
            // replaces them with the server's objects. Bonuses and GameRate are not created here:
            // they stay null until ApplyPlayer assigns or creates them, so the bonus and rating
            // methods expect ApplyPlayer to run first.
            this.BoosterBalance = new Dictionary<string, int>();
            this.CollectItems = new List<CollectItem>();
            this.BingoFullControl = new List<BingoFullControlStatItem>();
            this.Collections = new List<CollectionUserType>();
            this.NewCollections = new List<CollectionUserType>();
            this.CollectionRewardsCollected = new List<string>();
            this.FreebiesRewardsCollected = new List<string>();
            this.FreebiesRewardsWaiting = new List<string>();
            this.FtuePopupsShown = new List<string>();
            this.Achievements = new List<AchievementUserType>();
        }

        public LevelController LevelController { get; private set; }

        public UnlockController<BingoLobbyConfigItem> BingoUnlockController { get; private set; }

        public UnlockController<LobbyConfigItem> SlotUnlockController { get; private set; }

        public List<BingoFullControlStatItem> BingoFullControl { get; set; }
        /// <summary>
        /// Bonus timestamp records, keyed by the names used in this class: "daily1" to "daily7",
        /// "hourly", "welcome" and "facebook".
        /// </summary>
        private List<PlayerBonusItemData> Bonuses { get; set; }

        private GameRateData GameRate { get; set; }

        public int DaubAlertOnRounds { get; set; }

        public int DaubAlertTime { get; set; }

        /// <summary>
        /// Changed only by ApplyPlayer (which replaces it) and ApplyReward (which adds a delta).
        /// The change event fires only from ApplyReward.
        /// </summary>
        public int CoinsBalance { get; private set; }

        public int BingoCreditsBalance { get; private set; }

        public Dictionary<string, int> BoosterBalance { get; private set; }

        public bool HasMemberCard { get; private set; }

        public bool IsFirstTimeDepositDone { get; private set; }

        public int TransactionCount { get; private set; }

        public int TutorialStep { get; private set; }

        public int LastBingoCardPurchase { get; set; }

        /// <summary>
        /// Sums all booster balances lazily and caches the total. The cache is trusted only when it
        /// is above zero, so a true total of 0 is recomputed on every read. Example: {a:2, b:3}
        /// gives 5, which is returned until ApplyReward or NotifyBoosterChanged resets the cache to
        /// -1.
        /// </summary>
        public int TotalBoostersCount
        {
            get
            {
                if (this.totalBoostersCount > 0)
                    return this.totalBoostersCount;
                if (this.BoosterBalance == null)
                    return 0;

                var total = 0;
                foreach (var item in this.BoosterBalance)
                    total += item.Value;
                this.totalBoostersCount = total;
                return total;
            }
        }




        public bool IsPlayerDataApplied { get; private set; }

        public bool IsFirstLogin { get; private set; }

        /// <summary>
        /// Experience and level values come straight from LevelController, so they reflect
        /// AddExperience calls immediately.
        /// </summary>
        public int Experience
        {
            get { return this.LevelController.Experience; }
        }

        public int ExperienceFrom
        {
            get { return this.LevelController.ExperienceFrom; }
        }

        public int Level
        {
            get { return this.LevelController.Level; }
        }

        public int ExperienceTo
        {
            get { return this.LevelController.ExperienceTo; }
        }

        /// <summary>
        /// Rewards waiting for the player to claim. CheckDailyBonus and CheckFbJoinBonus add to it,
        /// Collect removes from it, and ApplyPlayer clears it. It is not part of the saved
        /// PlayerData.
        /// </summary>
        public List<CollectItem> CollectItems { get; private set; }

        public List<CollectionUserType> Collections { get; private set; }

        /// <summary>
        /// Holds separate objects from Collections for the same ids. They record the amount with
        /// which a collection first arrived, because later rewards raise only the Collections
        /// entry.
        /// </summary>
        public List<CollectionUserType> NewCollections { get; private set; }

        public List<string> CollectionRewardsCollected { get; private set; }

        public List<string> FreebiesRewardsCollected { get; private set; }

        public List<string> FreebiesRewardsWaiting { get; private set; }

        public List<string> FtuePopupsShown { get; private set; }

        public List<AchievementUserType> Achievements { get; set; }

        /// <summary>
        /// Each raiser copies the delegate to a local before the null check, so a handler
        /// unsubscribing in between cannot cause a null call. All these events pass null as their
        /// argument.
        /// </summary>
        public event GameEventHandler<object> CoinsBalanceChanged;
        protected virtual void OnCoinsBalanceChanged()
        {
            GameEventHandler<object> ev = CoinsBalanceChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> DaubAlertOnSessionseChanged;
        protected virtual void OnDaubAlertOnSessionsChanged()
        {
            GameEventHandler<object> ev = DaubAlertOnSessionseChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> BingoCreditsBalanceChanged;
        protected virtual void OnBingoCreditsBalanceChanged()
        {
            GameEventHandler<object> ev = BingoCreditsBalanceChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> BoostersBalanceChanged;
        protected virtual void OnBoostersBalanceChanged()
        {
            GameEventHandler<object> ev = BoostersBalanceChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> CollectionsBalanceChanged;
        protected virtual void OnCollectionsBalanceChanged()
        {
            GameEventHandler<object> ev = CollectionsBalanceChanged;
            if (ev != null)
                ev(null);
        }


        public event GameEventHandler<object> HasMemberCardChanged;
        protected virtual void OnHasMemberCardChanged()
        {
            GameEventHandler<object> ev = HasMemberCardChanged;
            if (ev != null)
                ev(null);
        }

        /// <summary>
        /// OnStatsChanged pushes the current level into both unlock controllers before notifying
        /// listeners, so handlers see unlock state that matches the level.
        /// </summary>
        public event GameEventHandler<object> StatsChanged;
        protected virtual void OnStatsChanged()
        {
            this.BingoUnlockController.SetLevel(this.Level);
            this.SlotUnlockController.SetLevel(this.Level);

            GameEventHandler<object> ev = StatsChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> LevelChanged;
        /// <summary>
        /// Achievement checks run before LevelChanged listeners are notified.
        /// </summary>
        protected virtual void OnLevelChanged()
        {
            GameLogic.Instance.CheckAchievements(true, false);

            GameEventHandler<object> ev = LevelChanged;
            if (ev != null)
                ev(null);
        }

        public event GameEventHandler<object> ExperianceChanged;
        protected virtual void OnExperianceChanged()
        {
            GameEventHandler<object> ev = ExperianceChanged;
            if (ev != null)
                ev(null);
        }

        /// <summary>
        /// Builds the reward actually granted, working on rewardItem.Copy(). Each
        /// BoostersRestriction entry is resolved by ContextLogic.GetBoostersByPackageLottery to one
        /// booster key, which gains 1; empty results are skipped. SpecificBoosters are then merged
        /// in. Example: two restrictions resolving to "x", plus a specific "x" with quantity 3,
        /// yield Boosters {x:5}.
        /// </summary>
        public RewardItem ApplyRewardBoosterRestriction(RewardItem rewardItem)
        {
            var calculatedGiftItem = rewardItem.Copy();
            var boostersRestriction = calculatedGiftItem.BoostersRestriction;
            if (boostersRestriction != null)
            {
                for (var i = 0; i < boostersRestriction.Count; i++)
                {
                    var boosterRestrictionData = boostersRestriction[i];
                    var boosters = ContextLogic.GetBoostersByPackageLottery(boosterRestrictionData);
                    if (!string.IsNullOrEmpty(boosters))
                    {
                        // Boosters may be null on the incoming reward, so the dictionary is
                        // created on first use.
                        if (calculatedGiftItem.Boosters == null)
                            calculatedGiftItem.Boosters = new Dictionary<string, int>();
                        if (calculatedGiftItem.Boosters.ContainsKey(boosters))
                            calculatedGiftItem.Boosters[boosters]++;
                        else
                            calculatedGiftItem.Boosters.Add(boosters, 1);
                    }
                }
            }

            if (calculatedGiftItem.SpecificBoosters != null && calculatedGiftItem.SpecificBoosters.Count > 0)
            {
                if (calculatedGiftItem.Boosters == null)
                    calculatedGiftItem.Boosters = new Dictionary<string, int>();
                foreach (var sBooster in calculatedGiftItem.SpecificBoosters)
                {
                    // The write inside this loop is immediately followed by break, so the
                    // dictionary enumerator is never advanced after the dictionary is modified.
                    foreach (var booster in calculatedGiftItem.Boosters)
                    {
                        if (sBooster.Id == booster.Key)
                        {
                            calculatedGiftItem.Boosters[booster.Key] += sBooster.Quantity;
                            // Zeroing the quantity marks this entry as merged, so the check below
                            // does not add it a second time as a new key.
                            sBooster.Quantity = 0;
                            break;
                        }

                    }
                    if (sBooster.Quantity > 0)
                        calculatedGiftItem.Boosters.Add(sBooster.Id, sBooster.Quantity);
                }
            }

            return calculatedGiftItem;
        }



        /// <summary>
        /// Remove returning false means the item was not pending, so calling Collect twice with the
        /// same item pays only once. A facebook join bonus is also recorded in Bonuses, so
        /// CheckFbJoinBonus will not offer it again.
        /// </summary>
        public void Collect(CollectItem collectItem)
        {
            if (this.CollectItems.Remove(collectItem))
            {
                this.ApplyReward(collectItem.Reward);
                if (collectItem is FbJoinBonusCollectItem)
                {
                    this.SavePlayerBonus("facebook");
                    EventTrackingManager.Reward(collectItem.Reward, "FBConnectBonus");
                }
            }
        }

        /// <summary>
        /// Daily bonuses are stamped with LocalSecondsTimeStamp, matching the LocalDateTime that
        /// CheckDailyBonus compares against. Other bonuses use SecondsTimeStamp.
        /// </summary>
        public void SavePlayerDailyBonus(int day)
        {
            this.SavePlayerBonus(string.Format("daily{0}", day), GameApp.TimeSyncer.LocalSecondsTimeStamp());
        }

        /// <summary>
        /// Upserts the named timestamp record. The default time of -1 means "now", taken from the
        /// time syncer.
        /// </summary>
        private void SavePlayerBonus(string name, int time = -1)
        {
            var playerBonusItemData =
                ListHelper.FindElement(this.Bonuses, item => item.Name == name);
            var collectedDateTimeUtc = time == -1 ? GameApp.TimeSyncer.SecondsTimeStamp() : time;
            if (playerBonusItemData == null)
            {
                this.Bonuses.Add(new PlayerBonusItemData
                {
                    LastCollectedDataTimeUtc = collectedDateTimeUtc,
                    Name = name
                });
            }
            else
                playerBonusItemData.LastCollectedDataTimeUtc = collectedDateTimeUtc;

            this.MarkAsNotSynced();
        }

        /// <summary>
        /// Goes through ApplyReward with a negated value, so the credits event, the sync flag and
        /// StatsChanged fire as for any reward.
        /// </summary>
        public void DecreaseBingoCredits(int value)
        {
            this.ApplyReward(new RewardItem { BingoCredits = -value });
        }

        /// <summary>
        /// Removes one unit of the booster as a -1 delta through ApplyReward.
        /// </summary>
        public void RemoveBooster(string key)
        {
            this.ApplyReward(new RewardItem { Boosters = new Dictionary<string, int> { { key, -1 } } });
        }

        /// <summary>
        /// Applies every non-zero part of the reward, tracking what changed. Events are raised only
        /// after all fields are updated, so a listener always sees the whole reward applied.
        /// Negative values act as deductions.
        /// </summary>
        public void ApplyReward(RewardItem reward)
        {
            var coinsChange = reward.Coins;
            var bingoCreditsChange = reward.BingoCredits;

            var wasBingoCreditsBalanceChanged = false;
            var wasCoinBalanceChanged = false;
            var wasDaubAlertOnRoundsChanged = false;
            var wasBoostersBalanceChanged = false;
            var wasCollectionsBalanceChanged = false;
            var wasHasMemberCardChanged = false;
            var wasExperianceChanged = false;
            var wasLevelChanged = false;
            if (bingoCreditsChange != 0)
            {
                wasBingoCreditsBalanceChanged = true;
                // Checked arithmetic turns overflow into an exception. Credits are then clamped to
                // int.MaxValue for a positive change or to 0 for a negative one. Example: a
                // balance of int.MaxValue - 5 plus 10 ends at int.MaxValue.
                try
                {
                    this.BingoCreditsBalance = checked(this.BingoCreditsBalance + bingoCreditsChange);
                }
                catch
                {
                    LLogger.Current.Error(string.Format("[PlayerStorage] Fail to add BingoCreditsBalance {0} due to excess max value.", reward));
                    this.BingoCreditsBalance = bingoCreditsChange > 0 ? int.MaxValue : 0;
                }
            }
            if (coinsChange != 0)
            {
                wasCoinBalanceChanged = true;
                try
                {
                    // For coins, an overflowing sum leaves the balance at int.MaxValue.
                    this.CoinsBalance = checked(this.CoinsBalance + coinsChange);
                }
                catch
                {
                    LLogger.Current.Error(string.Format("[PlayerStorage] Fail to add CoinsBalance {0} due to excess max value.", reward));
                    this.CoinsBalance = int.MaxValue;
                }
            }
            if (reward.DaubAlertOnRounds != 0)
            {
                wasDaubAlertOnRoundsChanged = true;
                try
                {
                    this.DaubAlertOnRounds = checked(this.DaubAlertOnRounds + reward.DaubAlertOnRounds);
                }
                catch
                {
                    LLogger.Current.Error(string.Format("[PlayerStorage] Fail to add DaubAlertOnRounds {0} due to excess max value.", reward));
                    this.DaubAlertOnRounds = int.MaxValue;
                }
            }
            // Zero entries are skipped so they do not raise the boosters event. Unknown keys are
            // added with the delta as their starting value.
            if (reward.Boosters != null)
            {
                foreach (var boosterData in reward.Boosters)
                {
                    var key = boosterData.Key;
                    var boosterAmount = boosterData.Value;
                    if (boosterAmount == 0)
                        continue;
                    wasBoostersBalanceChanged = true;
                    if (this.BoosterBalance.ContainsKey(key))
                        this.BoosterBalance[key] += boosterAmount;
                    else
                        this.BoosterBalance.Add(key, boosterAmount);
                }
            }
            // Each non-zero collection entry first advances the collect-by-type achievement by its
            // count, using the collection's quality, and is then merged into the player's
            // collections.
            if (reward.Collections != null)
            {
                var configData = ContextLogic.IslandConfiguration;
                foreach (var collectionData in reward.Collections)
                {
                    var collectionId = collectionData.Id;
                    var collectionAmount = collectionData.Count;
                    if (collectionAmount == 0)
                        continue;
                    {
                        var collectionQuality = GameLogic.Instance.CollectionsController.GetCollectionQualityByAlias(configData.CollectionsSpawnProbability, collectionId);
                        GameLogic.Instance.AchievementsController.ApplyAchievementProgress(collectionAmount,
                            AchievementKeys.ExplorationCollectXCollectionsByTypeAlias,
                            collectionQuality, 0, true);
                    }

                    wasCollectionsBalanceChanged = true;

                    CollectionUserType itemInColl = null;
                    // The scan does not stop at the first match, so if Id appears more than once
                    // the last matching entry receives the count.
                    foreach (var item in this.Collections)
                    {
                        if (item.Id == collectionId)
                        {
                            itemInColl = item;
                        }
                    }
                    if (itemInColl != null)
                    {
                        itemInColl.Count += collectionAmount;
                    }
                    else
                    {
                        // Two separate objects are created so that later increments to the
                        // Collections entry leave the NewCollections entry at its first amount.
                        var newItemInColl = new CollectionUserType()
                        {
                            Id = collectionId,
                            Count = collectionAmount,
                            Quality = GameLogic.Instance.CollectionsController.GetCollectionQuality(configData.CollectionsSpawnProbability, collectionId)
                        };
                        var newItemInNewColl = new CollectionUserType()
                        {
                            Id = collectionId,
                            Count = collectionAmount,
                            Quality = GameLogic.Instance.CollectionsController.GetCollectionQuality(configData.CollectionsSpawnProbability, collectionId)
                        };
                        this.Collections.Add(newItemInColl);
                        this.NewCollections.Add(newItemInNewColl);
                    }
                }
            }
            // The level is compared before and after, so a reward crossing several levels still
            // raises LevelChanged once.
            if (reward.Experience != 0)
            {
                wasExperianceChanged = true;
                var oldLevel = this.Level;
                this.LevelController.AddExperience(reward.Experience);
                if(oldLevel != this.Level)
                {
                    wasLevelChanged = true;
                }
            }
            // Extends the daub alert from now by the rewarded hours plus whatever time is still
            // left. Example: 2 hours with 600 s remaining sets the end to now + 7800 s. Only the
            // buy-card and bingo screens refresh their daub alert display.
            if(reward.DaubAlertHours > 0)
            {
                DaubAlertTime = TimeHelper.ToSecondsTimeStamp(DateTime.UtcNow.AddSeconds(reward.DaubAlertHours * 60 * 60 + SecondsLeftDaubAlert()));
                var currentScreen = ScreensContainer.Instance.GetCurrentScreen();
                switch(currentScreen.Key)
                {
                    case "Screen.BuyCard":
                        (currentScreen as BuyCardScreen).UpdateDaubAlertBanners();
                        break;
                    case "Screen.Bingo":
                        (currentScreen as BingoScreen).PlayerUseDaubAlertOnRound();
                        (currentScreen as BingoScreen).UpdateDaubAlertIndicator();
                        break;
                }
            }
            // Only positive steps are applied. No event is raised, as the existing comment
            // explains.
            if (reward.TutorialStep > 0)
            {
                //// did not notify about tutorial step changed cause if changed for ftue it's not needed
                this.TutorialStep = reward.TutorialStep;
            }

            // Events fire in a fixed order: credits, coins, daub rounds, boosters, collections,
            // member card, experience, level.
            if (wasBingoCreditsBalanceChanged)
                this.OnBingoCreditsBalanceChanged();
            if (wasCoinBalanceChanged)
                this.OnCoinsBalanceChanged();
            if (wasDaubAlertOnRoundsChanged)
                this.OnDaubAlertOnSessionsChanged();
            if (wasBoostersBalanceChanged)
            {
                // The booster cache is reset before the event, so listeners reading
                // TotalBoostersCount get the new sum.
                this.totalBoostersCount = -1;
                this.OnBoostersBalanceChanged();
            }
            if (wasCollectionsBalanceChanged)
                this.OnCollectionsBalanceChanged();
            if (wasHasMemberCardChanged)
                this.OnHasMemberCardChanged();
            if (wasExperianceChanged)
                this.OnExperianceChanged();
            if (wasLevelChanged)
                this.OnLevelChanged();

            // A change to DaubAlertOnRounds alone is not in this condition, so it neither marks
            // the profile unsynced nor raises StatsChanged.
            if (wasBingoCreditsBalanceChanged || wasCoinBalanceChanged || wasBoostersBalanceChanged || wasCollectionsBalanceChanged || wasHasMemberCardChanged || wasExperianceChanged)
            {
                this.MarkAsNotSynced();
                this.OnStatsChanged();
            }
        }

        /// <summary>
        /// Returns the seconds until DaubAlertTime, and never less than 0.
        /// </summary>
        public int SecondsLeftDaubAlert()
        {
            var now = TimeHelper.ToSecondsTimeStamp(DateTime.Now);
            var dif = DaubAlertTime - now;
            if (dif > 0)
                return dif;
            return 0;
        }

        /// <summary>
        /// For callers that edit BoosterBalance directly: resets the cached total and raises the
        /// boosters event.
        /// </summary>
        public void NotifyBoosterChanged()
        {
            this.totalBoostersCount = -1;
            this.OnBoostersBalanceChanged();
        }

        /// <summary>
        /// For callers that edit the exposed lists directly: marks the data for the next Save and
        /// refreshes unlock state through OnStatsChanged.
        /// </summary>
        public void NotifyStatsChanged()
        {
            this.MarkAsNotSynced();
            this.OnStatsChanged();
        }

        /// <summary>
        /// Throws on a null configuration. Player levels are pushed to the unlock controllers only
        /// if the level controller is already initialised. Otherwise ApplyPlayer does that step
        /// when it runs later.
        /// </summary>
        public void ApplyGameConfiguration(GameConfigurationData gameConfiguration)
        {
            if (gameConfiguration == null)
                throw new Exception("not valid config");

            this.bonusesConfig = gameConfiguration.Bonuses;
            this.LevelController.ApplyLevelsConfiguration(gameConfiguration.LevelsConfigurations);

            this.BingoUnlockController.InitConfig(gameConfiguration.BingoLobby);
            this.SlotUnlockController.InitConfig(gameConfiguration.SlotmachineLobby);

            if (this.LevelController.IsInited)
            {
                this.BingoUnlockController.InitPlayer(this.Level);
                this.SlotUnlockController.InitPlayer(this.Level);
            }
        }

        /// <summary>
        /// Replaces the state with the server's data. The lists and dictionaries are taken by
        /// reference, so later edits change those same objects. Pending collect items are dropped.
        /// The synced flag is left as it was.
        /// </summary>
        public void ApplyPlayer(PlayerData playerData)
        {
            this.IsPlayerDataApplied = true;
            this.CollectItems.Clear();
            this.CoinsBalance = playerData.CoinsBalance;
            this.BingoCreditsBalance = playerData.BingoCreditsBalance;
            this.BoosterBalance = playerData.BoosterBalance;
            this.HasMemberCard = playerData.HasMemberCard;
            this.IsFirstTimeDepositDone = playerData.IsFirstTimeDepositDone;
            this.TransactionCount = playerData.TransactionCount;
            this.Bonuses = playerData.Bonuses;
            this.GameRate = playerData.Game;
            this.TutorialStep = playerData.TutorialStep;
            this.BingoFullControl = playerData.BingoFullControl;
            this.Collections = playerData.Collections;
            this.CollectionRewardsCollected = playerData.CollectionRewardsCollected;
            this.FreebiesRewardsCollected = playerData.FreebiesRewardsCollected;
            this.FreebiesRewardsWaiting = playerData.FreebiesRewardsWaiting;
            this.NewCollections = playerData.NewCollections;
            this.FtuePopupsShown = playerData.FtuePopupsShown;
            this.Achievements = playerData.Achievements;
            DaubAlertTime = playerData.DaubAlertTime;

            // init if not exist
            if (this.Bonuses == null)
                this.Bonuses = new List<PlayerBonusItemData>();
            if (this.GameRate == null)
                this.GameRate = new GameRateData();
            if (this.BoosterBalance == null)
                this.BoosterBalance = new Dictionary<string, int>();
            if (this.CollectItems == null)
                this.CollectItems = new List<CollectItem>();
            if (this.BingoFullControl == null)
                this.BingoFullControl = new List<BingoFullControlStatItem>();
            if (this.Collections == null)
                this.Collections = new List<CollectionUserType>();
            if (this.NewCollections == null)
                this.NewCollections = new List<CollectionUserType>();
            if (this.CollectionRewardsCollected == null)
                this.CollectionRewardsCollected = new List<string>();
            if (this.FreebiesRewardsCollected == null)
                this.FreebiesRewardsCollected = new List<string>();
            if (this.FreebiesRewardsWaiting == null)
                this.FreebiesRewardsWaiting = new List<string>();
            if (this.FtuePopupsShown == null)
                this.FtuePopupsShown = new List<string>();
            if (this.Achievements == null)
                this.Achievements = new List<AchievementUserType>();

            // Experience sets the level, and once that succeeds the unlock controllers start from
            // the player's current level.
            this.LevelController.InitPlayer(playerData.Experience);
            if (this.LevelController.IsInited)
            {
                this.BingoUnlockController.InitPlayer(this.Level);
                this.SlotUnlockController.InitPlayer(this.Level);
            }
        }

        public int GetPawnShopCurrentFreeRerolls()
        {
            return this.currentFreePawnShopRerolls;
        }

        public void AddPawnShopFreeReroll(int amount)
        {
            this.currentFreePawnShopRerolls += amount;
        }

        public void SetZeroPawnShopFreeRerolls()
        {
            this.currentFreePawnShopRerolls = 0;
        }

        /// <summary>
        /// Returns the number of paid rerolls, capped at offersCount - 1. Example: 3 paid rerolls
        /// with offersCount 2 gives 1, and 0 rerolls gives 0.
        /// </summary>
        public int GetPawnShopRerollPriceStep(int offersCount)
        {
            if (this.currentPaidPawnShopRerolls > offersCount - 1)
                return offersCount - 1;

            return this.currentPaidPawnShopRerolls;
        }

        public void AddPawnShopRerollPriceStep(int amount)
        {
            this.currentPaidPawnShopRerolls += amount;
        }

        public void SetZeroPawnShopPaidRerolls()
        {
            this.currentPaidPawnShopRerolls = 0;
        }

        /// <summary>
        /// Runs the collection completion check once per profile. Any entry in
        /// CollectionRewardsCollected, including the "checked" marker, stops it. First-session
        /// players and those with fewer than 6 collections get only the marker. Otherwise each
        /// bingo lobby the player's level allows is fetched asynchronously, and its alias is
        /// recorded if its collection is complete.
        /// </summary>
        public Task CheckPlayerCollectionRewards()
        {
            // exit if player already have collection rewards
            if (this.CollectionRewardsCollected.Count > 0)
                return Task.FromResult<object>(null);
            // mark collection rewards as checked if player is first-time user or collections count less than 6
            if (GameApp.Auther.PlayerAuthData.IsFirstSession || GameLogic.Instance.PlayerStorage.Collections.Count < 6)
            {
                this.CollectionRewardsCollected.Add("checked");
                this.NotifyStatsChanged();
                return Task.FromResult<object>(null);
            }


            // Holds only the most recently started fetch. It stays null when no lobby is within
            // the player's level.
            Task task = null;
            var lobbys = GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby;
            for (var i = 0; i < lobbys.Count; i++)
            {
                var lobby = lobbys[i];
                if (lobby.RequiredLevels <= GameLogic.Instance.PlayerStorage.Level)
                {
                    // The continuation runs after the fetch completes, so aliases may be added
                    // after this method has returned and the marker has already been stored.
                    task = GameLogic.Instance.AppFetcher.GetBingoConfiguration(lobby.Alias)
                        .OkTaskVoid<BingoConfigurationData>(configTask =>
                        {
                            var colls = configTask.Result.CollectionsSpawnProbability;
                            var complete = GameLogic.Instance.CollectionsController.IsCollectionComplete(colls);
                            if (complete)
                            {
                                var collectionIslandAlias = configTask.Result.Alias;
                                this.CollectionRewardsCollected.Add(collectionIslandAlias);
                                this.NotifyStatsChanged();
                            }

                            return configTask;
                        });
                }
            }

            // The marker is added straight away, before any fetch finishes, so a second call
            // returns at once.
            this.CollectionRewardsCollected.Add("checked");
            this.NotifyStatsChanged();
            return task;
        }

        public bool HasPlayerFreebieWaiting(string promoCode)
        {
            if (this.FreebiesRewardsWaiting == null)
                return false;
            if (this.FreebiesRewardsWaiting.Count == 0)
                return false;

            return this.FreebiesRewardsWaiting.Contains(promoCode);
        }

        public void AddPlayerFreebieWaiting(string promoCode)
        {
            this.FreebiesRewardsWaiting.Add(promoCode);
            this.NotifyStatsChanged();
        }

        /// <summary>
        /// Removes only the first occurrence of the code, and notifies only if one was found.
        /// </summary>
        public void RemoveFreebieWaiting(string promoCode)
        {
            if (this.FreebiesRewardsWaiting == null)
                return;
            if (this.FreebiesRewardsWaiting.Count == 0)
                return;

            var index = -1;
            for (var i = 0; i < this.FreebiesRewardsWaiting.Count; i++)
            {
                if (this.FreebiesRewardsWaiting[i] == promoCode)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                this.FreebiesRewardsWaiting.RemoveAt(index);
                this.NotifyStatsChanged();
            }
        }

        public bool HasPlayerCollectedFreebie(string promoCode)
        {
            if (this.FreebiesRewardsCollected == null)
                return false;
            if (this.FreebiesRewardsCollected.Count == 0)
                return false;

            return this.FreebiesRewardsCollected.Contains(promoCode);
        }

        /// <summary>
        /// Adds the code without a duplicate check. HasPlayerCollectedFreebie only needs one match.
        /// </summary>
        public void AddPlayerCollectedFreebie(string promoCode)
        {
            this.FreebiesRewardsCollected.Add(promoCode);
            this.NotifyStatsChanged();
        }

        public bool HasPlayerCollectedCollectionCompleteReward(string islandAlias)
        {
            var result = this.CollectionRewardsCollected.Contains(islandAlias);
            return result;
        }

        /// <summary>
        /// Also used by CheckPlayerCollectionRewards' async path. Both write into the same list,
        /// which is saved with the profile.
        /// </summary>
        public void AddPlayerCollectedCollectionCompleteReward(string islandAlias)
        {
            this.CollectionRewardsCollected.Add(islandAlias);
            NotifyStatsChanged();
        }

        public bool ShownFtuePopup(string id)
        {
            var result = this.FtuePopupsShown.Contains(id);
            return result;
        }

        public void AddFtuePopupShown(string id)
        {
            this.FtuePopupsShown.Add(id);
            NotifyStatsChanged();
        }

        /// <summary>
        /// The configured value is a timestamp, and only its UTC time of day is used. Without
        /// settings the unlock time is midnight.
        /// </summary>
        private TimeSpan GetDailyBonusShowTime()
        {
            var settings = GameLogic.Instance.AppFetcher.GameConfiguration.DailyBonusSettings;
            if (settings == null)
                return new TimeSpan();

            var timeSpan = TimeHelper.SecondsTimeStampToDateTimeUtc(settings.DailyBonusTime).TimeOfDay;
            return timeSpan;
        }

        private TimeSpan GetDailyBonusNotificationShowTime()
        {
            var settings = GameLogic.Instance.AppFetcher.GameConfiguration.DailyBonusSettings;
            if (settings == null)
                return new TimeSpan();

            var timeSpan = TimeHelper.SecondsTimeStampToDateTimeUtc(settings.DailyBonusNotificationTime).TimeOfDay;
            return timeSpan;
        }

        /// <summary>
        /// Finds the newest daily1 to daily7 record; its number becomes the current streak day. The
        /// bonus unlocks at the configured show time: later on the same day if the last claim was
        /// today before that time, otherwise on the following day. Once unlocked, the streak
        /// continues if now is within 24 hours of the unlock, and otherwise restarts at day 1. The
        /// resulting collect item is queued.
        /// </summary>
        public void CheckDailyBonus()
        {
            var day = 1;
            var lastCollectedDataTimeUtc = 0;
            for (var i = 0; i < 7; i++)
            {
                int bonusDay = i + 1;
                var playerBonusItemData =
                    ListHelper.FindElement(this.Bonuses, item => item.Name == string.Format("daily{0}", bonusDay));

                // Strict comparison keeps the first of several records with equal timestamps. With
                // no records the timestamp stays 0, which is the Unix epoch, so the streak
                // restarts at day 1.
                if (playerBonusItemData != null && lastCollectedDataTimeUtc < playerBonusItemData.LastCollectedDataTimeUtc)
                {
                    lastCollectedDataTimeUtc = playerBonusItemData.LastCollectedDataTimeUtc;
                    day = i + 1;
                }
            }

            var syncer = GameApp.TimeSyncer;
            var showTimeSpan = GetDailyBonusShowTime();
            var nowDate = syncer.LocalDateTime();
            var lastCollectedDataDateTimeUtc = TimeHelper.SecondsTimeStampToDateTimeUtc(lastCollectedDataTimeUtc);
            DateTime nextUnlockDateTime;
            // Example: last claim today at 07:00 with show time 09:00 unlocks today at 09:00. A
            // claim yesterday at 10:00 unlocks today at 09:00.
            if (lastCollectedDataDateTimeUtc.Date == nowDate.Date && lastCollectedDataDateTimeUtc.TimeOfDay < showTimeSpan)
            {
                nextUnlockDateTime = lastCollectedDataDateTimeUtc.Date.Add(showTimeSpan);
            }
            else
            {
                nextUnlockDateTime = lastCollectedDataDateTimeUtc.AddDays(1).Date.Add(showTimeSpan);
            }

            var isDailyAvailable = nowDate > nextUnlockDateTime;
            if (isDailyAvailable)
            {
                var difference = (nowDate - nextUnlockDateTime).TotalSeconds;
                // Example: unlock at 09:00 and now 12:00 is 3 hours later, which is within 86400
                // s, so day 3 becomes day 4. Two days later the streak resets to 1.
                var appearDaySettings = (difference <= DailyDurationSeconds) ? (day + 1) : 1;
                var displayDay = appearDaySettings;
                // After day 7 the displayed day keeps counting (8, 9, and so on), but the reward
                // stays that of daily7.
                if (appearDaySettings > 7)
                    appearDaySettings = 7;
                var reward = GetRewardFor(string.Format("daily{0}", appearDaySettings));
                this.CollectItems.Add(new DailyBonusCollectItem { Day = displayDay, Reward = reward });
                syncer.CalculateOffsetUtcMilliseconds();
            }
        }

        /// <summary>
        /// Uses the same unlock rule as CheckDailyBonus and returns 0 once the bonus is available.
        /// Before that it counts down to the notification time instead of the show time, never
        /// below 0. Example: notification 08:00, show 09:00 and now 07:00 returns 3600.
        /// </summary>
        public int SecondLeftToDailyBonus()
        {
            var day = 1;
            var lastCollectedDataTimeUtc = 0;
            for (var i = 0; i < 7; i++)
            {
                int bonusDay = i + 1;
                var playerBonusItemData =
                    ListHelper.FindElement(this.Bonuses, item => item.Name == string.Format("daily{0}", bonusDay));

                if (playerBonusItemData != null && lastCollectedDataTimeUtc < playerBonusItemData.LastCollectedDataTimeUtc)
                {
                    lastCollectedDataTimeUtc = playerBonusItemData.LastCollectedDataTimeUtc;
                    day = i + 1;
                }
            }

            var syncer = GameApp.TimeSyncer;
            var showTimeSpan = GetDailyBonusShowTime();
            var notificationTimeSpan = GetDailyBonusNotificationShowTime();
            var nowDate = syncer.LocalDateTime();
            var lastCollectedDataDateTimeUtc = TimeHelper.SecondsTimeStampToDateTimeUtc(lastCollectedDataTimeUtc);
            DateTime nextUnlockDateTime;
            DateTime nextUnlockNotificationDateTime;
            if (lastCollectedDataDateTimeUtc.Date == nowDate.Date && lastCollectedDataDateTimeUtc.TimeOfDay < showTimeSpan)
            {
                nextUnlockDateTime = lastCollectedDataDateTimeUtc.Date.Add(showTimeSpan);
                nextUnlockNotificationDateTime = lastCollectedDataDateTimeUtc.Date.Add(notificationTimeSpan);
            }
            else
            {
                nextUnlockDateTime = lastCollectedDataDateTimeUtc.AddDays(1).Date.Add(showTimeSpan);
                nextUnlockNotificationDateTime = lastCollectedDataDateTimeUtc.AddDays(1).Date.Add(notificationTimeSpan);
            }

            var isDailyAvailable = nowDate > nextUnlockDateTime;
            if (isDailyAvailable)
            {
                return 0;
            }
            var timeLeft = (nextUnlockNotificationDateTime - nowDate);
            var secondsToDaily = (int)timeLeft.TotalSeconds;
            return secondsToDaily > 0 ? secondsToDaily : 0;
        }

        /// <summary>
        /// With no "welcome" record this is treated as the first login: the reward is applied at
        /// once, then recorded, so later calls do nothing.
        /// </summary>
        private void CheckWelcomeBonus()
        {
            var playerBonusItemData = ListHelper.FindElement(this.Bonuses, item => item.Name == "welcome");
            if (playerBonusItemData == null)
            {
                this.IsFirstLogin = true;
                var reward = this.GetRewardFor("welcome");
                this.ApplyReward(reward);
                this.SavePlayerBonus("welcome");
                EventTrackingManager.Reward(reward, "welcomeBonus");
            }
        }

        /// <summary>
        /// Offers the facebook bonus only to non-guest users without a "facebook" record. The
        /// record is written in Collect, not here.
        /// </summary>
        public void CheckFbJoinBonus()
        {
            var playerBonusItemData = ListHelper.FindElement(this.Bonuses, item => item.Name == "facebook");
            if (playerBonusItemData == null && !GameApp.Auther.UserData.IsGuest)
            {
                var reward = this.GetRewardFor("facebook");
                this.CollectItems.Add(new FbJoinBonusCollectItem { Reward = reward });
            }
        }

        /// <summary>
        /// True once the hourly timer has elapsed.
        /// </summary>
        public bool GetHourlyBonus()
        {
            var time = this.SecondLeftToHourlyBonus();
            if (time == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The reward is applied first and then the "hourly" timestamp is written, which restarts
        /// the timer from now.
        /// </summary>
        public void CollectHourlyBonus(RewardItem reward)
        {
            this.ApplyReward(reward);
            this.SavePlayerBonus("hourly");
            EventTrackingManager.Reward(reward, "hourlyBonus");
        }

        /// <summary>
        /// The next unlock is the last claim plus the interval. Example: last 1000, interval 14400
        /// and now 10000 returns 5400. With no record the last claim counts as 0, so the bonus is
        /// available.
        /// </summary>
        public int SecondLeftToHourlyBonus()
        {
            var lastUnlockDateTime = GetBonusLastCollectedDataTimeUtc("hourly");
            var nowDateTime = GameApp.TimeSyncer.SecondsTimeStamp();
            if (GameLogic.Instance != null && GameLogic.Instance.AppFetcher != null &&
                GameLogic.Instance.AppFetcher.GameConfiguration != null &&
                GameLogic.Instance.AppFetcher.GameConfiguration.HourlyBonusDurationSeconds != 0)
            {
                this.HourlyDurationSeconds = GameLogic.Instance.AppFetcher.GameConfiguration.HourlyBonusDurationSeconds;
            }

            var nexUnlockDateTime = lastUnlockDateTime + this.HourlyDurationSeconds;
            if (nowDateTime > nexUnlockDateTime)
                return 0;

            return nexUnlockDateTime - nowDateTime;
        }

        /// <summary>
        /// Returns 0 when the named bonus has never been recorded.
        /// </summary>
        public int GetBonusLastCollectedDataTimeUtc(string name)
        {
            var playerBonusItemData = ListHelper.FindElement(this.Bonuses, item => item.Name == name);

            return playerBonusItemData == null ? 0 : playerBonusItemData.LastCollectedDataTimeUtc;
        }

        /// <summary>
        /// Reads Reward from the found entry directly, so it requires ApplyGameConfiguration to
        /// have run and the name to exist in bonusesConfig.
        /// </summary>
        public RewardItem GetRewardFor(string name)
        {
            var bonusData = ListHelper.FindElement(this.bonusesConfig, item => item.Name == name);
            return bonusData.Reward;
        }

        /// <summary>
        /// The rating is tracked per game version: rating an older version does not count for the
        /// current one.
        /// </summary>
        public bool IsVersionRated()
        {
            if (this.GameRate == null)
                return false;

            if (string.IsNullOrEmpty(this.GameRate.RatedGameVersion))
                return false;

            return GameApp.GameVersion == this.GameRate.RatedGameVersion;
        }

        public RewardItem GetRewardForRate()
        {
            var reward = this.GetRewardFor("rateUs");

            return reward;
        }

        /// <summary>
        /// Allows one rating per game version. The reward is granted before the version and rate
        /// are stored, and the profile is then marked for saving.
        /// </summary>
        public void SaveRate(int rate)
        {
            if (this.IsVersionRated())
                return;

            this.ApplyRateReward();

            var version = GameApp.GameVersion;
            if (this.GameRate == null)
            {
                this.GameRate = new GameRateData { RatedGameVersion = version, Rate = rate };
            }
            else
            {
                this.GameRate.RatedGameVersion = version;
                this.GameRate.Rate = rate;
            }
            this.MarkAsNotSynced();
        }

        /// <summary>
        /// Returns the booster-adjusted reward that was actually granted.
        /// </summary>
        private RewardItem ApplyRateReward()
        {
            var reward = GetRewardForRate();
            var calculatedGiftItem = ApplyRewardBoosterRestriction(reward);
            this.ApplyReward(calculatedGiftItem);
            EventTrackingManager.Reward(calculatedGiftItem, "RateUsReward");
            return calculatedGiftItem;
        }

        /// <summary>
        /// Collection, freebie, achievement and shop rewards all pass through
        /// ApplyRewardBoosterRestriction before ApplyReward, so lottery and specific boosters are
        /// resolved into plain booster counts.
        /// </summary>
        public void ApplyCollectionReward(RewardItem reward)
        {

            var calculatedGiftItem = ApplyRewardBoosterRestriction(reward);
            this.ApplyReward(calculatedGiftItem);
            EventTrackingManager.Reward(calculatedGiftItem, "CollectionCompletedReward");
        }


        public void ApplyFreebiesReward(RewardItem reward)
        {
            var calculatedGiftItem = ApplyRewardBoosterRestriction(reward);
            this.ApplyReward(calculatedGiftItem);
            EventTrackingManager.Reward(calculatedGiftItem, "CollectFreebieReward");
        }

        /// <summary>
        /// This path records no tracking event and returns the granted reward to the caller.
        /// </summary>
        public RewardItem ApplyAchievementReward(RewardItem reward)
        {
            var calculatedGiftItem = ApplyRewardBoosterRestriction(reward);
            this.ApplyReward(calculatedGiftItem);
            return calculatedGiftItem;
        }


        /// <summary>
        /// Backup and Restore cover only the level controller's own storage, not the balances.
        /// </summary>
        public Task Backup()
        {
            return this.LevelController.Save();
        }

        public Task Restore()
        {
            return this.LevelController.Restore();
        }

        /// <summary>
        /// The first deposit is flagged only for offers whose Coins and BingoCredits are both zero
        /// or below. The granted amounts come from offer.Reward.
        /// </summary>
        public RewardItem ApplyShopOffer(OfferItemConfiguration offer)
        {
            if (this.IsFirstTimeDepositDone == false && offer.Coins <= 0 && offer.BingoCredits <= 0)
                this.FirstDeposit();

            var calculatedGiftItem = ApplyRewardBoosterRestriction(offer.Reward);
            this.ApplyReward(calculatedGiftItem);
            return calculatedGiftItem;
        }

        private void FirstDeposit()
        {
            this.IsFirstTimeDepositDone = true;
            this.MarkAsNotSynced();
        }

        public void RealTransaction()
        {
            this.TransactionCount++;
        }

        private void MarkAsNotSynced()
        {
            this.synced = false;
        }

        /// <summary>
        /// Sends data only when there are unsynced changes, player data has been applied and the
        /// user is logged in, unless force is set. The flag is cleared before the request starts,
        /// so changes made while it is pending mark the profile unsynced again.
        /// </summary>
        public Task Save(bool force = false)
        {
            if ((!this.synced && this.IsPlayerDataApplied && GameLogic.IsLogged) || force)
            {
                this.synced = true;
                return GameLogic.Instance.AppFetcher.SetPlayerData(GetPlayerData());
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Builds a snapshot for the server. The containers are passed by reference rather than
        /// copied, level and experience come from LevelController, and the rigged-spin fields come
        /// from the slot machine controller.
        /// </summary>
        public PlayerData GetPlayerData()
        {
            var riggedWinController = GameLogic.Instance.SlotmachineController.RiggedSpinsController;
            return new PlayerData
            {
                BoosterBalance = this.BoosterBalance,
                CoinsBalance = this.CoinsBalance,
                Bonuses = this.Bonuses,
                BingoCreditsBalance = this.BingoCreditsBalance,
                Level = this.Level,
                Experience = this.Experience,
                HasMemberCard = this.HasMemberCard,
                IsFirstTimeDepositDone = this.IsFirstTimeDepositDone,
                TransactionCount = this.TransactionCount,
                Game = this.GameRate,
                BingoFullControl = this.BingoFullControl,
                Collections = this.Collections,
                NewCollections = this.NewCollections,
                CollectionRewardsCollected = this.CollectionRewardsCollected,
                FreebiesRewardsCollected = this.FreebiesRewardsCollected,
                FreebiesRewardsWaiting = this.FreebiesRewardsWaiting,
                FtuePopupsShown = this.FtuePopupsShown,
                Achievements = this.Achievements,
                TutorialStep = this.TutorialStep,
                IsRiggedComplete = riggedWinController.IsRiggedComplete,
                RiggedCount = riggedWinController.RiggedCount,
                DaubAlertTime = DaubAlertTime
            };
        }

    }

}
