/*
 * Read-only configuration for one bingo island: card purchase options, round and call timing,
 * player and card ranges, win ratio and per-round limits. It also holds lottery tables for card
 * results, positions, chests, bonus spots and boosters. Spot, full-control, collection, chest,
 * offer and daub-alert settings complete it.
 */
using Assets.Scripts.Game.ApiModels.Data;
using System.Collections.Generic;
using Context.BingFullControl;
using Context.BuyCardOptions;
using Context.CardPayout;
using Context.CardResult;
using Context.CardWinPosition;
using Context.ImproveWinPositionWithBooster;
using Context.TreasureChestTypeByPosition;
using Context.BonusSpotSpawnAmount;
using Context.BoostersSpawnHit;
using Context.Collections;
using Assets.Scripts.UI.Shop;



namespace Context
{
    public interface IBingoIslandConfigurationData
    {
        string Alias { get; }
        List<BuyCardOptionData> BuyCardOptions { get; }
        List<BuyCardOptionData> PromoBuyCardOptions { get; }
        /// <summary>
        /// This interval is in seconds, while CallsIntervalMilliseconds below is in milliseconds.
        /// </summary>
        int RoundStartsIntervalSeconds { get; }
        double[] PlayersRange { get; }
        double[] CardMultiplierRange { get; }
        double BingoWinRatio { get; }
        int CallsIntervalMilliseconds { get; }
        int BingoLastWinBall { get; }
        int DaubsPerBoosterSpawn { get; }
        int CooldownBallCalls { get; }
        int AntiCooldownBallCalls { get; }
        int BadBingoLimit { get; }
        int XpPerDaub { get; }

        List<CardResultLotteryData> CardResultLottery { get; }
        List<CardWinPositionLotteryData> CardWinPositionLottery { get; }

        List<ImproveWinPositionWthBoosterLotteryData> ImproveWinPositionWthBoosterLottery { get; }
        List<ChestTypeLotteryData> ChestTypeLottery { get; }
        List<ChestPayoutConfigData> ChestPayoutConfig { get; }

        List<BonusSpotAmountsLotteryData> BonusSpotAmountsLottery { get; }
        List<BoostersSpawnConfigLotteryData> BoostersSpawnConfigLottery { get; }

        int RoomAdditionValue { get; }

        /// <summary>
        /// BonusSpots resolves inside namespace Context, so this is
        /// Context.BonusSpots.SpotsConfigData; TreasureChest.ChestConfigData below resolves the
        /// same way.
        /// </summary>
        BonusSpots.SpotsConfigData SpotsConfig { get; }
        BingoFullControl FullControl { get; }
        List<CollectionsSpawnProbabilityData> CollectionsSpawnProbability { get; }
        /// <summary>
        /// This is fully qualified because inside namespace Context a bare RewardItem would resolve
        /// to Context.RewardItem before any using directive is consulted.
        /// </summary>
        Assets.Scripts.Game.ApiModels.Data.RewardItem CollectionReward { get; }

        TreasureChest.ChestConfigData ChestConfig { get; }
        Dictionary<string, OfferItemConfiguration> Offers { get; }

        bool IsDaubAlertOn { get; }
        int DaubAlertBallCount { get; }
    }
}
