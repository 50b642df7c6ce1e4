namespace Slotmachine.Logic.Models {

    /// <summary>
    /// Entries of one wheel share a 100% probability total.
    /// </summary>
    public class WheelOfFortuneItem {
        /// <summary>
        /// Type: 'string'.
        /// Specific alias name.
        /// </summary>
        public string Alias;

        /// <summary>
        /// Type 'string'.
        /// Unseen bonus description.
        /// </summary>
        public string Description;

        /// <summary>
        /// Type: 'int'.
        /// Specific multiplier for sending by this element the current total reward is multiplied by this value.
        /// </summary>
        public int Multiplier;

        /// <summary>
        /// Type: 'double'.
        /// Specific chance of falling bonus in current bonus series.
        /// The sum of probabilities must be equal to 100%.
        /// </summary>
        public double Probability;

    }
}
