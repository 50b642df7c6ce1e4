/*
 * Holds per-level chest rewards and finds the reward list for a level. GetLevelReward returns null
 * for a null or empty option list, or when no non-null entry has that level. Otherwise it returns
 * the matching entry's reward list, which may itself be null or empty.
 */
using System.Collections.Generic;

namespace Context.RewardByLevel
{
	public class RewardByLevelData
	{
		public RewardByLevelData()
		{
		}

		public int level
		{
			get;
			set;
		}

		public List<RewardByLevelItem> reward
		{
			get;
			set;
		}
	}

	public class RewardByLevelItem
	{
		public RewardByLevelItem()
		{
		}

		public string treasure_chest_type
		{
			get;
			set;
		}
	}

	public static class RewardByLevelHelper
	{
		public static List<RewardByLevelItem> GetLevelReward(List<RewardByLevelData> options, int level)
		{
			if(options == null)
			{
				return null;
			}
			if(options.Count == 0)
			{
				return null;
			}

			var findOption = TalreBex.Helpers.ListHelper.FindElement(options, 
				el => el != null && el.level == level);

			return findOption == null ? null : findOption.reward;
		}
	}
}
