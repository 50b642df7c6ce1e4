/*
 * Wraps Unity IAP's callback-based store in tasks. Initialize(IProductsProvider) only stores the
 * provider, and the parameterless Initialize then uses it to register every product as consumable
 * under the same id for the Apple and Google stores. Purchase, ConfirmPurchase, RestorePurchases
 * and StartPayments each run that initialization first when no controller is held, then continue
 * through SThen. The store callbacks complete the pending sources: OnInitialized and
 * OnInitializeFailed resolve initTask, while ProcessPurchase and OnPurchaseFailed resolve
 * paymentTask with a PurchaseProductResult. Confirmations reach the products provider through
 * ConfirmPayment.
 */
using Context.Collections;

namespace Assets.Scripts.Game
{
    using System.Threading.Tasks;
    using UnityEngine.Purchasing;
    using TalreBex.Helpers;
    using TalreBex.Convertors;
    using TalreBex;
    using TeldaRen;

    /// <summary>
    /// A product entry supplied by IProductsProvider; its BundleId is used as the store product id.
    /// </summary>
    public class PurchaseProduct : IPurchaseProduct
    {
        public PurchaseProduct() { }
        
        public string BundleId { get; set; }       
    }

    /// <summary>
    /// The outcome delivered to Purchase callers. PurchaseStatus is true for receipts handled by
    /// ParseResult, and false for unknown products, missing initialization or store failures.
    /// </summary>
    public class PurchaseProductResult
    {
        public PurchaseProductResult() { }

        public Product Product { get; set; }

        public bool PurchaseStatus { get; set; }

        // android json data
        public ReceiptResult Raw { get; set; }

        // android signature
        public PayloadRaw PayloaRaw { get; set; }

        // failure reason
        public PurchaseFailureReason failureReason { get; set; }
    }

    public class CrossPlatformPayment : IStoreListener
    {
        /// <summary>
        /// Set together with extensionProvider in OnInitialized; IsInitialized depends on both.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensionProvider;

        /// <summary>
        /// Bundle of the most recent Purchase call; ProcessPurchase compares against it to decide
        /// whether to forward a confirmation.
        /// </summary>
        private string currentPurchasedProductDundleId = string.Empty;

        /// <summary>
        /// Must be set through Initialize(IProductsProvider) before any call that triggers store
        /// initialization, because both the product list and the confirmations come from it.
        /// </summary>
        public IProductsProvider currentProductsProvider;

        /// <summary>
        /// Created fresh by each store initialization and resolved true or false by the store
        /// callbacks.
        /// </summary>
        private TaskCompletionSource<BoolClass> initTask;

        /// <summary>
        /// Pending result of the current Purchase; each new purchase replaces it.
        /// </summary>
        private TaskCompletionSource<PurchaseProductResult> paymentTask;

        public CrossPlatformPayment()
        {
        }

        /// <summary>
        /// Stores the provider and resolves true at once, without contacting the store.
        /// </summary>
        public Task<BoolClass> Initialize(IProductsProvider productsProvider)
        {
            this.currentProductsProvider = productsProvider;
            return Task.FromResult((BoolClass) true);
        }

        /// <summary>
        /// Builds the product catalog and starts UnityPurchasing. The returned task finishes only
        /// when OnInitialized or OnInitializeFailed runs, and with no products the store starts
        /// with an empty catalog.
        /// </summary>
        public Task<BoolClass> Initialize()
        {
            this.initTask = new TaskCompletionSource<BoolClass>();
            var products = this.currentProductsProvider.GetProducts();
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            if (products != null && products.Count > 0)
            {
                foreach (var product in products)
                {
                    builder.AddProduct(product.BundleId, ProductType.Consumable,
                        new IDs
                        {
                            { product.BundleId, AppleAppStore.Name },
                            { product.BundleId, GooglePlay.Name },
                        });
                }
            }

            UnityPurchasing.Initialize(this, builder);

            return this.initTask.Task;
        }

        /// <summary>
        /// Resolves with the store's result for bundle. If initialization fails or bundle is not in
        /// the catalog, it resolves at once with PurchaseStatus false instead of throwing.
        /// </summary>
        public Task<PurchaseProductResult> Purchase(string bundle)
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "Purchase started with ("+bundle+") ");
            Task<BoolClass> result = Task.FromResult((BoolClass) true);
            this.currentPurchasedProductDundleId = bundle;
            if (!IsInitialized)
            {
                result = this.Initialize();
            }

