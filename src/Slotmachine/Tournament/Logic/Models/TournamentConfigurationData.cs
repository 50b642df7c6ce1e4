/*
 * Configuration model for tournaments: fixed start point, duration and countdown values, plus
 * probability-weighted tables for restrictions and for spin and bet settings with nested rewards,
 * prize pool ranges and place coefficients.
 */
using System.Collections.Generic;

namespace Slotmachine.Tournament.Logic.Models
{
    public class TournamentConfigurationData
    {
        /// <summary>
        /// These three values are fixed in code; having only getters, they cannot be assigned.
        /// </summary>
        public int StartPoint
        {
            get { return 0; }
        }

        public int Duration
        {
            get { return 300; }
        }

        public int DurationToStart
        {
            get { return 11; }
        }

        public List<RestrictionItemData> RestrictionProbabilities { get; set; }

        public List<SettingItemData> SettingsProbabilities { get; set; }

        public List<List<int>> PrizePoolRanges { get; set; }

        public double Place1Coefficient { get; set; }

        public double Place2Coefficient { get; set; }

        public double Place3Coefficient { get; set; }

        public List<double> PlaceCoefficients { get; set; }

        /// <summary>
        /// Passed to Lottery.Random, the Probability fields act as relative weights, since it
        /// scales its draw by their total.
        /// </summary>
        public class RestrictionItemData
        {
            public double Probability { get; set; }

            public int Restriction { get; set; }

            public double Coefficient { get; set; }
        }

        public class SettingItemData
        {
            public double Probability { get; set; }

            public int Spins { get; set; }

            public int Bet { get; set; }

            public List<RewardItemData> RewardProbabilities { get; set; }
        }

        public class RewardItemData
        {
            public double Probability { get; set; }

            public int Reward { get; set; }
        }
    }
}
