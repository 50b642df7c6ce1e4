/*
 * Response model for the contact request, adding nothing beyond the inherited server time and
 * maintenance fields.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class ContactUsResponseModel : BaseResponseModel
    {
    }
}
