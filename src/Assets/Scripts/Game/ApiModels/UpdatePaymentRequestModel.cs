/*
 * Request reporting a payment's integer status by request id, with a transaction id and a failure
 * reason.
 */
namespace Assets.Scripts.Game.ApiModels
{
    public class UpdatePaymentRequestModel
	{
		public int RequestId { get; set; }
		public int Status { get; set; }
		public string Transaction_id { get; set; }
		public string FailureReason { get; set; }
	}
}
