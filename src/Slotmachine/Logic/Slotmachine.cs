/*
 * Holds one slot machine's configuration, alias, reference bucket list, lobby entry and a mechanic
 * built from that configuration, all supplied or derived in the constructor.
 */
using TalreBex.Storage;
using Slotmachine.Loby.Models;

namespace Slotmachine.Logic {

    public class Slotmachine {
		
		#region Fields

        public BucketList ReferenceList;
        public SlotmachineMechanic Mechanic;
        public string Alias;

        #endregion Fields

        #region Constructors

		public Slotmachine(SlotmachineConfigurationData slotmachineConfigurationData, BucketList referenceList, LobbyConfigItem lobbyConfigItem)
        {
            RawConfigData = slotmachineConfigurationData;
            Alias = slotmachineConfigurationData.Alias;
            ReferenceList = referenceList;
            // Alias and Mechanic are derived from the configuration only here, so assigning
            // RawConfigData later leaves them unchanged.
            Mechanic = SlotmachineMechanic.FromState(slotmachineConfigurationData);
            LobbyItem = lobbyConfigItem;
        }

        #endregion Constructors

        #region Properties

        public LobbyConfigItem LobbyItem { get; private set; }

        public SlotmachineConfigurationData RawConfigData { get; set; }

		#endregion Properties

        #region Methods

        public void Destroy() {}

        #endregion Methods
    }
}
