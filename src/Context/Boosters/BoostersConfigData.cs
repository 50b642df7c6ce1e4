namespace Context.Boosters
{
    /// <summary>
    /// Links a booster name to its quality, used when turning a quality reward into a booster.
    /// </summary>
    public class BoostersConfigData
    {
        /// <summary>
        /// role to DataClasses/Boosters/BoostersConfigData
        /// </summary>
        public string booster_name { get; set; }

        /// <summary>
        /// role to DataClasses/Boosters/BoostersConfigData
        /// </summary>
        public string booster_quality { get; set; }
    }
}
