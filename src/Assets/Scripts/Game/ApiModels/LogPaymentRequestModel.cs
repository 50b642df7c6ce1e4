/*
 * Request that logs a payment: player data, the money amount as a string, the order id, the raw
 * payload text and the offer id.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public class LogPaymentRequestModel
    {
        public PlayerData Player { get; set; }
        public string Money { get; set; }
        public string OrderId { get; set; }
        public string Raw { get; set; }
        public int OfferId { get; set; }
    }
}
