/*
 * Draws bonus-spot outcomes from a SpotsConfigData: which spot type spawns and, for a spot type, a
 * weighted reward option whose entries become reward items. Missing configuration, unknown types
 * and empty options give null.
 */
using System.Collections.Generic;
using TalreBex.Helpers;

namespace Context.BonusSpots
{
    public static class BonusSpotsHelper
    {
        public static string GetSpotSpawn(SpotsConfigData config)
        {
            if (config == null)
            {
                return null;
            }

            if (config.SpotSpawnProbabilities == null)
            {
                return null;
            }

            // Every spawn option is eligible, weighted by its probability.
            SpotsSpawnProbabilityData res = Randoms.GetRandomOption(config.SpotSpawnProbabilities, o => true, o => o.probability);
            return res == null ? null : res.spot_name;
        }

        public static List<SpotRewardItem> GetRewardForTreasureChestType(SpotsConfigData config, string spotType, System.Func<SpotRewardItem, List<SpotRewardItem>> tranformFunc)
        {
            if (string.IsNullOrEmpty(spotType))
            {
                return null;
            }

            if (config == null)
            {
                return null;
            }

            if (config.SpotRewardsLottery == null)
            {
                return null;
            }

            if (!config.SpotRewardsLottery.ContainsKey(spotType))
            {
                return null;
            }

            // Rewards are keyed by spot type, and one weighted option is drawn from the type's
            // list.
            List<SpotRewardOptionData> spotRewards = config.SpotRewardsLottery[spotType];

            if (spotRewards == null)
            {
                return null;
            }

            SpotRewardOptionData option = Randoms.GetRandomOption(spotRewards, o => true, o => o.probability);

            if (option == null)
            {
                return null;
            }

            if (option.reward == null)
            {
                return null;
            }

            if (option.reward.Count == 0)
            {
                return null;
            }

            List<SpotRewardItem> res = new List<SpotRewardItem>();
            for (int i = 0; i < option.reward.Count; i++)
            {
                SpotRewardData data = option.reward[i];
                if (data == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(data.type))
                {
                    continue;
                }

                // Each entry's amount is drawn between value_from and value_to. Zero amounts and
                // untyped entries are dropped, so the list can end up empty.
                int value = Randoms.RandomRange(data.value_from, data.value_to);
                if (value == 0)
                {
                    continue;
                }

                SpotRewardItem rewarditem = new SpotRewardItem()
                {
                    type = data.type,
                    value = value,
                };
                // The returned list is kept, and the caller's transform is passed along with each
                // item.
                res = RewardItem.AddRewardItem(res, rewarditem, tranformFunc);
            }

            return res;
        }
    }
}
