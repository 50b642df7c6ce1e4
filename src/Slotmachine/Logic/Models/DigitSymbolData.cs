namespace Slotmachine.Logic.Models {
    /// <summary>
    /// Entries of one series share a 100% probability total.
    /// </summary>
    public class DigitSymbolData {
        public DigitSymbolData() {
        }

        /// <summary>
        /// Type: 'byte'.
        /// Specific value.
        /// </summary>
        public byte Value { get; set; }

        /// <summary>
        /// Type: 'string'.
        /// Specific alias name.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Type: 'double'.
        /// Specific chance of falling this specific value in current digit symbols series.
        /// The sum of probabilities must be equal to 100%.
        /// </summary>
        public double Probability { get; set; }

        /// <summary>
        /// Type: 'bool'.
        /// Specific value is also a multiplier in game logic.
        /// </summary>
        public bool IsMultiplier { get; set; }
    }
}
