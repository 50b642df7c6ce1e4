/*
 * Request body with a single field, the bundle id of the purchase.
 */
namespace Assets.Scripts.Game.ApiModels
{
	public class InitPaymentRequestModel
	{
		public string BundleId {get; set;}
	}
}
