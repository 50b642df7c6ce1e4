/*
 * Picks a chest type for a position by finding the entry for that position and turning its
 * type-to-number map into pairs for a random draw that uses the numbers as weights; every missing
 * step returns null.
 */
using System;
using System.Collections.Generic;
using TalreBex.Helpers;

namespace Context.TreasureChestTypeByPosition
{
    public static class TreasureChestTypeByPositionHelper
    {
        public static string GetTreasureChestType(List<ChestTypeLotteryData> treasureChestTypeOptions, int position)
        {
            if (treasureChestTypeOptions == null) return null;
            if (treasureChestTypeOptions.Count == 0) return null;

            var ct = ListHelper.FindElement(treasureChestTypeOptions, el => el.position == position, 0); 

            if (ct == null) return null;
            if (ct.type == null) return null;

            var cts = new List<Tuple<string, double>>();

            foreach (var kv in ct.type)
            {
                cts.Add(new Tuple<string, double>(kv.Key, kv.Value));
            }
            
            // Pairs with a null type name fail the predicate; each pair's number is passed as its
            // weight.
            var res = Randoms.GetRandomOption(cts, o => o.Item1 != null, o=> o.Item2);
            return res == null ? null : res.Item1;
        }
    }
}
