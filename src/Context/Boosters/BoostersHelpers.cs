/*
 * Turns a list of booster configuration entries into plain string lists: the names having a given
 * quality, the distinct qualities, or the distinct names. Each method returns null for a null or
 * empty input list and skips null entries. Otherwise it returns a new list in first-seen order,
 * which can be empty when nothing matches. The package lottery code uses these name lists to limit
 * which boosters its weighted draw may pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.Boosters
{
    public static class BoostersHelpers
    {
        /// <summary>
        /// Quality is compared with string ==, which is ordinal and case-sensitive, and a null
        /// quality matches entries whose booster_quality is null. Duplicate names are kept here,
        /// unlike in the two methods below.
        /// </summary>
        public static List<string> GetBoostersByQuality(List<BoostersConfigData> boostersConfigOptions, string quality)
        {
            if (boostersConfigOptions == null)
            {
                return null;
            }
            if (boostersConfigOptions.Count == 0)
            {
                return null;
            }
            List<string> result = new List<string>();
            for (int i = 0; i < boostersConfigOptions.Count; i++)
            {
                BoostersConfigData item = boostersConfigOptions[i];
                if (item == null)
                {
                    continue;
                }

                if (item.booster_quality == quality)
                {
                    result.Add(item.booster_name);
                }
            }
            return result;
        }

        public static List<string> GetBoosterQualities(List<BoostersConfigData> boostersConfigOptions)
        {
            if (boostersConfigOptions == null)
            {
                return null;
            }
            if (boostersConfigOptions.Count == 0)
            {
                return null;
            }
            List<string> result = new List<string>();
            for (int i = 0; i < boostersConfigOptions.Count; i++)
            {
                BoostersConfigData item = boostersConfigOptions[i];
                if (item == null)
                {
                    continue;
                }

                // The Contains check keeps each quality once, so entries with qualities [rare,
                // common, rare] give [rare, common]; a null booster_quality can also be added,
                // once.
                if (!result.Contains(item.booster_quality))
                {
                    result.Add(item.booster_quality);
                }
            }
            return result;
        }

        public static List<string> GetBoosterNames(List<BoostersConfigData> boostersConfigOptions)
        {
            if (boostersConfigOptions == null)
            {
                return null;
            }
            if (boostersConfigOptions.Count == 0)
            {
                return null;
            }
            List<string> result = new List<string>();
            for (int i = 0; i < boostersConfigOptions.Count; i++)
            {
                BoostersConfigData item = boostersConfigOptions[i];
                if (item == null)
                {
                    continue;
                }

                // Same first-seen de-duplication as for qualities, applied to booster_name.
                if (!result.Contains(item.booster_name))
                {
                    result.Add(item.booster_name);
                }
            }
            return result;
        }
    }
}
