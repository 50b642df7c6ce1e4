/*
 * A clock built on GameApp.TimeSyncer that stands still while paused: total paused time is summed
 * and subtracted from synced time. Pause and Resume do nothing when already in the requested
 * state.
 */
using UnityEngine;

namespace Assets.Scripts.Game {
    public class PausableTime {
        /// <summary>
        /// Sum of all completed pauses in milliseconds.
        /// </summary>
        long pausedMillisecond;
        /// <summary>
        /// Synced time at which the current pause began; only meaningful while IsPaused.
        /// </summary>
        long startMillisecondsTimeStamp;

        public PausableTime() {
        }

        public bool IsPaused { get; private set; }

        public void Resume() {
            if (!IsPaused) {
                return;
            }
            IsPaused = false;
            var currentUtc = GameApp.TimeSyncer.MillisecondsTimeStamp();
            // Example: paused at 10000 and resumed at 13000 adds 3000, so a read at 15000 gives
            // 12000.
            pausedMillisecond += currentUtc - startMillisecondsTimeStamp;
        }

        public void Pause() {
            if (IsPaused) {
                return;
            }
            IsPaused = true;
            var currentUtc = GameApp.TimeSyncer.MillisecondsTimeStamp();
            startMillisecondsTimeStamp = currentUtc;
        }

        public long MillisecondsTimeStamp() {
            if (IsPaused) {
                // While paused the value stays frozen at the pause start minus earlier pauses.
                return startMillisecondsTimeStamp - pausedMillisecond;
            }
            var currentUtc = GameApp.TimeSyncer.MillisecondsTimeStamp();
            return currentUtc - pausedMillisecond;
        }
    }
}
