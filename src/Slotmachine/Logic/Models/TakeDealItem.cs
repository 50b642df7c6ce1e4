namespace Slotmachine.Logic.Models {
    
    /// <summary>
    /// One step of the double-or-nothing offer.
    /// </summary>
    public class TakeDealItem {
        public TakeDealItem() {
        }

        /// <summary>
        /// Type: 'float'.
        /// Current reward multiplier.
        /// </summary>
        public float Multiplier { get; set; }

        /// <summary>
        /// Type: 'float'.
        /// Specific chance of success in current Deal Step.
        /// </summary>
        public float WinProbability { get; set; }
    }
}
