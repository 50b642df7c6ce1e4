/*
 * Result of matching one rule. Shared static instances stand for no match, with or without
 * anticipation.
 */
namespace Slotmachine.Logic.Models {
    public class MatchResult {
        /// <summary>
        /// Shared and mutable: setting a property on it changes it for every user.
        /// </summary>
        public static MatchResult Fall = new MatchResult();
        public static MatchResult FallAnticipation = new MatchResult() {
            IsAnticipation = true
        };

        public MatchResult() {
        }

        public bool IsWin { get; set; }
        public byte[][] Order { get; set; }

        public int[] Replacers { get; set; }

        public bool IsAnticipation { get; set; }

        public PaytableItem PaytableItem { get; set; }
    }
}
