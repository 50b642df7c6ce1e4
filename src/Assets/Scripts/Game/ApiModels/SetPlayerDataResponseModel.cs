/*
 * Response with no fields beyond those of BaseResponseModel.
 */
using Assets.Scripts.Game.ApiModels;

namespace Assets.Scripts.Game.ApiModels
{
    public class SetPlayerDataResponseModel : BaseResponseModel
    {
    }
}
