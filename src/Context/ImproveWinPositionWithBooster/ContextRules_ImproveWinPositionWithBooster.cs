/*
 * Converts a booster into a random number of win-position steps. GetKindOfImprove gives
 * Randoms.GetRandomOption only the entries whose boosters map contains the booster, supplying that
 * map's value for it. It then maps the chosen kind through Parse: "lot_improve" draws
 * RandomRange(3,4), "little_improve" draws RandomRange(1,2), and anything else gives 0. An empty
 * booster name or no chosen entry also gives 0.
 */
using System.Collections.Generic;

namespace Context.ImproveWinPositionWithBooster
{
	public class ImproveWinPositionWthBoosterLotteryData
	{
		public ImproveWinPositionWthBoosterLotteryData()
		{
		}

		public string kind
		{
			get;
			set;
		}

		public Dictionary<string, double> boosters
		{
			get;
			set;
		}
	}

	public static class ImproveWinPositionWithBoosterHelper
	{
		public static int GetKindOfImprove(List<ImproveWinPositionWthBoosterLotteryData> improveWinPositionWthBoosterOptions, string boosterName)
		{
			if(string.IsNullOrEmpty(boosterName))
			{
				return 0;
			}

			var winner = TalreBex.Helpers.Randoms.GetRandomOption(
				improveWinPositionWthBoosterOptions, 
				(o) =>
				{
					return o.boosters != null && o.boosters.ContainsKey(boosterName);
				}, 
				(o) =>
				{
					return o.boosters[boosterName];
				});

			return winner == null ? 0 : Parse(winner.kind);
		}

		private static int Parse(string improvementResultOption)
		{
			switch (improvementResultOption)
			{
				case "lot_improve": return TalreBex.Helpers.Randoms.RandomRange(3,4);
				case "little_improve": return TalreBex.Helpers.Randoms.RandomRange(1,2);
				case "no_improve": return 0;
				default: return 0;
			}
		}
	}
}
