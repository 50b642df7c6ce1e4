/*
 * Response holding only a server UTC time as a long; it does not derive from BaseResponseModel.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class UpdatePaymentResponseModel
	{
		public long ServerTimeUtc { get; set; }
	}
}
