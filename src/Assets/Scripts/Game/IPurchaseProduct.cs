/*
 * Declares a purchasable product identified by a settable BundleId string.
 */
namespace Assets.Scripts.Game
{
	public interface IPurchaseProduct
	{
		string BundleId { get; set; }
	}
}
