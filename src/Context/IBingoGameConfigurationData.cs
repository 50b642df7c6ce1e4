/*
 * Read-only game-wide configuration: rewards by level, additional values by level and rounds,
 * promo chest payouts, chest and booster configs, and booster lotteries drawn by chest, golden bag
 * and package.
 */
using System.Collections.Generic;
using Context.AdditionalValueByLevel;
using Context.AdditionalValueByRounds;
using Context.CardPayout;
using Context.Boosters;
using Context.BoostersByPackageLottery;
using Context.TreasureChest;
using Context.BoostersByGoldenBag;
using Context.BoostersByTreasureChest;


namespace Context
{
    public interface IBingoGameConfigurationData
    {
        List<RewardByLevel.RewardByLevelData> RewardByLevel { get; }
        List<AdditionalValueByLevelData> AdditionalValueByLevel { get; }
        List<AdditionalValueByRoundsData> AdditionalValueByRounds { get; }


        List<ChestPayoutConfigData> PromoChestPayoutConfig { get; }
        ChestConfigData ChestConfig { get; }
        List<BoostersConfigData> BoostersConfig { get; }
        List<BoostersByTreasureChestLotteryData> BoostersByTreasureChestLottery { get; }
        List<BoostersByGoldenBagLotteryData> BoostersByGoldenBagLottery { get; }
        /// <summary>
        /// This is the only member with a setter; its lists are keyed by string, and the indexer
        /// throws KeyNotFoundException for an absent key.
        /// </summary>
        Dictionary<string, List<BoostersByPackageLotteryData>> BoostersByPackageLottery { get; set; }
    }
}
