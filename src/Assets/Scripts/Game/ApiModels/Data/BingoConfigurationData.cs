using System.Collections.Generic;
using TalreBex;
using Context;
using Context.BingFullControl;
using Context.BoostersSpawnHit;
using Context.BuyCardOptions;
using Context.CardPayout;
using Context.CardResult;
using Context.CardWinPosition;
using Context.Collections;
using Context.ImproveWinPositionWithBooster;
using Context.TreasureChest;
using Context.TreasureChestTypeByPosition;
using Context.BonusSpots;
using Context.BonusSpotSpawnAmount;

namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Per-island bingo configuration. Range arrays are read as a min value followed by a max
    /// value.
    /// </summary>
    public class BingoConfigurationData : IBingoIslandConfigurationData, IInnerData
    {
        public BingoConfigurationData()
        { }

        //////////////////
        // Basic data
        public int Version
        {
            get; set;
        }

        public string Alias
        {
            get; set;
        }

        /// <summary>
        /// Display name
        /// </summary>
        public string Name
        {
            get; set;
        }
        
        /// <summary>
        /// UI resources of island.
        /// </summary>
        public List<ResourceItemData> Resources
        {
            get; set;
        }

        ///////
        // Buy card settings
        public List<BuyCardOptionData> BuyCardOptions
        {
            get; set;
        }

        /////////////////////
        // Promo buy card options
        public List<BuyCardOptionData> PromoBuyCardOptions
        {
            get; set;
        }

        ///////
        // Round settings
        public int RoundStartsIntervalSeconds
        {
            get; set;
        }

        /// <summary>
        /// Min and max range of player count per round
        /// </summary>
        public double[] PlayersRange
        {
            get; set;
        }

        /// <summary>
        /// Min and max range of card with multiplier per round.
        /// </summary>
        public double[] CardMultiplierRange
        {
            get; set;
        }

        /// <summary>
        /// Bingo win ratio - corresponding to number of player that win round
        /// </summary>
        public double BingoWinRatio
        {
            get; set;
        }

        /// <summary>
        /// Calls interval in ms
        /// </summary>
        public int CallsIntervalMilliseconds
        {
            get; set;
        }

        /// <summary>
        /// Number of congrats popups at end of round
        /// </summary>
        public int BingoLastWinBall
        {
            get; set;
        }

        /// <summary>
        /// Number of spots that needed to spawn booster
        /// </summary>
        public int DaubsPerBoosterSpawn
        {
            get; set;
        }

        /// <summary>
        /// Number of balls that should be firstly called no matter what.
        /// </summary>
        public int CooldownBallCalls
        {
            get; set;
        }

        /// <summary>
        /// Number of balls that should be ignored from beginning to guarantee first big win next round
        /// </summary>
        public int AntiCooldownBallCalls
        {
            get; set;
        }

        /// <summary>
        /// Amount of balls after ball that player will still get win before triggering anticooldown. (So instead of 3 turns after winning it's up to 3 turns before win)
        /// </summary>
        public int BadBingoLimit
        {
            get; set;
        }

        //////////////////
        // Rewards
        public int XpPerDaub
        {
            get; set;
        }

        /// <summary>
        /// The lottery lists below are weighted tables the server supplies for round outcomes,
        /// chests, bonus spots and booster spawns.
        /// </summary>
        public List<CardResultLotteryData> CardResultLottery
        {
            get; set;
        }

        public List<CardWinPositionLotteryData> CardWinPositionLottery
        {
            get; set;
        }

        public List<ImproveWinPositionWthBoosterLotteryData> ImproveWinPositionWthBoosterLottery
        {
            get; set;
        }

        public List<ChestTypeLotteryData> ChestTypeLottery
        {
            get; set;
        }

        public List<ChestPayoutConfigData> ChestPayoutConfig
        {
            get; set;
        }

        public List<BonusSpotAmountsLotteryData> BonusSpotAmountsLottery
        {
            get; set;
        }

        public List<BoostersSpawnConfigLotteryData> BoostersSpawnConfigLottery
        {
            get; set;
        }

        /// <summary>
        /// Value to which seed is increased when player enters new room. Design purposes - making sure we never get same rounds on different rooms.
        /// </summary>
        public int RoomAdditionValue
        {
            get; set;
        }

        /// <summary>
        /// Properties applied to game flow.
        /// </summary>
        public SpotsConfigData SpotsConfig
        {
            get;set;
        }

        /// <summary>
        /// Bingo config for full control - the system for designers to conduct the game in the needed way.
        /// </summary>
        public BingoFullControl FullControl
        {
            get; set;
        }

        /// <summary>
        /// Probability related to collection spawn
        /// </summary>
        public List<CollectionsSpawnProbabilityData> CollectionsSpawnProbability
        {
            get; set;
        }

        /// <summary>
        /// Reward item
        /// </summary>
        public RewardItem CollectionReward
        {
            get;
            set;
        }

        /// <summary>
        /// Chest config data.
        /// </summary>
        public ChestConfigData ChestConfig
        {
            get; set;
        }

        /// <summary>
        /// Offers keyed by a string name.
        /// </summary>
        public Dictionary<string, OfferItemConfiguration> Offers
        {
            get; set;
        }
        
        /// <summary>
        /// Daub alert switch and the ball count it uses.
        /// </summary>
        public bool IsDaubAlertOn
        {
            get; set;
        }

        public int DaubAlertBallCount
        {
            get; set;
        }
    }
}
