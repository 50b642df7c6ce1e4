/*
 * Request fields for one slot machine's configuration: a string test group id, a version and the
 * machine alias.
 */
using System;

namespace Assets.Scripts.Game.ApiModels
{
    public class GetSlotmachineConfigurationRequestModel
    {
        public string TestGroupId { get; set; }
        public int Version { get; set; }

        public string SlotmachineAlias { get; set; }
    }
}
