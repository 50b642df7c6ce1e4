/*
 * Pairs a server and a client UTC time in milliseconds, both kept as strings.
 */
namespace Assets.Scripts.Game.Models {
    public class TimeSyncData {
        public TimeSyncData() {
        }

        public string ServerTimeUtcMilliseconds { get; set; }
        public string ClientTimeUtcMilliseconds { get; set; }
    }
}
