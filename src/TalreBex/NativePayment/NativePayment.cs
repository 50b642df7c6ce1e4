/*
 * INAtivePayment initializes payment and purchases a bundle. IPurchaseProvider lists purchase
 * items by bundle id, lists consumable ones separately, and asynchronously applies a retrieved
 * consumable item.
 */
using TalreBex.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace TalreBex.NativePayment
{
    public interface INAtivePayment
    {
        Task<Assets.Scripts.Game.PurchaseProductResult> PurchaseWithInit( string bundle );
        Task<BoolClass> InitPayment();
    }

    public interface IPurchaseItem
    {
        string BundleId { get; }
    }

    public interface IPurchaseProvider
    {
        List <IPurchaseItem> GetPurchaseList();
        List<IPurchaseItem> GetConsumePurchaseList();
        Task ApplyRetrieveConsumeItem( IPurchaseItem purchaseItem );
    }
}
