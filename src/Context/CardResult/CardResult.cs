/*
 * Draws a card outcome from weighted kind strings and decodes it into a CardResultItem.
 * GetCardResultKind parses every option's kind while filtering, drops kinds that award a booster
 * missing from avaiableBoosters, and weights the rest by probability. The chosen kind is parsed
 * again to build the returned item, and a null draw gives an empty item.
 */
using TalreBex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Context.CardResult
{
    public class CardResultLotteryData
    {
        public string kind { get; set; }
        public double probability { get; set; }
    }

	public class CardResultItem
	{
		public string win_booster_name {get;set;}
		public bool is_win_without_booster {get;set;}
		public bool is_win_with_booster {get;set;}
		public int lose_miss_cells_count {get;set;}
	}

    public static class CardResultHelper
    {
		public static CardResultItem GetCardResultKind(List<CardResultLotteryData> cardResultLotteryOptions, List<string> avaiableBoosters)
		{
			CardResultLotteryData result =
				Randoms.GetRandomOption (cardResultLotteryOptions, o => {

					var cardResult = Parse (o.kind);
					// && binds tighter than ||, so this reads (booster kind AND list non-null AND
					// name listed) OR not a booster kind. With avaiableBoosters ["bomb_booster"],
					// "lose_win_instant_booster" is dropped, "win_win_bomb_booster" kept, and
					// "lose_far" always kept.
					return cardResult.is_win_with_booster && avaiableBoosters != null && avaiableBoosters.Contains (cardResult.win_booster_name) || !cardResult.is_win_with_booster;
				} , o => o.probability);
			// The empty item has both win flags false, 0 miss cells and a null booster name.
			return result == null ? new CardResultItem() : Parse(result.kind);
		}

		/// <summary>
		/// An unknown kind, or null, reaches default and gives the same empty item as a failed
		/// draw. "win_win_" kinds set both win flags, "lose_win_" kinds set only
		/// is_win_with_booster, and the three "lose_" kinds set only the miss count (far 9, close
		/// 7, almost 5).
		/// </summary>
		public static CardResultItem Parse(string cardResultOption) {
			string winBoosterName = null;
			bool isWinWithoutBooster = false;
			bool isWinWithBooster = false;
			int loseMissCellsCount = 0;
			switch (cardResultOption) {
			case "lose_far":
				loseMissCellsCount = 9;
				break;
			case "lose_close":
				loseMissCellsCount = 7;
				break;
			case "lose_almost":
				loseMissCellsCount = 5;
				break;
			case "win":
				isWinWithoutBooster = true;
				break;
			case "win_win_free_spot_booster":
				isWinWithoutBooster = true;
				isWinWithBooster = true;
				winBoosterName = "free_spot_booster";
				break;
			case "win_win_double_free_spot_booster":
				isWinWithoutBooster = true;
				isWinWithBooster = true;
				winBoosterName = "double_free_spot_booster";
				break;
			case "win_win_instant_booster":
				isWinWithoutBooster = true;
				isWinWithBooster = true;
				winBoosterName = "instant_booster";
				break;
			case "win_win_bomb_booster":
				isWinWithoutBooster = true;
				isWinWithBooster = true;
				winBoosterName = "bomb_booster";
				break;
			case "lose_win_free_spot_booster":
				isWinWithBooster = true;
				winBoosterName = "free_spot_booster";
				break;
			case "lose_win_double_free_spot_booster":
				isWinWithBooster = true;
				winBoosterName = "double_free_spot_booster";
				break;
			case "lose_win_instant_booster":
				isWinWithBooster = true;
				winBoosterName = "instant_booster";
				break;
			case "lose_win_bomb_booster":
				isWinWithBooster = true;
				winBoosterName = "bomb_booster";
				break;
			default:
				break;
			}

			return new CardResultItem{
				is_win_with_booster = isWinWithBooster,
				is_win_without_booster = isWinWithoutBooster,
				win_booster_name = winBoosterName,
				lose_miss_cells_count = loseMissCellsCount
			};
		}

    }
}
