/*
 * One purchase attempt as used by Payment: the offer, the server request id, the store receipt,
 * transaction id and signature, and the raw JSON payload together with its base64 SignedData form,
 * all sent for validation and status reports.
 */
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Helpers;

namespace Assets.Scripts.Game {
    public class PurchaseData {
        public PurchaseData() {
        }

        public string SignedData { get; set; }
        public string Signature { get; set; }
        public string RawJsonData { get; set; }
        public int RequestID { get; set; }
        public bool IsCompleteStoreResponse { get; set; }
        public string Receipt { get; set; }
        public string TransactionId { get; set; }

        public int CountRepeat { get; set; }

        public OfferItemConfiguration OfferData { get; set; }
    }
}
