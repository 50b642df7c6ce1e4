/*
 * Holds spawn settings for each booster and answers two questions about them. GetChanceHit looks
 * up the chance_hit list of a named booster through ListHelper.FindElement, ignoring null entries.
 * GetBoosterNameForSpawn makes a weighted random pick with Randoms.GetRandomOption, restricted to
 * names in availableBoosters and weighted by spawn_probability.
 */
using TalreBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.BoostersSpawnHit
{
    public class BoostersSpawnConfigLotteryData
    {
        public string booster_name { get; set; }
        public double spawn_probability { get; set; }
        public List<double> chance_hit { get; set; }
    }

    public static class BoostersSpawnHelper
    {
        /// <summary>
        /// Null, empty and no-match inputs all return null, so a caller cannot tell them apart from
        /// the result alone.
        /// </summary>
        public static List<double> GetChanceHit(List<BoostersSpawnConfigLotteryData> boostersSpawnOptions, string boosterName)
        {
            if (boostersSpawnOptions == null)
            {
                return null;
            }
            if (boostersSpawnOptions.Count == 0)
            {
                return null;
            }

            // The name is compared with string ==, so a null boosterName matches an entry whose
            // booster_name is null.
            BoostersSpawnConfigLotteryData result = ListHelper.FindElement(boostersSpawnOptions, el => el != null && el.booster_name == boosterName, 0);
            if (result == null)
            {
                return null;
            }

            return result.chance_hit;
        }

        public static string GetBoosterNameForSpawn(List<BoostersSpawnConfigLotteryData> boostersSpawnOptions, List<string> availableBoosters)
        {
            // A null draw gives a null name.
            BoostersSpawnConfigLotteryData result = Randoms.GetRandomOption(boostersSpawnOptions, o => availableBoosters.Contains(o.booster_name), o => o.spawn_probability);
            return result == null ? null : result.booster_name;
        }
    }
}
