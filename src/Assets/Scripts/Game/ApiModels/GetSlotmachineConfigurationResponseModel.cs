/*
 * Response carrying one slot machine configuration object in addition to the base response fields.
 */
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using Slotmachine.Loby.Models;

namespace Assets.Scripts.Game.ApiModels
{
    public class GetSlotmachineConfigurationResponseModel : BaseResponseModel
    {
        public SlotmachineConfigurationData Slotmachine { get; set; }
    }
}
