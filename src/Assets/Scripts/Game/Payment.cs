/*
 * Runs in-app purchases in three steps. BuyShopOffer registers a request with the server through
 * AppFetcher.InitPayment, MakePayment buys through CrossPlatformPayment, and ValidateShopOffer
 * sends the receipt for server validation, then grants the offer, confirms the store purchase and
 * reports the result. A purchase that got a receipt stays in waitingPurchaseData until its
 * validation task finishes without fault or cancellation; meanwhile a new purchase of the same
 * bundle in this session re-validates that entry instead of buying again. As IProductsProvider it
 * lists bundle ids from the configured popup offers, and InitPayment registers it with the store
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.Helpers;


namespace Assets.Scripts.Game {
    public class Payment : IProductsProvider {
        /// <summary>
        /// Store wrapper created in the constructor; InitPayment must run before purchases so it
        /// knows the product list.
        /// </summary>
        readonly CrossPlatformPayment nPayment;

        /// <summary>
        /// In-memory only, so entries do not outlive the session. An entry is removed as soon as
        /// validation completes normally, which includes a false result.
        /// </summary>
        List<PurchaseData> waitingPurchaseData;

        public Payment() {

            waitingPurchaseData = new List<PurchaseData>();
            nPayment = new CrossPlatformPayment();
        }

        /// <summary>
        /// A null offer returns false without contacting the server or the store.
        /// </summary>
        public Task<BoolClass> BuyShopOffer(OfferItemConfiguration offerData) {
            if (offerData == null) {
                return Task.FromResult<BoolClass>(false);
            }
            TeldaRen.LLogger.Current.DebugTag("Payment", "Send init payment " + offerData.BundleId);

            // A receipt from an earlier attempt in this session takes priority over a new store
            // purchase for the same bundle id.
            var waitingPurchase = GetWaitingPurchaseInSession(offerData.BundleId);

            if (waitingPurchase != null) {
                return ValidateShopOffer(waitingPurchase, 1).SThen(resValidation => {
                    if (resValidation.IsFaulted == false && resValidation.IsCanceled == false) {
                        if (waitingPurchaseData != null && waitingPurchaseData.Contains(waitingPurchase)) {
                            waitingPurchaseData.Remove(waitingPurchase);
                        }
                    }
                    return resValidation;
                });
            }

            // The server request id is kept in PurchaseData so every later UpdatePayment call
            // refers to this request.
            return GameLogic.Instance.AppFetcher.InitPayment(offerData.BundleId)
                            .OkTaskResult(res => {
                                int requestedId = res.Result.RequestId;
                                TeldaRen.LLogger.Current.DebugTag("Payment", "Purchase product in Store " + offerData.BundleId);
                                PurchaseData purchaseData = new PurchaseData();
                                purchaseData.OfferData = offerData;
                                purchaseData.RequestID = requestedId;
                                purchaseData.CountRepeat = 3;
                                return MakePayment(purchaseData);
                            });
        }

        /// <summary>
        /// Turns the store result into one of four outcomes: a faulted or cancelled task, a user
        /// cancel, a receipt to validate, or another failure. Each failure path reports status
        /// value 2 to the server with a reason and returns false.
        /// </summary>
        private Task<BoolClass> MakePayment(PurchaseData purchaseData) {
            return nPayment.Purchase(purchaseData.OfferData.BundleId).SThen(result => {
                // Logs Result only on a normal finish, because reading Result of a faulted or
                // cancelled task throws.
                if (!result.IsFaulted && !result.IsCanceled) {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "Purchase product result " + purchaseData.OfferData.BundleId + ": PurchaseStatus - " + result.Result.PurchaseStatus + "; failureReason: " +
                        result.Result.failureReason + "; receipt: " + result.Result.Product.receipt + "; transactionID: " + result.Result.Product.transactionID);
                }

                if (result.IsFaulted || result.IsCanceled) {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "Transaction canceled IsFaulted: " + result.IsFaulted + "; IsCanceled: " + result.IsCanceled);
                    // The reason string tells the server whether the store task faulted or was
                    // cancelled.
                    GameLogic.Instance.AppFetcher.UpdatePayment(purchaseData.RequestID, 2, string.Empty, result.IsFaulted ? "TaskFaulted" : "TaskCanceled");
                    return Task.FromResult<BoolClass>(false);
                }

                // A user cancel is reported with the store's failure reason and skips receipt
                // handling.
                if (result.Result.failureReason == UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled) {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "Transaction canceled by user " + result.Result.failureReason);
                    GameLogic.Instance.AppFetcher.UpdatePayment(purchaseData.RequestID, 2, string.Empty, result.Result.failureReason.ToString());
                    return Task.FromResult<BoolClass>(false);
                }

                // Store data is copied only when a receipt exists; SignedData is the base64 of the
                // UTF-8 JSON payload, for example "{}" becomes "e30=".
                if (result.Result.Product.hasReceipt) {
                    purchaseData.Receipt = result.Result.Product.receipt;
                    purchaseData.TransactionId = result.Result.Product.transactionID;
                    purchaseData.Signature = result.Result.PayloaRaw.Signature;
                    purchaseData.RawJsonData = result.Result.PayloaRaw.Json;
                    purchaseData.SignedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(result.Result.PayloaRaw.Json));


                    // Besides a successful status, a pending earlier purchase that still carries a
                    // receipt is also sent for validation.
                    if (result.Result.PurchaseStatus || (!result.Result.PurchaseStatus && result.Result.failureReason == UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending)) {
                        TeldaRen.LLogger.Current.DebugTag("Payment", "Validate purchase for " + purchaseData.OfferData.BundleId + "; Signature: " + purchaseData.Signature + "; SignedData: " +
                                    purchaseData.SignedData);

                        // Added before validation starts, so during validation a repeated
                        // BuyShopOffer for the same bundle finds it.
                        waitingPurchaseData.Add(purchaseData);
                        return ValidateShopOffer(purchaseData, 1).SThen(resValidation => {
                            if (resValidation.IsFaulted == false && resValidation.IsCanceled == false) {
                                if (waitingPurchaseData != null && waitingPurchaseData.Contains(purchaseData)) {
                                    waitingPurchaseData.Remove(purchaseData);
                                }
                            }
                            return resValidation;
                        });
                    }
                }

                // Reached when there is no receipt or the receipt came with another failure
                // reason; TransactionId is then null if no receipt was copied.
                TeldaRen.LLogger.Current.DebugTag("Payment", "Transaction filed " + result.Result.failureReason);
                GameLogic.Instance.AppFetcher.UpdatePayment(purchaseData.RequestID, 2, purchaseData.TransactionId, result.Result.failureReason.ToString());

                return Task.FromResult<BoolClass>(false);
            });

        }

        /// <summary>
        /// Returns false without a server call unless Receipt, Signature and SignedData are all
        /// non-empty.
        /// </summary>
        public Task<BoolClass> ValidateShopOffer(PurchaseData purchaseData, int retryCount) {

            if (string.IsNullOrEmpty(purchaseData.Receipt) || string.IsNullOrEmpty(purchaseData.Signature) || string.IsNullOrEmpty(purchaseData.SignedData)) {
                TeldaRen.LLogger.Current.DebugTag("Payment", "ValidateShopOffer BAD PurchaseData : ", purchaseData);
                return Task.FromResult<BoolClass>(false);
            }

            return GameLogic.Instance.AppFetcher.ValidatePayment(purchaseData).SThen(validationResponseTask => {
                ValidatePaymentResult res = validationResponseTask.IsFaulted ? null : validationResponseTask.Result.ValidatePaymentResult;
                // A faulted server call becomes a completed false result, not a faulted task.
                if (validationResponseTask.IsFaulted) {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "ValidateShopOffer IsFaulted PurchaseData : ", purchaseData);
                    return Task.FromResult<BoolClass>(false);
                }
                // On a valid result the steps run in order: record a real transaction, grant the
                // offer, confirm the purchase with the store, log the payment with the server
                // order id, report status value 1, then send an analytics event with the granted
                // reward.
                if (validationResponseTask.Result.ValidatePaymentResult.IsValid) {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "ValidateShopOffer VALID PurchaseData : ", purchaseData);

                    GameLogic.Instance.PlayerStorage.RealTransaction();

                    RewardItem reward = GameLogic.Instance.PlayerStorage.ApplyShopOffer(purchaseData.OfferData);
                    nPayment.ConfirmPurchase(purchaseData.OfferData.BundleId);

                    GameLogic.Instance.AppFetcher.LogShopItemPayment(purchaseData, validationResponseTask.Result.ValidatePaymentResult.OrderId);
                    GameLogic.Instance.AppFetcher.UpdatePayment(purchaseData.RequestID, 1, purchaseData.TransactionId, string.Empty);
                    EventTrackingManager.Transaction(purchaseData, purchaseData.OfferData, null, reward);
                    return Task.FromResult<BoolClass>(true);
                } else {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "ValidateShopOffer INVALID PurchaseData : ", purchaseData);
                    return Task.FromResult<BoolClass>(false);
                }
            });


        }

        /// <summary>
        /// Linear scan that returns the first waiting entry with a matching bundle id, or null when
        /// there is none.
        /// </summary>
        PurchaseData GetWaitingPurchaseInSession(string bundleId) {
            if (waitingPurchaseData != null && waitingPurchaseData.Count > 0) {
                foreach (var purchaseData in waitingPurchaseData) {
                    if (purchaseData.OfferData.BundleId == bundleId) {
                        return purchaseData;
                    }
                }
            }
            return null;
        }

        #region IProductsProvider implementation

        /// <summary>
        /// Flattens the offers of every popup into products; offers without a bundle id are
        /// skipped, a bundle id in several popups appears once per occurrence, and the list is
        /// empty when no configuration is loaded.
        /// </summary>
        public List<IPurchaseProduct> GetProducts() {
            List<IPurchaseProduct> purchaseProduct = new List<IPurchaseProduct>();
            var gameConfData = GameLogic.Instance.AppFetcher.GameConfiguration;

            if (gameConfData != null) {

                var listPopups = gameConfData.Popups;
                if (listPopups != null) {
                    foreach (var popup in listPopups) {
                        var offers = popup.OfferList;
                        if (offers != null) {
                            foreach (OfferItemConfiguration item in offers) {
                                if (!string.IsNullOrEmpty(item.BundleId)) {
                                    purchaseProduct.Add(new PurchaseProduct { BundleId = item.BundleId });
                                }
                            }
                        }
                    }
                }
            }
            return purchaseProduct;
        }

        /// <summary>
        /// Same walk as GetProducts, returning the first offer in popup order with that bundle id,
        /// or null.
        /// </summary>
        public OfferItemConfiguration GetProductById(string bundleId) {
            var gameConfData = GameLogic.Instance.AppFetcher.GameConfiguration;

            if (gameConfData != null) {

                var listPopups = gameConfData.Popups;
                if (listPopups != null) {
                    foreach (var popup in listPopups) {
                        var offers = popup.OfferList;
                        if (offers != null) {
                            foreach (OfferItemConfiguration item in offers) {
                                if (!string.IsNullOrEmpty(item.BundleId) && item.BundleId == bundleId) {
                                    return item;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Initialization hands this object to the store wrapper as its product provider, then
        /// starts payments. The chain ends in true whatever StartPayments returns; its outcome only
        /// appears in the log.
        /// </summary>
        public Task InitPayment() {
            TeldaRen.LLogger.Current.DebugTag("Payment", "InitPayment");
            return nPayment.Initialize(this).OkTaskVoid(() => {
                TeldaRen.LLogger.Current.DebugTag("Payment", "StartPayments");
                return nPayment.StartPayments().SThen(resultInit => {
                    TeldaRen.LLogger.Current.DebugTag("Payment", "RestorePurchases " + resultInit.IsCompleted);
                    return Task.FromResult<BoolClass>(true);
                });
            });
        }

        /// <summary>
        /// Builds purchase data straight from a store result and validates it. An id not found in
        /// the configuration returns true without validation. No InitPayment request is made here,
        /// so RequestID stays 0 in the status report that follows validation.
        /// </summary>
        public Task<BoolClass> ConfirmPayment(PurchaseProductResult result) {
            TeldaRen.LLogger.Current.DebugTag("Payment", "ConfirmPayment for " + result.Product.definition.id);
            OfferItemConfiguration purchaseConfiguration = GetProductById(result.Product.definition.id);
            if (purchaseConfiguration != null) {

                PurchaseData purchaseData = new PurchaseData();
                purchaseData.OfferData = purchaseConfiguration;
                purchaseData.Receipt = result.Product.receipt;
                purchaseData.TransactionId = result.Product.transactionID;
                purchaseData.Signature = result.PayloaRaw.Signature;
                purchaseData.RawJsonData = result.PayloaRaw.Json;
                // Same base64 encoding as in MakePayment, so both paths send SignedData in one
                // format.
                purchaseData.SignedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(result.PayloaRaw.Json));

                TeldaRen.LLogger.Current.DebugTag("Payment", "ConfirmPayment Validate " + result.Product.definition.id);
                return ValidateShopOffer(purchaseData, 1);
            }
            return Task.FromResult<BoolClass>(true);
        }
    }
}
