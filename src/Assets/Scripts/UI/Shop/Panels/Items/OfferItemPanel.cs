/*
 * Fills one shop offer tile from an OfferItemConfiguration and turns a tap on it into a purchase.
 * Init must run first: it stores the configuration and panel type, then SetCount, SetAdditionInfo
 * and SetPrice read that stored configuration to choose which texts, ribbons and buttons are
 * shown. SetCallBack and the two balance actions are set by the caller and are used later, when
 * OnButtonClick compares the player's coin and bingo credit balances with the price and hands the
 * offer to GameLogic.BuyShopOffer. The buy button is made non-interactable while a click is
 * handled.
 */
using System;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Utils;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Shop.Panels.Items
{
    public class OfferItemPanel : MonoBehaviour
    {
        /// <summary>
        /// Read through GameLogic.Instance on every access, so the balances checked in
        /// OnButtonClick are the ones current at click time.
        /// </summary>
        private PlayerStorage Player
        {
            get { return GameLogic.Instance.PlayerStorage; }
        }

        /// <summary>
        /// Ribbon sprites for booster offers, indexed by FlagType minus one; FlagType 0 means no
        /// ribbon.
        /// </summary>
        [SerializeField] public Sprite[] ribbons;
    
        [SerializeField] private Text title;
        [SerializeField] private Text count;
        [SerializeField] private Text daubAlertText;
        [SerializeField] private Text price;
        [SerializeField] private Image vaultImage;
        [SerializeField] private Image icon;
        [SerializeField] private Image additionalInfoImage;
        [SerializeField] private Image additionCountImage;
        [SerializeField] private Text additionCountText;
        [SerializeField] private Text oldValueText;

        [SerializeField] private Button actionButton;
        [SerializeField] private Button adActionButton;

        [SerializeField] private Sprite bestValueSprite;
        [SerializeField] private Sprite mostPopularSprite;
        [SerializeField] private Sprite coinsVault;
        [SerializeField] private Sprite bingoCreditsVault;
        [SerializeField] private Sprite dollarVault;

        /// <summary>
        /// Set by Init; OnButtonClick returns early while it is still null.
        /// </summary>
        private OfferItemConfiguration offerItemConfiguration;
        private BucketImage bucketImage;
        private UnityAction<RewardItem> callback;
        /// <summary>
        /// Passed on to BuyShopOffer and, for advertising offers, mapped to the ad trigger that is
        /// checked after the purchase.
        /// </summary>
        private ShopPanelType shopPanelType = ShopPanelType.None;

        public void Init(OfferItemConfiguration configuration, Sprite iconSprite, string popupId, ShopPanelType panelType=ShopPanelType.None)
        {
            shopPanelType = panelType;
            offerItemConfiguration = configuration;
            
            // Replacing a null Reward with an empty RewardItem lets SetCount read its fields
            // without null checks; this writes into the configuration object the caller passed in.
            if (offerItemConfiguration.Reward == null)
            {
                offerItemConfiguration.Reward = new RewardItem();
            }

            // Offers with a positive OfferId load their background from bucket storage by a name
            // built from the popup and offer id, for example popup "shop" and offer 7 give
            // "popup_shop_offer_7_background"; otherwise the supplied sprite is used directly.
            if (configuration.OfferId > 0)
            {
                bucketImage = icon.GetComponent<BucketImage>();
                bucketImage.ImageName = string.Format("popup_{0}_offer_{1}_background", popupId,
                    configuration.OfferId);
                bucketImage.NativeSize = false;
                bucketImage.UpdateImage();
            }
            else 
            {
                icon.sprite = iconSprite;
            }
            
            title.text = offerItemConfiguration.Title.ToString();

            SetCount();
            SetAdditionInfo();
            SetPrice();
        }

        public void UpdateColorScheme(Color titleColor, Color countColor)
        {
            title.color = titleColor;
            count.color = countColor;
        }

        public void SetCallBack(UnityAction<RewardItem> callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// Shows one reward kind in the count text, checked in this order: coins, bingo credits,
        /// boosters, daub alert hours. Only the first that applies is shown, so an offer with both
        /// coins and boosters shows only its coins.
        /// </summary>
        private void SetCount()
        {
            daubAlertText.gameObject.SetActive(false);
            if (offerItemConfiguration.Reward.Coins > 0)
            {
                additionCountImage.gameObject.SetActive(false);
                count.text = TextFormatUtils.FormatNumber(offerItemConfiguration.Reward.Coins, useShortVersion: true,
                    shortMinValue: 100000, shortValue: 1000);
            }
            else if (offerItemConfiguration.Reward.BingoCredits > 0)
            {
                additionCountImage.gameObject.SetActive(false);
                count.text = TextFormatUtils.FormatNumber(offerItemConfiguration.Reward.BingoCredits, useShortVersion: true,
                    shortMinValue: 100000, shortValue: 1000);
            }
            else if ((offerItemConfiguration.Reward.BoostersRestriction != null && offerItemConfiguration.Reward.BoostersRestriction.Count > 0) 
                || (offerItemConfiguration.Reward.SpecificBoosters != null &&
                    offerItemConfiguration.Reward.SpecificBoosters.Count > 0))
            {
                additionCountImage.gameObject.SetActive(true);

                int boosterCount = 0;
                if (offerItemConfiguration.Reward.BoostersRestriction != null &&
                    offerItemConfiguration.Reward.BoostersRestriction.Count > 0)
                {
                    boosterCount += offerItemConfiguration.Reward.BoostersRestriction.Count;
                }

                if (offerItemConfiguration.Reward.SpecificBoosters != null &&
                    offerItemConfiguration.Reward.SpecificBoosters.Count > 0)
                {
                    boosterCount += offerItemConfiguration.Reward.SpecificBoosters.Count;
                }

                if (boosterCount == 1)
                {
                    count.text = boosterCount.ToString() + " Booster";
                }
                else
                {
                    count.text = boosterCount.ToString() + " Boosters";
                }
                    
                // Turns the two-character sequence backslash plus n, as it arrives in the text,
                // into a real line break.
                additionCountText.text = offerItemConfiguration.ValueText.Replace("\\n", "\n");

                var innerColor = additionCountImage.color;
                // FlagType 0 hides the ribbon by making the image fully transparent while it stays
                // active; FlagType 2 shows ribbons[1]. A FlagType greater than ribbons.Length
                // throws IndexOutOfRangeException.
                if (offerItemConfiguration.FlagType == 0)
                {
                    innerColor.a = 0;
                }
                else
                {
                    innerColor.a = 1;
                    additionCountImage.sprite = ribbons[offerItemConfiguration.FlagType - 1];
                }
                    
                additionCountImage.color = innerColor;
            }

            else if (offerItemConfiguration.Reward.DaubAlertHours > 0)
            {
                daubAlertText.gameObject.SetActive(true);
                // A value of 1 gives "1 hour"; any other positive value, such as 3, gives "3
                // hours".
                if(offerItemConfiguration.Reward.DaubAlertHours == 1)
                    count.text = offerItemConfiguration.Reward.DaubAlertHours + " hour";
                else
                    count.text = offerItemConfiguration.Reward.DaubAlertHours + " hours";
            }
            else
            {
                additionCountImage.gameObject.SetActive(false);
            }

            // The old value text is shown only when it has content and hidden otherwise, whichever
            // reward branch ran above.
            var isOldValueText = !string.IsNullOrEmpty(offerItemConfiguration.OldValueText);
            oldValueText.gameObject.SetActive(isOldValueText);
            if (isOldValueText)
            {
                oldValueText.text = offerItemConfiguration.OldValueText;
            }
        }

        /// <summary>
        /// Starts from the normal buy button and swaps to the ad button for advertising offers.
        /// Otherwise the price follows the first non-zero of Coins and BingoCredits, each with its
        /// currency sprite, or, when only a BundleId is set, the store price text with the currency
        /// image hidden.
        /// </summary>
        private void SetPrice()
        {
            adActionButton.gameObject.SetActive(false);
            actionButton.gameObject.SetActive(true);
            
            if (offerItemConfiguration.AdvertisingOffer)
            {
                adActionButton.gameObject.SetActive(true);
                actionButton.gameObject.SetActive(false);
            }
            else if (offerItemConfiguration.Coins > 0)
            {
                vaultImage.sprite = coinsVault;
                vaultImage.SetNativeSize();
                price.text = offerItemConfiguration.Coins.ToString();
            }
            else if (offerItemConfiguration.BingoCredits > 0)
            {
                vaultImage.sprite = bingoCreditsVault;
                vaultImage.SetNativeSize();
                price.text = offerItemConfiguration.BingoCredits.ToString();
            }
            else if (!string.IsNullOrEmpty(offerItemConfiguration.BundleId))
            {
                vaultImage.gameObject.SetActive(false);
                price.text = offerItemConfiguration.PriceText;
            }
        }

        /// <summary>
        /// Best value wins over most popular when both are set; with neither, the badge image is
        /// deactivated.
        /// </summary>
        private void SetAdditionInfo()
        {
            if (offerItemConfiguration.IsBestValue)
            {
                additionalInfoImage.sprite = bestValueSprite;
            }
            else if (offerItemConfiguration.IsMostPopular)
            {
                additionalInfoImage.sprite = mostPopularSprite;
            }
            else
            {
                additionalInfoImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Invoked instead of buying when the offer costs more coins than the player holds; the
        /// credits action below does the same for bingo credits.
        /// </summary>
        public UnityAction onBadCoinsBalanceAction;
        public UnityAction onBadCreditsBalanceAction;
        public void OnButtonClick()
        {
            // Disabling the button first keeps repeated taps from starting a second purchase while
            // this one is handled; each early return turns it back on.
            actionButton.interactable = false;
            if (offerItemConfiguration == null)
            {
                actionButton.interactable = true;
                return;
            }
       
            EventTrackingManager.UiInteraction(
                "shop",
                "buy",
                string.Empty,
                this.gameObject,
                offerItemConfiguration);

            // Example: an offer costing 500 coins with a balance of 300 fires
            // onBadCoinsBalanceAction and returns without buying. Offers with Coins 0 skip this
            // check.
            if (offerItemConfiguration.Coins > 0 && Player.CoinsBalance < offerItemConfiguration.Coins)
            {
                if (onBadCoinsBalanceAction != null)
                {
                    onBadCoinsBalanceAction();
                }

                actionButton.interactable = true;
                return;
            }

            if (offerItemConfiguration.BingoCredits > 0 && Player.BingoCreditsBalance <
                offerItemConfiguration.BingoCredits)
            {
                if (onBadCreditsBalanceAction != null)
                {
                    onBadCreditsBalanceAction();
                }

                actionButton.interactable = true;
                return;
            }

            {
                // Records where the purchase came from for event tracking before BuyShopOffer
                // runs.
                EventTrackingManager.PlaceOfPurchase = "BuyPanel";

                GameLogic.Instance.BuyShopOffer(offerItemConfiguration, callback, panelType: shopPanelType).SThen(task =>
                {
                    // Once an advertising offer has been used, the tile is destroyed if the ad
                    // trigger for this panel type reports no ad available.
                    if (offerItemConfiguration.AdvertisingOffer)
                    {
                        var trigger = GameLogic.PanelTypeToAdvertisementTrigger(shopPanelType);
                        if (!AdvertisementManager.Instance.IsAdAvailable(trigger))
                        {
                            UnityEngine.Object.Destroy(gameObject);
                        }
                    }

                    actionButton.interactable = true;
                    return task;
                }).UCatchError("BuyShopOffer");
            }
        }

    }
}
