using System.Collections.Generic;
namespace Context.BonusSpotSpawnAmount
{
    public class BonusSpotAmountsLotteryData
    {
        /// <summary>
        /// role to DataClasses/BonusSpotSpawnAmount/BonusSpotAmountsLotteryData
        /// </summary>
        public int bonus_spot_count { get; set; }

        /// <summary>
        /// role to DataClasses/BonusSpotSpawnAmount/BonusSpotAmountsLotteryData
        /// </summary>
        public List<double> card { get; set; }
    }
}
