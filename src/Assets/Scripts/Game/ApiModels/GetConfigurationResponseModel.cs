/*
 * Response carrying the game configuration data in addition to the base response fields.
 */
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class GetConfigurationResponseModel : BaseResponseModel
    {
        public GameConfigurationData GameConfiguration { get; set; }
    }
}
