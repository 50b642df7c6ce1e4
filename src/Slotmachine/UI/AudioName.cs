/*
 * String keys for slot machine sounds, kept as constants so every caller uses one spelling.
 */
namespace Slotmachine.UI
{
    public static class AudioName
    {
        /// <summary>
        /// Keys are dotted names, and all but one start with the slotmachine prefix.
        /// </summary>
        public const string Spin = "slotmachine.spin";
        public const string Ambience = "slotmachine.ambience";
        public const string SpecialFeatureAnnouncement = "slotmachine.special_feature_announcement";
        public const string SmallWin = "slotmachine.small_win";
        public const string BigWin = "slotmachine.big_win";
        public const string MegaWin = "slotmachine.mega_win";
        public const string SlotBackground = "slotmachine.background";
        public const string JackpotWin = "slotmachine.jackpot_win";
        public const string ExpandingWild = "slotmachine.expanding_wild";
        public const string GoAgain = "slotmachine.goagain";
        /// <summary>
        /// Only key here under the general prefix rather than slotmachine.
        /// </summary>
        public const string PopupAppear = "general.popupappear";
        /// <summary>
        /// Deeper dotted key than the rest, nesting bonus and game under slotmachine.
        /// </summary>
        public const string SlotBonusGameBackground = "slotmachine.bonus.game.background";
    }
}
