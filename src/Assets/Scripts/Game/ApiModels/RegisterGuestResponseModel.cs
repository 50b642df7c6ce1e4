/*
 * Same shape as the Facebook registration response: user data, player data and a new-user flag,
 * implementing IUserData.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class RegisterGuestResponseModel : BaseResponseModel, IUserData
    {
        public UserData User { get; set; }
        public PlayerData Player { get; set; }

        public bool IsNewUser { get; set; }
    }
}
