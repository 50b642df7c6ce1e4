/*
 * Registration response with user and player data plus a flag telling whether the user is new.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class RegisterFacebookResponseModel : BaseResponseModel, IUserData
    {
        public UserData User { get; set; }
        public PlayerData Player { get; set; }

        public bool IsNewUser { get; set; }
    }
}
