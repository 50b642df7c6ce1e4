/*
 * Plain data classes for bingo card results, treasure chest results and per-player statistics,
 * with no behaviour of their own.
 */
using System.Collections.Generic;

namespace Context.BingFullControl {
	public class BingoFullControl {
		public List<BingoCardResultItem> CardResults { get; set; }
		public List<BingoTreasureChestResultItem> TreasureChestResults { get; set; }
	}

	/// <summary>
	/// Uses public fields rather than properties, unlike the other classes in this file.
	/// </summary>
	public class BingoCardResultItem {
		public string result;
		public int place;
		public int place_with_booster;
		public int treasure_chests;
	}
	public class BingoTreasureChestResultItem {
		public string chest_type;
		public Dictionary<string,int> reward;
	}

	public class BingoFullControlStatItem {
		public int BingoCardsPlayed { get; set; }
		public string BingoAlias { get; set; }
		public int TreasureChestsWon { get; set; }
	}

	/// <summary>
	/// Pairs one card's result with the treasure chest results that belong to it.
	/// </summary>
	public class BingoCardFullControlResult {
		public BingoCardResultItem BingoCardResultItem { get; set; }
		public List<BingoTreasureChestResultItem> TreasureChestResults { get; set; }
	}
}
