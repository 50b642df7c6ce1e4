namespace Rules.Parser {
    using System.Collections.Generic;

    /// <summary>
    /// Parsed paytable rule: its sets in the order of the text. The rule holds when any set holds.
    /// </summary>
    public class SymbolsRule {
        public List<SymbolsSet> SymbolsSets { get; set; }
    }
}
