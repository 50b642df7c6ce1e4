namespace Rules {
    using System;
    using System.Collections.Generic;
    using Parser;

    /// <summary>
    /// Parses the text of a paytable rule (PaytableItemData.Rule). Grammar, where spaces between
    /// tokens are ignored and function names are case-insensitive:
    ///     rule     = set { "," set }
    ///     set      = function "(" argument { "," argument } ")"
    ///     function = "line" | "scatter"
    ///     argument = alias { "|" alias }
    /// An alias is a symbol's Alias (any characters but spaces and , ( ) |), or "any" for any
    /// symbol; "|" lists the symbols allowed in one place. A rule holds when any of its sets holds.
    /// line(a1, ..., an) takes 3 arguments, checked on each payline with reels left to right, or 9,
    /// checked on the whole grid with cells row by row; position i must show a symbol of ai.
    /// scatter(a1, ..., an) takes 1 to 9 arguments, checked on the whole grid: n different cells
    /// anywhere, each showing a symbol of its argument.
    /// A wild (a symbol whose Type is not Normal) stands in for an argument that allows a symbol
    /// which is not Unreplaceable.
    /// Examples: "line(seven, seven, seven)", "line(bar1|bar2, bar1|bar2, bar1|bar2)",
    /// "line(cherry, any, any), line(any, cherry, any)", "scatter(bonus, bonus, bonus)".
    /// A malformed rule throws a FormatException that quotes the rule text.
    /// </summary>
    public static class RuleParser {
        private const string Delimiters = ",()|";

        public static SymbolsRule Parse(string text) {
            text = text ?? string.Empty;
            var rule = new SymbolsRule() {
                SymbolsSets = new List<SymbolsSet>()
            };
            int position = 0;
            do {
                rule.SymbolsSets.Add(ParseSet(text, ref position));
            } while (Skip(text, ref position, ','));
            if (position < text.Length) {
                throw Error(text, position, "',' or the end of the rule expected");
            }
            return rule;
        }

        private static SymbolsSet ParseSet(string text, ref int position) {
            string name = ReadWord(text, ref position, "function name");
            FnType functionType;
            switch (name.ToLowerInvariant()) {
                case "line":
                    functionType = FnType.Line;
                    break;
                case "scatter":
                    functionType = FnType.Scatter;
                    break;
                default:
                    throw Error(text, position - name.Length, "unknown function '" + name + "'");
            }
            if (!Skip(text, ref position, '(')) {
                throw Error(text, position, "'(' expected");
            }
            var arguments = new List<List<string>>();
            do {
                var argument = new List<string>();
                do {
                    argument.Add(ReadWord(text, ref position, "symbol alias or 'any'"));
                } while (Skip(text, ref position, '|'));
                arguments.Add(argument);
            } while (Skip(text, ref position, ','));
            if (!Skip(text, ref position, ')')) {
                throw Error(text, position, "',' or ')' expected");
            }
            if (functionType == FnType.Line && arguments.Count != 3 && arguments.Count != 9) {
                throw Error(text, position, "line takes 3 or 9 arguments, not " + arguments.Count);
            }
            if (functionType == FnType.Scatter && arguments.Count > 9) {
                throw Error(text, position, "scatter takes 1 to 9 arguments, not " + arguments.Count);
            }
            return new SymbolsSet() {
                FunctionType = functionType,
                Arguments = arguments
            };
        }

        private static string ReadWord(string text, ref int position, string what) {
            SkipSpaces(text, ref position);
            int start = position;
            while (position < text.Length && !char.IsWhiteSpace(text[position]) && Delimiters.IndexOf(text[position]) < 0) {
                position++;
            }
            if (position == start) {
                throw Error(text, position, what + " expected");
            }
            return text.Substring(start, position - start);
        }

        /// <summary>
        /// Moves past the next character when it is the given one, spaces before it included.
        /// </summary>
        private static bool Skip(string text, ref int position, char c) {
            SkipSpaces(text, ref position);
            if (position < text.Length && text[position] == c) {
                position++;
                return true;
            }
            return false;
        }

        private static void SkipSpaces(string text, ref int position) {
            while (position < text.Length && char.IsWhiteSpace(text[position])) {
                position++;
            }
        }

        private static FormatException Error(string text, int position, string message) {
            return new FormatException(string.Format("Paytable rule \"{0}\": {1} at position {2}", text, message, position));
        }
    }
}
