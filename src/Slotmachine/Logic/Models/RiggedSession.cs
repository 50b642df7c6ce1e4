/*
 * A named rigged session within a group, holding alias-string combinations. The
 * SlotmachineConfigurationData getters expose it only when Combinations is set.
 */
namespace Slotmachine.Logic.Models {
    using System.Collections.Generic;

    public class RiggedSession {
        public RiggedSession() {
        }

        public string GroupName { get; set; }
        public string Alias { get; set; }

        public List<CombinationItem> Combinations { get; set; }
    }

    public class CombinationItem {
        public CombinationItem() {
        }

        public string[][] Combination { get; set; }
    }
}
