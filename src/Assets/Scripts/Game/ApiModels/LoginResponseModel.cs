/*
 * Login response carrying user and player data and implementing IUserData, like both registration
 * responses.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class LoginResponseModel : BaseResponseModel, IUserData
    {
        public UserData User { get; set; }
        public PlayerData Player { get; set; }
    }
}
