using System.Collections.Generic;
using Assets.Scripts.Game.Bingo.Chat;
using Context;
using Context.AdditionalValueByLevel;
using Context.AdditionalValueByRounds;
using Context.Boosters;
using Context.BoostersByGoldenBag;
using Context.BoostersByPackageLottery;
using Context.BoostersByTreasureChest;
using Context.CardPayout;
using Context.RewardByLevel;
using Context.TreasureChest;
using TalreBex;
using Slotmachine.Loby.Models;

namespace Assets.Scripts.Game.ApiModels.Data
{
    /// <summary>
    /// Global game configuration shared by bingo and slots, including achievement, freebie and
    /// promotion configs.
    /// </summary>
    public class GameConfigurationData : IBingoGameConfigurationData
    {
        public GameConfigurationData()
        {

        }

        /// <summary>
        /// Configuration version.
        /// </summary>
        public int Version
        {
            get; set;
        }

        public List<LevelConfigItem> LevelsConfigurations
        {
            get; set;
        }

        public List<BonusConfigItem> Bonuses
        {
            get; set;
        }

        /// <summary>
        /// Bingo island entries shown in the lobby.
        /// </summary>
        public List<BingoLobbyConfigItem> BingoLobby
        {
            get; set;
        }

        /// <summary>
        /// Triggers that decide when popups are shown.
        /// </summary>
        public List<TriggerItem> Triggers
        {
            get; set;
        }

        public List<PopupConfiguration> Popups
        {
            get; set;
        }

        /// <summary>
        /// Currently only purchase data to carry from induced popops.
        /// </summary>
        public OfferItemConfiguration InRoundBoosterOffer
        {
            get; set;
        }

        public ShopConfigurationData Shop
        {
            get; set;
        }

        public List<AdvertisingItemData> AdvertisingData
        {
            get; set;
        }

        /// <summary>
        /// Texts for local notifications.
        /// </summary>
        public List<NotificationItem> LocalNotifications {
            get; set;
        }

        public DailyBonusSettings DailyBonusSettings
        {
            get; set;
        }

        /// <summary>
        /// Time (seconds) before game is going websocket reconnecting and reloading meta data, if it is`not bee in crashed state
        /// </summary>
        public int ApplicationReloadTime
        {
            get; set;
        }


        //////////////////////////
        // Slot game configuration
        /// <summary>
        /// Defines coefficient to convert coins amount to EXP.
        /// </summary>
        public float SlotCoinPerExpPoint
        {
            get;
            set;
        }

        public List<RewardByLevelData> RewardByLevel
        {
            get; set;
        }

        public List<AdditionalValueByLevelData> AdditionalValueByLevel
        {
            get; set;
        }

        public List<AdditionalValueByRoundsData> AdditionalValueByRounds
        {
            get; set;
        }

        public List<ChestPayoutConfigData> PromoChestPayoutConfig
        {
            get; set;
        }

        public ChestConfigData ChestConfig
        {
            get; set;
        }

        public List<BoostersConfigData> BoostersConfig
        {
            get; set;
        }

        /// <summary>
        /// Temporary solution until we have decide how to manage chat messages.
        /// </summary>
        public List<ChatMessagesConfiguration> ChatMassagesConfig
        {
            get; set;
        }

        public List<BoostersByTreasureChestLotteryData> BoostersByTreasureChestLottery
        {
            get; set;
        }

        public List<BoostersByGoldenBagLotteryData> BoostersByGoldenBagLottery
        {
            get; set;
        }

        /// <summary>
        /// Booster lottery tables keyed by package.
        /// </summary>
        public Dictionary<string, List<BoostersByPackageLotteryData>> BoostersByPackageLottery
        {
            get; set;
        }

        /// <summary>
        /// Duration of hourly bonus unlocks in seconds.
        /// </summary>
        public int HourlyBonusDurationSeconds
        {
            get; set;
        }
        
        /// <summary>
        /// Slot machine lobby entries and the bet levels available.
        /// </summary>
        public List<LobbyConfigItem> SlotmachineLobby
        {
            get; set;
        }

        public List<BetConfigItem> Bets
        {
            get; set;
        }

        public RiggedSettings RiggedSettings
        {
            get; set;
        }

        /// <summary>
        /// Config for achievements. Play and win.
        /// </summary>
        public List<AchievementConfigType> AchievementData
        {
            get;set;
        }

        /// <summary>
        /// Freebies promo codes config
        /// </summary>
        public List<FreebieConfigType> FreebiesData
        {
            get;set;
        }

        public List<PromotionConfigType> PromotionsData
        {
            get;set;
        }
    }
}
