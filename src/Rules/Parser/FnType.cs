namespace Rules.Parser {
    /// <summary>
    /// Function of a symbols set in a paytable rule; RuleParser describes both.
    /// </summary>
    public enum FnType {
        /// <summary>
        /// One argument per position: 3 for a payline, reels left to right, or 9 for the whole
        /// grid, cells row by row.
        /// </summary>
        Line = 0,
        /// <summary>
        /// Arguments are placed on different cells anywhere on the whole grid.
        /// </summary>
        Scatter = 1
    }
}
