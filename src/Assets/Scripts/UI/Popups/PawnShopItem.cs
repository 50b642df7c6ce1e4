/*
 * Drives one offer row in the pawn shop. Init fills the give side with the collection cost, the
 * get side with the reward and one price view, and records whether spare collections and balances
 * cover the cost. OnExchangeButton rechecks coins and bingo credits against live balances and
 * opens the buy panel on a shortfall; otherwise it trades or plays a not-enough warning. A trade
 * zeroes the reroll counts, locks the shop's trade buttons, buys the offer, removes the paid spare
 * collections and reloads the trade items before unlocking. Init must run before any press, since
 * both paths read currentOffer.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.UI.Canvas;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class PawnShopItem : MonoBehaviour
    {
        #region nest types

        /// <summary>
        /// Each quality has its own icon slot in giveImgs and getImgs, in this order.
        /// </summary>
        private enum Quality {Common = 0, Rare = 1, Unique = 2};
        #endregion
        
        #region UI references

        /// <summary>
        /// Both icon arrays need at least three entries, one per quality, since SetNeededIcon
        /// indexes 0 to 2.
        /// </summary>
        [SerializeField]
        private Image[] giveImgs;
        [SerializeField]
        private Image[] getImgs;

        [SerializeField]
        private Text giveAmount;
        [SerializeField]
        private Text getAmount;
        [SerializeField]
        private Text coinsPriceText;
        [SerializeField]
        private Text realMoneyPriceText;
        [SerializeField]
        private Text bingoCreditsPriceText;
        
        [SerializeField]
        private RectTransform freePriceView;
        [SerializeField]
        private RectTransform coinsPriceView;
        [SerializeField]
        private RectTransform realMoneyPriceView;
        [SerializeField]
        private RectTransform bingoCreditsPriceView;

        [SerializeField]
        private Outline priceOutline;

        [SerializeField]
        private Button tradeButton;

        [SerializeField] private BucketImage backgroundBucketImage;

        [SerializeField] private Image youDontHaveEnoughCollections;
        #endregion

        #region Colors

        /// <summary>
        /// Tints for amounts by quality, used on both sides when the amount is not a shortfall.
        /// </summary>
        private Color commonColor = new Color(0.686274517f, 0.415686283f, 0.09411765f);
        private Color rareColor = new Color(0f, 0.60784316f, 0.6156863f);
        private Color uniqueColot = new Color(0.6039216f, 0f, 0.8f);

        /// <summary>
        /// Price text colors; the shortfall color also marks a collection amount the player can't
        /// cover.
        /// </summary>
        private Color enoughCoinsPriceColor = Color.white;
        private Color notEnoughCoinsPriceColor = Color.red;
        #endregion

        #region ExchangeItem properties

        private OfferItemConfiguration currentOffer;
        /// <summary>
        /// Set in Init: true unless a collection count, the coin balance or the bingo credit
        /// balance was short when the row was built.
        /// </summary>
        private bool isEnoughCollectionsAndCurrencyToTrade;

        #endregion

        #region Initialization

        public void Init(OfferItemConfiguration item, int commonSpare, int rareSpare, int uniqueSpare, string configId)
        {
            currentOffer = item;
            // Reset first so a row initialised again does not carry a shortfall from a previous
            // offer.
            isEnoughCollectionsAndCurrencyToTrade = true;
            
            // One background per config and offer, e.g. config "x" and offer 7 give
            // "popup_x_offer_7_background".
            backgroundBucketImage.ImageName = string.Format("popup_{0}_offer_{1}_background", configId, item.OfferId);
            backgroundBucketImage.NativeSize = false;
            backgroundBucketImage.UpdateImage();
            
            // Only the first positive price quality is shown, checked common, rare, unique; with
            // none positive the give side is left as it was. Example: a price of 3 common with
            // commonSpare 2 shows 3 over COMMON in red and clears the flag.
            if (item.PriceCommonQualityCollection > 0)
            {
                SetNeededIcon(Quality.Common, giveImgs);
                giveAmount.text = item.PriceCommonQualityCollection + "\nCOMMON";
                if (commonSpare >= item.PriceCommonQualityCollection)
                {
                    giveAmount.color = commonColor;
                }
                else
                {
                    giveAmount.color = notEnoughCoinsPriceColor;
                    isEnoughCollectionsAndCurrencyToTrade = false;
                }
            }
            else if (item.PriceRareQualityCollection > 0)
            {
                SetNeededIcon(Quality.Rare, giveImgs);
                giveAmount.text = item.PriceRareQualityCollection + "\nRARE";
                if (rareSpare >= item.PriceRareQualityCollection)
                {
                    giveAmount.color = rareColor;
                }
                else
                {
                    giveAmount.color = notEnoughCoinsPriceColor;
                    isEnoughCollectionsAndCurrencyToTrade = false;
                }
            }
            else if (item.PriceUniqueQualityCollection > 0)
            {
                SetNeededIcon(Quality.Unique, giveImgs);
                giveAmount.text = item.PriceUniqueQualityCollection + "\nUNIQUE";
                if (uniqueSpare >= item.PriceUniqueQualityCollection)
                {
                    giveAmount.color = uniqueColot;
                }
                else
                {
                    giveAmount.color = notEnoughCoinsPriceColor;
                    isEnoughCollectionsAndCurrencyToTrade = false;
                }
            }

            // The reward side follows the same order but has no affordability check.
            if (item.Reward.RewardCommonQualityCollection > 0)
            {
                SetNeededIcon(Quality.Common, getImgs);
                getAmount.text = item.Reward.RewardCommonQualityCollection + "\nCOMMON";
                getAmount.color = commonColor;
            }
            else if (item.Reward.RewardRareQualityCollection > 0)
            {
                SetNeededIcon(Quality.Rare, getImgs);
                getAmount.text = item.Reward.RewardRareQualityCollection + "\nRARE";
                getAmount.color = rareColor;
            }
            else if (item.Reward.RewardUniqueQualityCollection > 0)
            {
                SetNeededIcon(Quality.Unique, getImgs);
                getAmount.text = item.Reward.RewardUniqueQualityCollection + "\nUNIQUE";
                getAmount.color = uniqueColot;
            }

            // Balances are read once here; OnExchangeButton reads them again before trading.
            var ps = GameLogic.Instance.PlayerStorage;

            // The price kind is chosen in order coins, bingo credits, real money, free, and
            // exactly one of the four price views ends up active.
            if (item.Coins > 0)
            {
                freePriceView.gameObject.SetActive(false);
                coinsPriceView.gameObject.SetActive(true);
                realMoneyPriceView.gameObject.SetActive(false);
                bingoCreditsPriceView.gameObject.SetActive(false);
                coinsPriceText.text = item.Coins.FormatNumber();
                if (ps.CoinsBalance >= item.Coins)
                {
                    coinsPriceText.color = enoughCoinsPriceColor;
                }
                else
                {
                    coinsPriceText.color = notEnoughCoinsPriceColor;
                    isEnoughCollectionsAndCurrencyToTrade = false;
                }
            }
            else if(item.BingoCredits > 0)
            {
                freePriceView.gameObject.SetActive(false);
                coinsPriceView.gameObject.SetActive(false);
                realMoneyPriceView.gameObject.SetActive(false);
                bingoCreditsPriceView.gameObject.SetActive(true);
                bingoCreditsPriceText.text = item.BingoCredits.FormatNumber();
                if (ps.BingoCreditsBalance >= item.BingoCredits)
                {
                    bingoCreditsPriceText.color = enoughCoinsPriceColor;
                }
                else
                {
                    bingoCreditsPriceText.color = notEnoughCoinsPriceColor;
                    isEnoughCollectionsAndCurrencyToTrade = false;
                }
            }
            else if (item.Price > 0)
            {
                // A real-money price shows the store text and leaves the flag unchanged.
                freePriceView.gameObject.SetActive(false);
                coinsPriceView.gameObject.SetActive(false);
                realMoneyPriceView.gameObject.SetActive(true);
                bingoCreditsPriceView.gameObject.SetActive(false);
                realMoneyPriceText.text = item.PriceText;
            }
            else
            {
                freePriceView.gameObject.SetActive(true);
                coinsPriceView.gameObject.SetActive(false);
                realMoneyPriceView.gameObject.SetActive(false);
                bingoCreditsPriceView.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Activates the icon for q and hides the other two.
        /// </summary>
        private void SetNeededIcon(Quality q, Image[] imgs)
        {
            imgs[0].gameObject.SetActive(q == Quality.Common);
            imgs[1].gameObject.SetActive(q == Quality.Rare);
            imgs[2].gameObject.SetActive(q == Quality.Unique);
        }

        public void OnExchangeButton()
        {
            // Currency checks use live balances and take precedence over the flag; on a shortfall
            // the buy panel opens, with MoveToAnchor chained onto its show task to reach the coins
            // section, and no trade happens.
            if (currentOffer.Coins > 0 && GameLogic.Instance.PlayerStorage.CoinsBalance < currentOffer.Coins)
            {
                var popup = GameLogic.Instance.InitPopup("BuyPanel");
                popup.Show(true).OkTaskVoid(() => (popup as BuyPanelPopup).MoveToAnchor("shop_coins"));
                return;
            }
            
            // Same check for bingo credits, scrolling to their section.
            if (currentOffer.BingoCredits > 0 && GameLogic.Instance.PlayerStorage.BingoCreditsBalance < currentOffer.BingoCredits)
            {
                var popup = GameLogic.Instance.InitPopup("BuyPanel");
                popup.Show(true).OkTaskVoid(() => (popup as BuyPanelPopup).MoveToAnchor("shop_bingo_credits"));
                return;
            }

            // Currency is enough here, but the flag can still be false from a collection shortfall
            // or from a balance that was low when Init ran.
            if (isEnoughCollectionsAndCurrencyToTrade)
            {
                ExchangeCollectionOffer();
            }
            else
            {
                ShowNotEnoughCollectionsAnimation();
            }
        }
        
        private void ExchangeCollectionOffer()
        {
            // Both reroll counts are zeroed before the purchase is attempted, whatever its result.
            GameLogic.Instance.PlayerStorage.SetZeroPawnShopFreeRerolls();
            GameLogic.Instance.PlayerStorage.SetZeroPawnShopPaidRerolls();
            
            var pawnShopPopup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");
            // All trade buttons are locked through the pawn shop popup for the purchase and the
            // reload that follows.
            pawnShopPopup.DisableTradeButtons();
                
            GameLogic.Instance.BuyShopOffer(currentOffer, null, true).OkVoid(bought =>
            {
                // On a failed purchase nothing further runs.
                if (!bought)
                    return;
                // Spare collections of the paid quality drop by the paid amount only after the
                // purchase succeeds.
                var itemQualityPayed = currentOffer.PawnShopGetPayItemQuality();
                var itemQualityPayedAmount = currentOffer.PawnShopGetPayItemValue();
                
                GameLogic.Instance.CollectionsController.DecreaseSpareCollections(itemQualityPayed, itemQualityPayedAmount);
                    
                // Trade items are reloaded as a fiber task on Unity's task factory using the
                // received amount and quality, and the trade buttons come back only when that
                // finishes.
                FiberTaskExtensions.StartNew(
                        UnityTaskFactory.Default, 
                        PawnShopPanel.Instance.LoadAndSetTradeItems(
                        currentOffer.PawnShopGetRecieveItemValue(), 
                        currentOffer.PawnShopGetRecieveItemQuality(),
                        currentOffer, false)
                        ).OkVoid(pawnShopPopup.EnableTradeButtons);
            });
        }

        private void ShowNotEnoughCollectionsAnimation()
        {
            // The button stays locked during the warning and is unlocked in OnComplete.
            tradeButton.interactable = false;
            
            var seq = DOTween.Sequence();
            
            youDontHaveEnoughCollections.color = new Color(1,1,1, 0);
            youDontHaveEnoughCollections.gameObject.SetActive(true);
            
            youDontHaveEnoughCollections.rectTransform.anchoredPosition = new Vector2(0, 76);
            
            // Timeline: fade in over 0 to 0.25 s, rise from y 76 to 94 over 0.25 to 2.0 s, fade
            // out over 2.0 to 2.25 s, then hide.
            seq.Insert(0, youDontHaveEnoughCollections.DOFade(1, 0.25f));
            seq.Insert(0.25f, youDontHaveEnoughCollections.rectTransform.DOAnchorPosY(94, 1.75f));
            seq.Insert(2, youDontHaveEnoughCollections.DOFade(0, 0.25f));
            
            seq.OnComplete(() =>
            {
                youDontHaveEnoughCollections.gameObject.SetActive(false);
                tradeButton.interactable = true;
            });
        }
        #endregion

        public void EnableTradeButton()
        {
            tradeButton.interactable = true;
        }

        public void DisableTradeButton()
        {
            tradeButton.interactable = false;
        }
    }
}
