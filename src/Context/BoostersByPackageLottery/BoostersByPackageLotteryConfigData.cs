/*
 * Picks a booster name from a package lottery whose weighted tables are keyed by string. The
 * public GetReward picks a table from the restriction's Weight and Quality and takes the allowed
 * names from the booster config through BoostersHelpers. It then hands both to the private
 * overload, which draws on chance_to_earn among options whose name is allowed. A null argument or
 * a missing table key gives null.
 */
using Context.Boosters;
using TalreBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.BoostersByPackageLottery
{
    public class BoostersByPackageLotteryData
    {
        public string booster_name { get; set; }
        public double chance_to_earn { get; set; }
    }

    public class BoosterRestrictionData
    {
        public string Quality { get; set; }
        
        public string Weight { get; set; }
    }

    public class BoostersByPackageLotteryHelper
    {
        /// <summary>
        /// Takes ICollection so either list produced by BoostersHelpers can be passed as the
        /// allowed names.
        /// </summary>
        private static string GetReward(List<BoostersByPackageLotteryData> boostersByTreasureChestOptions, ICollection<string> availableBoosterNames)
        {
            BoostersByPackageLotteryData result =
                Randoms.GetRandomOption(boostersByTreasureChestOptions, o => availableBoosterNames.Contains(o.booster_name), o => o.chance_to_earn);
            return result == null ? null : result.booster_name;
        }

        public static string GetReward(Dictionary<string, List<BoostersByPackageLotteryData>> boostersByPackageLottery, BoosterRestrictionData boosterRestrictionData, List<BoostersConfigData> boostersConfig)
        {
            if (boostersByPackageLottery == null)
            {
                return null;
            }
            if (boosterRestrictionData == null)
            {
                return null;
            }
            if (boostersConfig == null)
            {
                return null;
            }
            // Weight "default" or "guarantee" reads the "default" table, and any other weight
            // reads the table keyed by the quality itself. For example, Weight "boosted" with
            // Quality "rare" reads table "rare".
            var weightType = boosterRestrictionData.Weight == "default" || boosterRestrictionData.Weight ==  "guarantee"
                ? "default"
                : boosterRestrictionData.Quality;

            // A "random" quality always uses the "default" table, overriding the quality-keyed
            // choice above.
            if (boosterRestrictionData.Quality == "random")
            {
                weightType = "default";
            }

            if (!boostersByPackageLottery.ContainsKey(weightType))
            {
                return null;
            }

            var options = boostersByPackageLottery[weightType];

            // Only a "guarantee" weight with a concrete quality narrows the names to that quality.
            // For example, Weight "guarantee" with Quality "epic" draws from the "default" table
            // but only among epic boosters, while every other case allows every configured name.
            var guarantedQuality = boosterRestrictionData.Weight == "guarantee" && boosterRestrictionData.Quality != "random"
                ? boosterRestrictionData.Quality
                : null;
            
            var names = guarantedQuality != null
                ? BoostersHelpers.GetBoostersByQuality(boostersConfig, guarantedQuality)
                : BoostersHelpers.GetBoosterNames(boostersConfig);

            return GetReward(options, names);

        }
    }
}
