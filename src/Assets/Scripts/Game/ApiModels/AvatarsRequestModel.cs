/*
 * Request model for the avatars call; it declares no properties.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class AvatarsRequestModel
    {
    }
}
