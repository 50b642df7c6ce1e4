/*
 * Guest registration request: a provider name and a device identifier, with no token.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class RegisterGuestRequestModel
    {
        public string Provider { get; set; }
        public string DeviceUDID { get; set; }
    }
}
