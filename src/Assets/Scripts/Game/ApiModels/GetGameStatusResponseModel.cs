/*
 * Response pairing game config data with game update data, in addition to the base response
 * fields.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class GetGameStatusResponseModel : BaseResponseModel
    {
        public GameConfigData GameConfig { get; set; }

        public GameUpdateData GameUpdate { get; set; }
    }
}
