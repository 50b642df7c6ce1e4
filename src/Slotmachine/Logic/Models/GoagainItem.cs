namespace Slotmachine.Logic.Models {

    /// <summary>
    /// The multiplier is drawn between MinMultiplier and MaxMultiplier.
    /// </summary>
    public class GoagainItem {
        public GoagainItem() {
        }

        /// <summary>
        /// Type: 'float'.
        /// Minimum value of random multiplier.
        /// </summary>
        public float MinMultiplier { get; set; }

        /// <summary>
        /// Type: 'float'.
        /// Maximum value of random multiplier.
        /// </summary>
        public float MaxMultiplier { get; set; }

        /// <summary>
        /// new mechanic values
        /// </summary>
        public float[] Probabilities { get; set; }
    }
}
