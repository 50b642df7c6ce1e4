/*
 * Holds one machine's downloaded configuration: bet limits, paylines, symbols, paytable,
 * combination probabilities and bonus tables. It also carries an optional rigged session, whose
 * group, name and combinations are exposed through three read-only properties.
 */
namespace Slotmachine.Loby.Models {
    using System.Collections.Generic;
    using Slotmachine.Logic.Models;
    using TalreBex;

    public class SlotmachineConfigurationData : ISlotmachineConfigurationModel, IInnerData {

        public int Version { get; set; }

        public string Alias { get; set; }
        
        public List<ResourceItemData> Resources { get; set; }

        /// <summary>
        /// Stored as a byte, so the count ranges from 0 to 255.
        /// </summary>
        public byte Paylines { get; set; }

        public int MinBet { get; set; }

        public int MaxBet { get; set; }

        public string[][] DefaultCombination { get; set; }

        public List<SymbolItemData> Symbols { get; set; }

        public List<PaytableItemData> Paytable { get; set; }

        public List<CombinationProbabilityData> CombinationProbabilities { get; set; }
        
        public RiggedSession RiggedSession { get; set; }

        public List<DigitSymbolData> DigitSymbols { get; set; }

        public int WheelOfFortuneView { get; set; }

        public List<WheelOfFortuneItem> WheelOfFortune { get; set; }

        public List<GoagainItem> GoagainItems { get; set; }

        public List<ExpandSymbolData> ExpandSymbols { get; set; }

        public List<TakeDealItem> TakeDealItems { get; set; }

        /// <summary>
        /// All three Rigged getters use the same guard. Each returns null unless both RiggedSession
        /// and its Combinations list are set, so a session with a group name but a null
        /// Combinations list reports no group, no name and no combinations.
        /// </summary>
        public string RiggedGroup {
            get {
                if (this.RiggedSession != null && this.RiggedSession.Combinations != null) {
                    return this.RiggedSession.GroupName;
                }
                return null;
            }
        }

        public string RiggedName {
            get {
                if (this.RiggedSession != null && this.RiggedSession.Combinations != null) {
                    return this.RiggedSession.Alias;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the session's own list rather than a copy, so edits made by a caller change the
        /// stored configuration.
        /// </summary>
        public List<CombinationItem> RiggedCombinations {
            get {
                if (this.RiggedSession != null && this.RiggedSession.Combinations != null) {
                    return this.RiggedSession.Combinations;
                }
                return null;
            }
        }
    }
}
