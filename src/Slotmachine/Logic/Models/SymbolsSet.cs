namespace Slotmachine.Logic.Models {
    using Rules.Parser;

    /// <summary>
    /// Describes rule function with processing arguments.
    /// </summary>
    public class SymbolsSet {
        public SymbolsSet() {
        }

        /// <summary>
        /// Arguments are byte symbol sets, where 255 (SymbolsRule.AnySymbol) matches any symbol.
        /// </summary>
        public FnType FunctionType { get; set; }
        public byte[][] Arguments { get; set; }
    }
}
