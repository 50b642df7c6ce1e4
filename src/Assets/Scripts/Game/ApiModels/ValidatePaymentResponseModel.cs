/*
 * The validation response wraps a nested result object that holds the validity flag plus the order
 * and transaction ids. If the result is absent, ValidatePaymentResult is null, so callers must
 * check it before reading its fields.
 */
using Assets.Scripts.Game.ApiModels;

namespace Assets.Scripts.Game.ApiModels
{
    public class ValidatePaymentResponseModel : BaseResponseModel
    {
        public ValidatePaymentResult ValidatePaymentResult { get; set; }
    }

    public class ValidatePaymentResult
    {
        public bool IsValid { get; set; }

        public string OrderId { get; set; }

        public string TransactionId
        {
            get;
            set;
        }
    }
}
