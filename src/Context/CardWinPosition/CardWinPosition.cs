/*
 * Draws a winning card position by weighted lottery on probability, considering only entries whose
 * position is at most maxPosition. A null draw returns -1, which callers must treat as no
 * position.
 */
using TalreBex.Helpers;
using System.Collections.Generic;

namespace Context.CardWinPosition
{
    public class CardWinPositionLotteryData
    {
        public int position { get; set; }
        public double probability { get; set; }
    }

    public static class CardWinPositionHelper
    {
        public static int GetPosition(List<CardWinPositionLotteryData> cardWinPositionOptions, int maxPosition)
        {
            CardWinPositionLotteryData result =
                Randoms.GetRandomOption(cardWinPositionOptions, o => o.position <= maxPosition, o => o.probability);
            return result == null ? -1 : result.position;
        }
    }
}
