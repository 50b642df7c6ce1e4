/*
 * Configuration for one promo-code gift. It holds the code, the gift's name, type and source,
 * integer creation and expiration timestamps, a usage limit, a claim amount, an active flag and
 * the RewardItem attached. The two timestamps are plain integers, so any comparison with the
 * current time has to happen in the code that reads them.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class FreebieConfigType
    {
        public FreebieConfigType()
        {

        }

        public string PromoCode
        {
            get; set;
        }

        public string GiftName
        {
            get; set;
        }

        public string GiftType
        {
            get; set;
        }

        public string GiftSource
        {
            get; set;
        }

        public int CreationTimestamp
        {
            get; set;
        }

        public int ExpirationTimestamp
        {
            get; set;
        }

        public int MaxUsages
        {
            get; set;
        }

        public int ClaimAmount
        {
            get; set;
        }

        public bool IsActive
        {
            get; set;
        }

        public RewardItem Reward
        {
            get; set;
        }
    }
}
