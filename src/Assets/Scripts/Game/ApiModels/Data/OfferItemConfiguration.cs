/*
 * Describes one purchasable offer as a property bag implementing IPurchaseItem: display texts,
 * prices, bundle and offer ids, a reward, and collection-item prices for pawn-shop exchanges. Four
 * helper methods read the three collection tiers in a fixed order (common, then rare, then unique)
 * and report the first tier whose count is above zero, either as a quality key string or as that
 * count. The two receive helpers read Reward, so Reward must be set before they are called. The
 * two pay helpers read only this object's own Price*QualityCollection fields.
 */
using TalreBex.NativePayment;

namespace Assets.Scripts.Game.ApiModels.Data
{
    public class OfferItemConfiguration : IPurchaseItem
    {
        public bool AdvertisingOffer { get; set; }
        public string Title { get; set; }

        public bool IsBestValue { get; set; }

        public bool IsMostPopular { get; set; }

        public string OldPriceText { get; set; }
        public string OldValueText { get; set; }

        public string PriceText { get; set; }

        public string PriceValue { get; set; }


        public string ValueText { get; set; }

        public string ExtraPercentageText { get; set; }

        public string DiscountPercentageText { get; set; }


        public string BundleId { get; set; }
        public int Price { get; set; }
        public int Coins { get; set; }
        public int FlagType { get; set; }


        public int OfferId { get; set; }

        public int BingoCredits { get; set; }

        public RewardItem Reward { get; set; }

        public bool IsCollectionExchangeOffer { get; set; }


        public int PriceCommonQualityCollection { get; set; }
        public int PriceRareQualityCollection { get; set; }
        public int PriceUniqueQualityCollection { get; set; }

        public int FreeRerollsCount { get; set; }

        /// <summary>
        /// Returns the key of the first reward tier with a positive count, or an empty string when
        /// no tier is positive. For example, common 0, rare 3 and unique 5 give
        /// "rare_quality_collection". Reading Reward throws NullReferenceException when Reward is
        /// null.
        /// </summary>
        public string PawnShopGetRecieveItemQuality()
        {
            var myQuality = string.Empty;
            if (Reward.RewardCommonQualityCollection > 0)
            {
                myQuality = "common_quality_collection";
            } else if (Reward.RewardRareQualityCollection > 0)
            {
                myQuality = "rare_quality_collection";
            } else if (Reward.RewardUniqueQualityCollection > 0)
            {
                myQuality = "unique_quality_collection";
            }

            return myQuality;
        }

        /// <summary>
        /// Uses the same order as PawnShopGetRecieveItemQuality and returns the count instead of
        /// the key, so the two results describe the same tier. With common 0, rare 3 and unique 5
        /// it returns 3, and it returns 0 when no tier is positive.
        /// </summary>
        public int PawnShopGetRecieveItemValue()
        {
            var qualityValue = 0;
            if (Reward.RewardCommonQualityCollection > 0)
            {
                qualityValue = Reward.RewardCommonQualityCollection;
            }
            else if (Reward.RewardRareQualityCollection > 0)
            {
                qualityValue = Reward.RewardRareQualityCollection;
            }
            else if (Reward.RewardUniqueQualityCollection > 0)
            {
                qualityValue = Reward.RewardUniqueQualityCollection;
            }

            return qualityValue;
        }

        /// <summary>
        /// Applies the same first-positive rule to this offer's own collection prices rather than
        /// to Reward, so it does not touch Reward. It returns an empty string when all three prices
        /// are zero or negative.
        /// </summary>
        public string PawnShopGetPayItemQuality()
        {
            var myQuality = string.Empty;
            if (PriceCommonQualityCollection > 0)
            {
                myQuality = "common_quality_collection";
            }
            else if (PriceRareQualityCollection > 0)
            {
                myQuality = "rare_quality_collection";
            }
            else if (PriceUniqueQualityCollection > 0)
            {
                myQuality = "unique_quality_collection";
            }

            return myQuality;
        }

        /// <summary>
        /// Returns the count for the tier that PawnShopGetPayItemQuality picks. For example, common
        /// 2 and rare 4 give 2, because common is checked first and later tiers are ignored.
        /// </summary>
        public int PawnShopGetPayItemValue()
        {
            var qualityValue = 0;
            if (PriceCommonQualityCollection > 0)
            {
                qualityValue = PriceCommonQualityCollection;
            }
            else if (PriceRareQualityCollection > 0)
            {
                qualityValue = PriceRareQualityCollection;
            }
            else if (PriceUniqueQualityCollection > 0)
            {
                qualityValue = PriceUniqueQualityCollection;
            }

            return qualityValue;
        }


        public System.Collections.Generic.List<int> RerollPurchaseCoinsPrice { get; set; }
    }
}
