namespace Slotmachine.Logic.Models {
    /// <summary>
    /// Describes combination rule of symbols on reels.
    /// </summary>
    public class SymbolsRule {
        /// <summary>
        /// Represents any symbol.
        /// </summary>
        public const byte AnySymbol = 255;

        public SymbolsSet[] SymbolsSets { get; set; }

        /// <summary>
        /// The source rule text that was parsed.
        /// </summary>
        public string Text { get; set; }
    }
}