            return result.SThen(resultTask =>
            {
                if (this.IsInitialized)
                {
                    var product = this.controller.products.WithID(bundle);
                    LLogger.Current.DebugTag("CrossPlatformPayment", "Purchase found product with ("+bundle+") "+product);
                    if (product != null)
                    {
                        this.paymentTask = null;
                        // The fresh source is created before InitiatePurchase so that the store
                        // callbacks find it.
                        this.paymentTask = new TaskCompletionSource<PurchaseProductResult>();
                        this.controller.InitiatePurchase(bundle);
                        return this.paymentTask.Task;
                    }
                    else
                    {
                        LLogger.Current.DebugTag("CrossPlatformPayment", "Purchase not found product with ("+bundle+") ");
                    }
                }
                else
                {
                    LLogger.Current.DebugTag("CrossPlatformPayment", "Purchase not initialized ("+bundle+") ");
                }

                return Task.FromResult(new PurchaseProductResult() {PurchaseStatus = false});
            });
        }

        /// <summary>
        /// Finishes a pending transaction for bundleId; it resolves false only when initialization
        /// did not produce a controller.
        /// </summary>
        public Task<BoolClass> ConfirmPurchase(string bundleId)
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "ConfirmPurchase started ... ");
            Task<BoolClass> result = Task.FromResult((BoolClass)true);
            if (!this.IsInitialized)
            {
                result = this.Initialize();
            }

            return result.SThen(resultTask =>
            {
                if (this.IsInitialized)
                {
                    var product = this.controller.products.WithID(bundleId);
                    this.controller.ConfirmPendingPurchase(product);
                    return Task.FromResult((BoolClass) true);
                }

                //return without exceptions
                return Task.FromResult((BoolClass) false);
            });
        }

        /// <summary>
        /// Only iPhone and macOS players run Apple's RestoreTransactions, resolving true once its
        /// callback arrives whatever the result. All other platforms log and resolve true without
        /// restoring.
        /// </summary>
        public Task<BoolClass> RestorePurchases()
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "RestorePurchases started ... ");
            Task<BoolClass> initResult = Task.FromResult((BoolClass) true);
            if (!this.IsInitialized)
            {
                initResult = this.Initialize();
            }
            return initResult.SThen<BoolClass, BoolClass>(resultTask =>
            {
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer ||
                    UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
                {
                    foreach (var product in controller.products.all)
                    {
                        LLogger.Current.DebugTag("CrossPlatformPayment", "RestorePurchases info "+product.definition.id+"; "+product.receipt);
                    }
                    var restoreTask = new TaskCompletionSource<BoolClass>();
                    // Fetch the Apple store-specific subsystem.
                    LLogger.Current.DebugTag("CrossPlatformPayment", "RestorePurchases started platform ... ");
                    var apple = this.extensionProvider.GetExtension<IAppleExtensions>();
                    apple.RestoreTransactions(
                        result =>
                        {
                            LLogger.Current.DebugTag("CrossPlatformPayment", "RestorePurchases continuing ... " + result + ". If no further messages, no purchases available to restore.");
                            restoreTask.SetResult(true);
                        }
                    );
                    return restoreTask.Task;
                }
                LLogger.Current.DebugTag("CrossPlatformPayment", "RestorePurchases FAIL. Not supported on this platform. Current =  ");
                UnityEngine.Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + UnityEngine.Application.platform);
                return Task.FromResult((BoolClass) true);
            });
        }

        /// <summary>
        /// True only after OnInitialized has stored both the controller and the extension provider.
        /// </summary>
        private bool IsInitialized
        {
            get { return this.controller != null && this.extensionProvider != null; }
        }


        /// <summary>
        /// Store callback after successful initialization. It stores the controller and extensions
        /// and logs each product before resolving initTask, so continuations see IsInitialized as
        /// true.
        /// </summary>
        public void OnInitialized(IStoreController c, IExtensionProvider extensions)
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "OnInitializeFailed ... ");
            this.controller = c;
            this.extensionProvider = extensions;
            foreach (var item in this.controller.products.all)
            {
                LLogger.Current.DebugTag("CrossPlatformPayment", "item: "+item.definition.id+"; availableToPurchase: "+item.availableToPurchase+"; transactionID: "+item.transactionID+"; hasReceipt: "+item.hasReceipt);
            }            this.initTask.SetResult(true);
        }

        /// <summary>
        /// Forwards every catalog product that already holds a receipt to the provider's
        /// ConfirmPayment; resolves false if initialization did not succeed.
        /// </summary>
        public Task<BoolClass> StartPayments()
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "StartPayments ... ");
            Task<BoolClass> result = Task.FromResult((BoolClass) true);
            if (!this.IsInitialized)
            {
                LLogger.Current.DebugTag("CrossPlatformPayment", "StartPayments Initialize ... ");
                result = this.Initialize();
            }

            return result.SThen(resultTask =>
            {
                LLogger.Current.DebugTag("CrossPlatformPayment", "StartPayments Initialize complete "+this.IsInitialized);
                if (this.IsInitialized)
                {
                    foreach (var product in controller.products.all)
                    {
                        LLogger.Current.DebugTag("CrossPlatformPayment", "StartPayments "+product.definition.id+" : "+product.definition.storeSpecificId+" Product.hasReceipt "+product.hasReceipt);
                        if (product.hasReceipt)
                        {
                            this.currentProductsProvider.ConfirmPayment(this.ParseResult(product));
                        }
                    }

                    return Task.FromResult((BoolClass) true);
                }

                //return without exceptions
                return Task.FromResult((BoolClass) false);
            });
        }

        /// <summary>
        /// Resolves initTask with false, so waiting operations continue and find IsInitialized
        /// false.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            this.initTask.SetResult(false);
            LLogger.Current.DebugTag("CrossPlatformPayment", "OnInitializeFailed ... ");
        }

        /// <summary>
        /// Completes the waiting Purchase task with the parsed receipt. The provider is confirmed
        /// here only for products other than the one last passed to Purchase; that product reaches
        /// its caller through paymentTask. Returning Complete tells the store the transaction is
        /// finished.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "ProcessPurchase ... "+e.purchasedProduct.receipt+"; "+e.purchasedProduct.definition.id);
            var paymentTestResult = this.ParseResult(e.purchasedProduct);
            if (this.paymentTask != null)
            {
                this.paymentTask.SetResult(paymentTestResult);
            }
            if(this.currentPurchasedProductDundleId != e.purchasedProduct.definition.id)
            this.currentProductsProvider.ConfirmPayment(paymentTestResult);
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Deserializes the product receipt into ReceiptResult. For any store other than "fake"
        /// (compared in lower case), Payload is itself parsed as PayloadRaw; otherwise the payload
        /// text becomes Json with an empty Signature.
        /// </summary>
        private PurchaseProductResult ParseResult(Product product)
        {
            PurchaseProductResult result = new PurchaseProductResult()
            {
                Product = product,
                PurchaseStatus = true
            };

            var conv = new JsonNetConvertor();
                    result.Raw = conv.ParseJson<ReceiptResult>(result.Product.receipt);
            if (result.Raw.Store.ToLower() != "fake")
            {
                result.PayloaRaw = conv.ParseJson<PayloadRaw>(result.Raw.Payload);
            }
            else
            {
                result.PayloaRaw = new PayloadRaw()
                {
                    Json = result.Raw.Payload,
                    Signature = string.Empty
                };
            }

            return result;
        }

        /// <summary>
        /// Completes the waiting Purchase task with PurchaseStatus false and the store's reason;
        /// nothing is sent to the provider.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            LLogger.Current.DebugTag("CrossPlatformPayment", "OnPurchaseFailed ... "+failureReason+"; "+product);
            var paymentTestResult = new PurchaseProductResult()
            {
                Product = product,
                PurchaseStatus = false,
                failureReason = failureReason
            };

            if (this.paymentTask != null)
            {
                this.paymentTask.SetResult(paymentTestResult);
            }
        }
    }

    /// <summary>
    /// Shape of the receipt JSON that the store returns for a product.
    /// </summary>
    public class ReceiptResult
    {
#pragma warning disable 0649
        public ReceiptResult() { }

        public string Store { get; set; }

        public string TransactionID { get; set; }

        public string Payload { get; set; }
    }

    /// <summary>
    /// The store payload split into its JSON body and its signature.
    /// </summary>
    public class PayloadRaw
    {
        public PayloadRaw() { }

        public string Json { get; set; }

        public string Signature { get; set; }
    }
}
