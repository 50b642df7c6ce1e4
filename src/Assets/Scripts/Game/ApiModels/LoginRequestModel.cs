/*
 * Login request carrying only the device identifier.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class LoginRequestModel
    {
        public string DeviceUDID { get; set; }
    }
}
