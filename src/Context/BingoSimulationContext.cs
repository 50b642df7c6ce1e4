/*
 * Plain settings holder for a bingo simulation, with no behaviour. Each setting is a public field
 * preceded by a bool of the same name with an Is prefix.
 */
using System.Collections.Generic;
using Context.CardResult;

namespace Context {
	public class BingoSimulationContext {
		public bool IsRoundStartsIntervalSeconds;
		public int RoundStartsIntervalSeconds;

		public bool IsBingoLastWinBall;
		public int BingoLastWinBall;

		public bool IsBingoWinRatio;
		public double BingoWinRatio;

		public bool IsPlayersRange;
		/// <summary>
		/// The player range and the card multiplier range below are each given as a From and a To
		/// double.
		/// </summary>
		public double PlayersRangeFrom;
		public double PlayersRangeTo;

		public bool IsCardMultiplierRange;
		public double CardMultiplierRangeFrom;
		public double CardMultiplierRangeTo;

		public bool IsBonusSpotSpawn;
		public List<string> BonusSpotSpawn;

		public bool IsCardResultItems;
		public List<CardResultItem> CardResultItems;

		public bool IsCardPosition;
		public int CardPosition;

		public bool IsImproveCardPositions;
		public int ImproveCardPositions;
	}
}
