namespace Rules.Parser {
    using System.Collections.Generic;

    /// <summary>
    /// One set of a rule as written: its function and, per argument, the aliases it allows
    /// ("any" allows any symbol).
    /// </summary>
    public class SymbolsSet {
        public FnType FunctionType { get; set; }
        public List<List<string>> Arguments { get; set; }
    }
}
