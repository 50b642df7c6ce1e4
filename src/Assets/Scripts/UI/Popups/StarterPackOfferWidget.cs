/*
 * Fills a starter-pack offer card from an OfferItemConfiguration. Init stores the close action and
 * lets ManageRewardViews show one view per reward kind and set the row spacing. It then picks the
 * price display: a cash price with an optional old price, or a coin or bingo-credit price that
 * replaces it. When the reward carries restricted boosters, ManageBoosterFlags shows a rare or
 * unique ribbon with a count. OnBuyButtonPressed only calls the stored close action.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Utils;
using System;
using TalreBex.UI;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class StarterPackOfferWidget : BaseOfferWidget
    {
        [SerializeField] private GameObject oldTextGo;
        [SerializeField] private GameObject priceCoinGo;
        [SerializeField] private GameObject coinsImageGo;
        [SerializeField] private GameObject bcImageGo;

        [SerializeField] private RectTransform newPriceRt;

        [SerializeField] private Image coinsIcon;
        [SerializeField] private Image bingoCreditsIcon;
        [SerializeField] private Image boostersIcon;
        [SerializeField] private Text priceWas;
        [SerializeField] private Text priceNew;
        [SerializeField] private Text priceCoin;
        [SerializeField] private ImageText2 coinsImageText;
        [SerializeField] private ImageText2 boostersImageText;
        [SerializeField] private ImageText2 bingoCreditsImageText;
        [SerializeField] private ImageText2 daubAlertImageText;
        [SerializeField] private LayoutElement coinsView;
        [SerializeField] private LayoutElement bingoCreditsView;
        [SerializeField] private LayoutElement boostersView;
        [SerializeField] private LayoutElement daubAlertView;
        [SerializeField] private ImageText2 uniqueBoostersCount;
        [SerializeField] private ImageText2 rareBoostersCount;
        [SerializeField] private RectTransform uniqueBoostersRibbonRt;
        [SerializeField] private RectTransform rareBoostersRibbonRt;
        [SerializeField] private HorizontalLayoutGroup horizontalLayoutGroup;
        
        /// <summary>
        /// Both fields are set by Init only after the null check. OnBuyButtonPressed invokes
        /// closePopup, so a press before a successful Init throws NullReferenceException.
        /// </summary>
        private OfferItemConfiguration purchaseOffer;
        private Action closePopup;


        public override void Init(OfferItemConfiguration offer, Action closeAction)
        {
            // A null offer logs an error and hides the whole card, leaving the stored fields as
            // they were.
            if (offer == null)
            {
                LLogger.Current.Error("StarterPackOfferWidget.Init with null");
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            closePopup = closeAction;
            purchaseOffer = offer;
            ManageRewardViews(purchaseOffer);
            var oldPriceString = offer.OldPriceText.Trim();
            priceWas.text = purchaseOffer.OldPriceText;
            priceNew.text = purchaseOffer.PriceText;
            // The cash price is shown by default; a coin or credit price below hides it again.
            newPriceRt.gameObject.SetActive(true);
            
            // A whitespace-only old price counts as empty after Trim. In that case the old label
            // hides and the new price sits at the origin; otherwise the new price moves 16 units
            // down to make room.
            if (string.IsNullOrEmpty(oldPriceString))
            {
                oldTextGo.SetActive(false);
                newPriceRt.anchoredPosition = Vector2.zero;
            }
            else
            {
                oldTextGo.SetActive(true);
                newPriceRt.anchoredPosition = new Vector2(0, -16f);
            }
            
            // Coins win over bingo credits, so an offer with both is shown as a coin price only.
            // Either branch hides the cash and old price set above.
            if (purchaseOffer.Coins > 0)
            {
                oldTextGo.SetActive(false);
                priceCoinGo.SetActive(true);
                newPriceRt.gameObject.SetActive(false);
                priceCoin.text = purchaseOffer.Coins.ToString();
                bcImageGo.SetActive(false);
                coinsImageGo.SetActive(true);
            }
            else if (purchaseOffer.BingoCredits > 0)
            {
                oldTextGo.SetActive(false);
                priceCoinGo.SetActive(true);
                newPriceRt.gameObject.SetActive(false);
                priceCoin.text = purchaseOffer.BingoCredits.ToString();
                bcImageGo.SetActive(true);
                coinsImageGo.SetActive(false);
            }
            else
            {
                // With neither currency set, the cash price layout chosen above stays.
                priceCoinGo.gameObject.SetActive(false);
            }

            // Ribbons are only updated when restricted boosters exist; otherwise they are left
            // untouched.
            if (purchaseOffer.Reward.BoostersRestriction != null && purchaseOffer.Reward.BoostersRestriction.Count > 0)
            {
                ManageBoosterFlags(purchaseOffer);
            }
        }

        /// <summary>
        /// Toggles the coins, daub alert, bingo credits and boosters views by whether each amount
        /// is positive. It counts the views it shows, so rewardsCount ranges from 0 to 4.
        /// </summary>
        private void ManageRewardViews(OfferItemConfiguration offer)
        {
            var rewardsCount = 0;
            
            if (offer.Reward.Coins > 0)
            {
                coinsView.gameObject.SetActive(true);
                coinsImageText.SetText(TextFormatUtils.FormatNumber(offer.Reward.Coins));
                rewardsCount++;
            }
            else
            {
                coinsView.gameObject.SetActive(false);
            }

            if (offer.Reward.DaubAlertHours > 0)
            {
                daubAlertView.gameObject.SetActive(true);
                // Hours display with an H suffix; for example, 24 becomes "24H".
                daubAlertImageText.SetText(offer.Reward.DaubAlertHours.ToString() + "H");
                rewardsCount++;
            }
            else
            {
                daubAlertView.gameObject.SetActive(false);
            }

            if (offer.Reward.BingoCredits > 0)
            {
                bingoCreditsView.gameObject.SetActive(true);
                bingoCreditsImageText.SetText(TextFormatUtils.FormatNumber(offer.Reward.BingoCredits));
                rewardsCount++;
            }
            else
            {
                bingoCreditsView.gameObject.SetActive(false);
            }

            if ((offer.Reward.BoostersRestriction != null && offer.Reward.BoostersRestriction.Count > 0) ||
                (offer.Reward.SpecificBoosters != null && offer.Reward.SpecificBoosters.Count > 0))
            {
                boostersView.gameObject.SetActive(true);
                // Each restriction entry counts as one booster, while specific boosters add their
                // Quantity. Two restriction entries plus specific quantities 3 and 1 show 6.
                var boostersCount = 0;
                if (offer.Reward.BoostersRestriction != null && offer.Reward.BoostersRestriction.Count > 0)
                {
                    boostersCount += offer.Reward.BoostersRestriction.Count;
                }

                if (offer.Reward.SpecificBoosters != null && offer.Reward.SpecificBoosters.Count > 0)
                {
                    foreach (var specificBooster in offer.Reward.SpecificBoosters)
                    {
                          boostersCount += specificBooster.Quantity;
                    }
                }

                boostersImageText.SetText(TextFormatUtils.FormatNumber(boostersCount));
                rewardsCount++;
            }
            else
            {
                boostersView.gameObject.SetActive(false);
            }

            // Only two or three visible rewards change the spacing. With 0, 1 or 4, the layout
            // group keeps whatever spacing it already had, including a value set by an earlier
            // Init.
            switch (rewardsCount)
            {
                case 1:
                    break;
                case 2:
                    horizontalLayoutGroup.spacing = -130;
                    break;
                case 3:
                    horizontalLayoutGroup.spacing = 17;
                    break;
            }
        }

        /// <summary>
        /// Called only with a non-empty BoostersRestriction. FlagType holds the OfferFlagType as an
        /// int. None hides both ribbons, Rare and Unique each show their own ribbon with a count,
        /// and any other value leaves the ribbons as they are.
        /// </summary>
        private void ManageBoosterFlags(OfferItemConfiguration offer)
        {
            if (offer.FlagType == (int)OfferFlagType.None)
            {
                rareBoostersRibbonRt.gameObject.SetActive(false);
                uniqueBoostersRibbonRt.gameObject.SetActive(false);
                return;
            }
            
            if (offer.FlagType == (int)OfferFlagType.Rare)
            {
                rareBoostersRibbonRt.gameObject.SetActive(true);
                uniqueBoostersRibbonRt.gameObject.SetActive(false);

                var boostersCount = 0;
                // Counts only entries whose Quality is exactly "rare_quality_booster"; qualities
                // rare, unique, rare give "2".
                for (int index = 0; index < offer.Reward.BoostersRestriction.Count; index++)
                {
                   if (offer.Reward.BoostersRestriction[index].Quality == "rare_quality_booster")
                   {
                       boostersCount++;  
                   }
                }
                
                rareBoostersCount.SetText(boostersCount.ToString());
            }
            else if (offer.FlagType == (int)OfferFlagType.Unique)
            {
                rareBoostersRibbonRt.gameObject.SetActive(false);
                uniqueBoostersRibbonRt.gameObject.SetActive(true);

                var boostersCount = 0;
                // The same count, for "unique_quality_booster" entries.
                for (int index = 0; index < offer.Reward.BoostersRestriction.Count; index++)
                {
                    if (offer.Reward.BoostersRestriction[index].Quality == "unique_quality_booster")
                    {
                        boostersCount++;  
                    }
                }
                
                uniqueBoostersCount.SetText(boostersCount.ToString());
            }
        }

        /// <summary>
        /// Does nothing but invoke the action given to Init.
        /// </summary>
        public void OnBuyButtonPressed()
        {
            closePopup();
        }
    }
}
