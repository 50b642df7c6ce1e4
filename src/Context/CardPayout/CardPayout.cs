/*
 * Maps a card position to its treasure chest reward by finding the config entry whose position
 * equals the one given, skipping null entries.
 */
using TalreBex.Helpers;
using System.Collections.Generic;

namespace Context.CardPayout
{
    public class ChestPayoutConfigData
    {
        public int position { get; set; }
        public ChestPayoutRewardData reward { get; set; }
    }
    public class ChestPayoutRewardData
    {
        public int treasure_chests { get; set; }
    }
    public static class CardPayoutHelper
    {
        public static ChestPayoutRewardData GetPayOut(List<ChestPayoutConfigData> chestPayoutOptions, int position)
        {
            if (chestPayoutOptions == null)
            {
                return null;
            }
            if (chestPayoutOptions.Count == 0)
            {
                return null;
            }

            // Three outcomes exist: null or empty config gives null, a position with no entry
            // gives a fresh reward with treasure_chests 0, and a match returns that entry's
            // reward, which may itself be null.
            ChestPayoutConfigData result = ListHelper.FindElement(chestPayoutOptions, el => el != null && el.position == position, 0);
            return result == null ? new ChestPayoutRewardData() : result.reward;
        }
    }
}
