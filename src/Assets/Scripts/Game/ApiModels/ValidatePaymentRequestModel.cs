/*
 * Request carrying signed purchase data, its signature and the transaction id for validation.
 */
using UnityEngine.Purchasing;

namespace Assets.Scripts.Game.ApiModels
{
    public class ValidatePaymentRequestModel
    {
        public string SignedData { get; set; }
        public string Signature { get; set; }
        public string Transaction_id { get; set; }
    }
}
