/*
 * Response holding a server UTC time as a long and an integer request id; it does not derive from
 * BaseResponseModel.
 */
namespace Assets.Scripts.Game.ApiModels
{
	public class InitPaymentResponseModel
	{
		public long ServerTimeUtc { get; set; }
		public int RequestId { get; set; }
	}


}
