/*
 * Defines a golden bag lottery entry and draws one booster name from a list of them with
 * Randoms.GetRandomOption. Only entries named in availableBoosterNames are considered, weighted by
 * chance_to_earn.
 */
using TalreBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.BoostersByGoldenBag
{
    public class BoostersByGoldenBagLotteryData
    {
        public string booster_name { get; set; }
        public double chance_to_earn { get; set; }
    }

    public class BoostersByGoldenBagHelper
    {
        public static string GetReward(List<BoostersByGoldenBagLotteryData> boostersByTreasureChestOptions, List<string> availableBoosterNames)
        {
            BoostersByGoldenBagLotteryData result =
                Randoms.GetRandomOption(boostersByTreasureChestOptions, o => availableBoosterNames.Contains(o.booster_name), o => o.chance_to_earn);
            // A null draw is passed on as a null name.
            return result == null ? null : result.booster_name;
        }
    }
}
