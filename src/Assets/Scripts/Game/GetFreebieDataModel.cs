/*
 * Request and response shapes for a freebie lookup: the request carries a promo code, the response
 * an availability flag and the server's UTC time.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class GetFreebieDataRequestModel
    {
        public GetFreebieDataRequestModel()
        {
            
        }

        public string PromoCode { get; set; }
    }

    public class GetFreebieDataResponceModel
    {
        public GetFreebieDataResponceModel()
        {

        }

        public long ServerTimeUtc { get; set; }

        public bool IsAvailable { get; set; }
    }
}
