/*
 * Registration request with a provider name, a device identifier and a token.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class RegisterFacebookRequestModel
    {
        public string Provider { get; set; }
        public string DeviceUDID { get; set; }
        public string Token { get; set; }
    }
}
