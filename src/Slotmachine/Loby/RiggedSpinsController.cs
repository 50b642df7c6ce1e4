/*
 * Counts how many rigged spins a player has used and when that phase ends. The count starts from a
 * PlayerStat and is capped by the RiggedSettings limits.
 */
namespace Slotmachine.Loby {
    using Slotmachine.Loby.Models;

    public class RiggedSpinsController {

        public int RiggedCount { get; private set; }
        public bool IsRiggedComplete { get; private set; }

        public RiggedSettings RiggedSettings { get; set; }

        /// <summary>
        /// Once the phase is complete, further calls do nothing. Reaching RiggedLevel marks the
        /// phase complete but still adds the count, and reaching the cap clamps it: with a cap of
        /// 10, a current count of 8 and a count of 5, RiggedCount becomes 10 and the phase is
        /// complete.
        /// </summary>
        public void AddRiggedSpins(int count, int playerLevel) {
            if (this.IsRiggedComplete) {
                return;
            }

            var rs = this.RiggedSettings;
            if (rs == null) {
                return;
            }

            if (playerLevel >= rs.RiggedLevel) {
                this.IsRiggedComplete = true;
            }

            if (this.RiggedCount + count >= rs.RiggedCount) {
                this.IsRiggedComplete = true;
                this.RiggedCount = rs.RiggedCount;
            } else {
                this.RiggedCount += count;
            }
        }

        public void SetConfig(SlotConfig slotConfig, PlayerStat playerData) {
            this.RiggedSettings = slotConfig.RiggedSettings;
            this.RiggedCount = playerData.RiggedCount;
            this.IsRiggedComplete = playerData.IsRiggedComplete;
        }
    }
}
