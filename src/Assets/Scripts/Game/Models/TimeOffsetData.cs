/*
 * Carries a client clock offset in milliseconds, kept as a string.
 */
namespace Assets.Scripts.Game.Models {
    public class TimeOffsetData {
        public TimeOffsetData() {
        }

        public string ClientOffsetMilliseconds { get; set; }
    }
}
