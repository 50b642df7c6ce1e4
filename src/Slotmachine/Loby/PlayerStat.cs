/*
 * Player progress through rigged spins, read by RiggedSpinsController.SetConfig.
 */
namespace Slotmachine.Loby {
    public class PlayerStat {

        public int RiggedCount { get; set; }

        public bool IsRiggedComplete { get; set; }
    }
}
