/*
 * Renders one card-bundle option on the buy-card screen and performs the purchase when it is
 * clicked. Init fills the count and price texts and switches between a plain price and a
 * discounted layout when promo data is given. It then styles the item as locked or active from the
 * player's level, the island and the promotions controller. Both the card and buy buttons route to
 * OnBuyButtonClicked, which either sends the player to the shop for more bingo credits or deducts
 * the price and raises CardBought. The parent CanvasGroup is locked after a purchase and unlocked
 * by the next Init call.
 */
#region

using System;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Sound;
using Context;
using Context.BuyCardOptions;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.UI.BuyCard {
    public class CardItemView : MonoBehaviour {
        #region private properties

        [SerializeField]
        private Text countText;

        [SerializeField]
        private Button cardButton;

        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Image img;
        [SerializeField]
        private Image lockImg;

        [SerializeField]
        private Material desaturator;

        [SerializeField]
        private GameObject requiredLvlImage;

        [SerializeField]
        private Text requiredLvlText;

        [SerializeField]
        private Text playText;

        [SerializeField]
        private Text discountPrice;

        [SerializeField]
        private Text discountAmountPercent;

        [SerializeField]
        private RectTransform discountViewRt;

        [SerializeField]
        private RectTransform priceViewRt;

        [SerializeField]
        private Image discountBadge;

        [SerializeField]
        private Image crossLineOnOldPrice;

        [SerializeField]
        private Sprite activeCrossLine;

        [SerializeField]
        private Sprite disabledCrossLine;

        [SerializeField]
        private Sprite activeSaleBadge;

        [SerializeField]
        private Sprite disabledSaleBadge;

        [SerializeField] private Sprite crossActiveOneDigit;
        [SerializeField] private Sprite crossActiveTwoDigits;
        [SerializeField] private Sprite crossActiveTreeDigits;

        [SerializeField] private Sprite crossDisabledOneDigit;
        [SerializeField] private Sprite crossDisabledTwoDigits;
        [SerializeField] private Sprite crossDisabledTreeDigits;

        [SerializeField] private Outline discountPercentOutline;
        [SerializeField] private Outline discountPriceOutline;

        #endregion




        public Button buyButton;

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does not throw.
        /// </summary>
        public event Action<BuyCardOptionData, Sprite> CardBought = (a, b) => { };


        /// <summary>
        /// The option the click handler charges for; when Init receives promo data, this holds the
        /// promo option rather than the one passed as data.
        /// </summary>
        public BuyCardOptionData BuyCardOptionData { get; private set; }

        private CanvasGroup canvasGroup;
        private CanvasGroup parentCanvasGroup;

        [UsedImplicitly]
        private void Awake() {
            // The parent CanvasGroup is read here and used unchecked by Init and the click
            // handler, so the parent object must carry one.
            if (canvasGroup == null) {
                canvasGroup = GetComponent<CanvasGroup>();
                parentCanvasGroup = transform.parent.GetComponent<CanvasGroup>();
            }

            // Both buttons share one handler, so tapping the card art buys exactly as the buy
            // button does.
            buyButton.onClick.AddListener(OnBuyButtonClicked);
            cardButton.onClick.AddListener(OnBuyButtonClicked);
        }

        public Sprite GetSprite() {
            return img.sprite;
        }

        public RectTransform GetDiscountBadgeRt() {
            return discountBadge.rectTransform;
        }

        public void Init(BuyCardOptionData data, BuyCardOptionData promoData = null) {
            var PlayerLvl = GameLogic.Instance.PlayerStorage.Level;
            // Re-enables the clicks that OnBuyButtonClicked disabled on the last purchase.
            parentCanvasGroup.interactable = true;
            BuyCardOptionData = data;
            countText.text = BuyCardOptionData.cards_count + " cards";

            // Promo layout: discountPrice shows the regular price, priceText shows the promo
            // price, and the sale badge is shown.
            if (promoData != null) {
                playText.gameObject.SetActive(false);
                discountViewRt.gameObject.SetActive(true);
                discountPrice.text = BuyCardOptionData.price.bingo_credits.ToString();
                priceText.text = promoData.price.bingo_credits.ToString();
                discountBadge.gameObject.SetActive(true);
                // The drop from the regular price, truncated toward zero: regular 30 and promo 20
                // give (30 - 20) / 30 * 100 = 33.3, shown as 33% OFF on two lines.
                var persentDisc = (int) (((float) BuyCardOptionData.price.bingo_credits - (float) promoData.price.bingo_credits) /
                                         BuyCardOptionData.price.bingo_credits *
                                         100);
                discountAmountPercent.text = persentDisc.ToString() + "%\nOFF";

                // Swapped after the texts are filled, so the level lock below and the price check
                // and deduction on click all use the promo option.
                BuyCardOptionData = promoData;
                // Offsets depend on the promo price's digit count: one digit puts the cross line
                // at 11 and the price blocks at -5 and 5, two digits moves only the cross line to
                // 8, and three or more leaves everything at zero.
                if (promoData.price.bingo_credits.ToString().Length == 1) {
                    crossLineOnOldPrice.rectTransform.anchoredPosition = new Vector2(11, 0);
                    priceViewRt.anchoredPosition = new Vector2(-5, 0);
                    discountViewRt.anchoredPosition = new Vector2(5, 0);
                } else if (promoData.price.bingo_credits.ToString().Length == 2) {
                    crossLineOnOldPrice.rectTransform.anchoredPosition = new Vector2(8, 0);
                    priceViewRt.anchoredPosition = Vector2.zero;
                    discountViewRt.anchoredPosition = Vector2.zero;
                } else {
                    crossLineOnOldPrice.rectTransform.anchoredPosition = Vector2.zero;
                    priceViewRt.anchoredPosition = Vector2.zero;
                    discountViewRt.anchoredPosition = Vector2.zero;
                }

            } else {
                crossLineOnOldPrice.rectTransform.anchoredPosition = Vector2.zero;
                playText.gameObject.SetActive(true);
                // Without a promo, the price block shifts left less as the price gets longer: -14
                // for one digit, -7 for two, none for three or more.
                if (data.price.bingo_credits.ToString().Length == 1) {
                    priceViewRt.anchoredPosition = new Vector2(-14, 0);
                } else if (data.price.bingo_credits.ToString().Length == 2) {
                    priceViewRt.anchoredPosition = new Vector2(-7, 0);
                } else {
                    priceViewRt.anchoredPosition = Vector2.zero;
                }

                discountViewRt.gameObject.SetActive(false);
                priceText.text = BuyCardOptionData.price.bingo_credits.ToString();
                discountBadge.gameObject.SetActive(false);
            }

            var isAllCardAvailtable = GameLogic.Instance.PromotionsController.AllCardsAvailabe();

            // Locked when the option needs a higher level than the player has, unless the island
            // is a featured bingo island or a promotion makes all cards available.
            if (BuyCardOptionData.required_level > PlayerLvl && !ContextLogic.IsFeaturedBingo(ContextLogic.IslandConfiguration.Alias) && !isAllCardAvailtable) {
                // Styling in both branches is applied only when this object has its own
                // CanvasGroup.
                if (canvasGroup) {
                    discountPercentOutline.enabled = false;
                    discountBadge.sprite = disabledSaleBadge;
                    // The cross-line sprite matches the promo price's digit count; with no promo,
                    // the three-digit variant is set.
                    if (promoData != null) {
                        if (promoData.price.bingo_credits.ToString().Length == 1) {
                            crossLineOnOldPrice.sprite = crossDisabledOneDigit;
                        } else if (promoData.price.bingo_credits.ToString().Length == 2) {
                            crossLineOnOldPrice.sprite = crossDisabledTwoDigits;

                        } else {
                                crossLineOnOldPrice.sprite = crossDisabledTreeDigits;
                        }
                    } else {
                        crossLineOnOldPrice.sprite = crossDisabledTreeDigits;
                    }
                    crossLineOnOldPrice.SetNativeSize();
                    discountPriceOutline.effectColor = new Color(0.1764706f, 0.1764706f, 0.1764706f);

                    lockImg.gameObject.SetActive(true);
                    requiredLvlImage.SetActive(true);
                    // Locked look: the card and buy button get the desaturating material, the lock
                    // and level badge show, and the CanvasGroup blocks input while staying fully
                    // opaque.
                    img.material = desaturator;
                    requiredLvlText.text = "lvl." + BuyCardOptionData.required_level;
                    buyButton.image.material = desaturator;

                    canvasGroup.interactable = false;
                    canvasGroup.alpha = 1f;
                    // Greys the outline on each direct child of the buy button that has one.
                    foreach (Transform item in buyButton.transform) {
                        var outline = item.GetComponent<Outline>();
                        if (outline != null) {
                            outline.effectColor = new Color(0.30f, 0.30f, 0.30f, 1.00f);
                        }
                    }

                }
            } else {
                if (canvasGroup) {
                    discountPercentOutline.enabled = true;

                    discountBadge.sprite = activeSaleBadge;
                    if (promoData != null) {
                        if (promoData.price.bingo_credits.ToString().Length == 1) {
                            crossLineOnOldPrice.sprite = crossActiveOneDigit;
                        } else if (promoData.price.bingo_credits.ToString().Length == 2) {
                            crossLineOnOldPrice.sprite = crossActiveTwoDigits;
                        } else {
                            crossLineOnOldPrice.sprite = crossActiveTreeDigits;
                        }
                    } else {
                        crossLineOnOldPrice.sprite = crossActiveTreeDigits;
                    }

                    crossLineOnOldPrice.SetNativeSize();
                    discountPriceOutline.effectColor = new Color(0.47843137f, 0.050980393f, 0.05490196f);

                    lockImg.gameObject.SetActive(false);
                    requiredLvlImage.SetActive(false);
                    // Clearing the materials undoes any desaturation from an earlier locked Init,
                    // since the same view can be initialised again with another option.
                    img.material = null;
                    buyButton.image.material = null;
                    canvasGroup.interactable = true;
                    canvasGroup.alpha = 1f;
                    foreach (Transform item in buyButton.transform) {
                        var outline = item.GetComponent<Outline>();
                        if (outline != null) {
                            outline.effectColor = new Color(0.019607844f, 0.3372549f, 0.019607844f, 1.00f);
                        }
                    }
                }

            }
        }

        private void OnBuyButtonClicked() {
            PlaySoundSelectCard();

            // With too few credits, the BuyPanel popup opens and, after OK, is moved to its
            // shop_bingo_credits anchor; nothing is charged.
            if (GameLogic.Instance.PlayerStorage.BingoCreditsBalance < BuyCardOptionData.price.bingo_credits) {
                var popup = GameLogic.Instance.InitPopup("BuyPanel");
                popup.Show().OkTaskVoid(() => (popup as BuyPanelPopup).MoveToAnchor("shop_bingo_credits"));
                return;
            }
            // Input on the whole group is blocked before charging, so another click cannot buy
            // again until Init runs; credits are deducted before subscribers are notified.
            parentCanvasGroup.interactable = false;
            GameLogic.Instance.PlayerStorage.DecreaseBingoCredits(BuyCardOptionData.price.bingo_credits);
            CardBought(BuyCardOptionData, img.sprite);
        }

        private void PlaySoundSelectCard() {
            var sound = "Bingo.SelectCard";
            var path = SoundManger.Instance.GetPath(sound);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true);
        }
    }
}
