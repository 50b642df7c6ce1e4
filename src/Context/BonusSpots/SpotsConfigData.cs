namespace Context.BonusSpots
{
    using System.Collections.Generic;

    /// <summary>
    /// Spot spawn weights and, per spot name, the weighted reward options.
    /// </summary>
    public class SpotsConfigData
    {
        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public List<SpotsSpawnProbabilityData> SpotSpawnProbabilities { get; set; }

        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public Dictionary<string, List<SpotRewardOptionData>> SpotRewardsLottery { get; set; }
    }

    /// <summary>
    /// One spawnable spot name with its relative weight.
    /// </summary>
    public class SpotsSpawnProbabilityData
    {
        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public string spot_name { get; set; }

        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public double probability { get; set; }
    }

    /// <summary>
    /// One weighted reward set for a spot.
    /// </summary>
    public class SpotRewardOptionData
    {
        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public double probability { get; set; }

        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public List<SpotRewardData> reward { get; set; }
    }

    /// <summary>
    /// One reward type whose amount is rolled between value_from and value_to.
    /// </summary>
    public class SpotRewardData
    {
        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public int value_from { get; set; }
        
        /// <summary>
        /// role to Assets/Scripts/Game/_Contexts/BonusSpots/SpotsConfigData
        /// </summary>
        public int value_to { get; set; }
    }
}
