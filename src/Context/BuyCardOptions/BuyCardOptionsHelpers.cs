/*
 * Describes purchasable card bundles: card count, price in bingo credits and required level.
 * GetOptions hands back the list it receives as is, including null.
 */
using System.Collections.Generic;

namespace Context.BuyCardOptions
{
    public class BuyCardOptionData
    {
        public int cards_count { get; set; }
        public PriceData price { get; set; }
        public int required_level { get; set; }
    }

    public class PriceData
    {
        public int bingo_credits { get; set; }
    }

    public static class BuyCardOptionsHelper
    {
        public static List<BuyCardOptionData> GetOptions(List<BuyCardOptionData> options)
        {
            return options;
        }
    }
}
