/*
 * Lobby-wide configuration. Its Version is compared on each SlotmachineController.SetConfig call
 * to decide whether anything is applied.
 */
namespace Slotmachine.Loby {
    using System.Collections.Generic;
    using Models;

    public class SlotConfig {

        public RiggedSettings RiggedSettings { get; set; }

        public List<BetConfigItem> Bets { get; set; }

        public List<LobbyConfigItem> Lobby { get; set; }

        public int Version { get; set; }
    }
}
