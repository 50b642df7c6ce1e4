/*
 * Picks how many bonus spots to spawn for a card count. Each option's card list holds one weight
 * per card count, and options whose list is too short for cardsCount are excluded from the
 * weighted draw.
 */
using System.Collections.Generic;
using TalreBex.Helpers;

namespace Context.BonusSpotSpawnAmount
{
    public static class BonusSpotSpawnAmountHelper
    {
        public static int GetAmount(List<BonusSpotAmountsLotteryData> bonusSpotAmountsOptions, int cardsCount)
        {
            if (bonusSpotAmountsOptions == null)
            {
                return 0;
            }

            if (bonusSpotAmountsOptions.Count == 0)
            {
                return 0;
            }

            // A cardsCount of 3 uses card[2] as the option's weight, and null from the draw gives
            // 0 spots.
            BonusSpotAmountsLotteryData option = Randoms.GetRandomOption(bonusSpotAmountsOptions, o => o.card != null && !(o.card.Count < cardsCount), o => o.card[cardsCount - 1]);
            return option == null ? 0 : option.bonus_spot_count;
        }
    }
}
