namespace Slotmachine.Logic.Models {
    /// <summary>
    /// For example, with a main multiplier of 2, a Multiplier of 0.5 and 3 appearances, the total
    /// is 2 + 0.5 * 3 = 3.5.
    /// </summary>
    public class ExpandSymbolData {
        public ExpandSymbolData() {
        }

        /// <summary>
        /// Type: 'string'.
        /// Alias symbol name.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Type: 'double'.
        /// Coef of chanse for showing symbol.
        /// </summary>
        public double Probability { get; set; }

        /// <summary>
        /// Type: 'float'.
        /// Coef by which will be multiplier increased eash time when this symbol appears.
        /// Total multiplier = MainMultiplier + ThisMultiplier * SymbolsAppearanceCount.
        /// </summary>
        public float Multiplier { get; set; }
    }
}
