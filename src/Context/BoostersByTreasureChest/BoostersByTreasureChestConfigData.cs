/*
 * Defines a treasure chest lottery entry and draws one booster name with Randoms.GetRandomOption.
 * Only entries named in availableBoosterNames are kept, weighted by chance_to_earn, and a null
 * draw comes back as a null name.
 */
using TalreBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.BoostersByTreasureChest
{
    public class BoostersByTreasureChestLotteryData
    {
        public string booster_name { get; set; }
        public double chance_to_earn { get; set; }
    }

    public static class BoostersByTreasureChestHelper
    {
        public static string GetReward(List<BoostersByTreasureChestLotteryData> boostersByTreasureChestOptions, List<string> availableBoosterNames)
        {
            BoostersByTreasureChestLotteryData result =
                Randoms.GetRandomOption(boostersByTreasureChestOptions, o => availableBoosterNames.Contains(o.booster_name), o => o.chance_to_earn);
            return result == null ? null : result.booster_name;
        }
    }
}
