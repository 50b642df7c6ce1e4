/*
 * Declares a product source that lists products synchronously and confirms a purchase result
 * asynchronously, producing a BoolClass.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalreBex.Helpers;

namespace Assets.Scripts.Game
{
	public interface IProductsProvider
	{
		List<IPurchaseProduct> GetProducts();
		Task<BoolClass> ConfirmPayment(PurchaseProductResult result);
	}
}
