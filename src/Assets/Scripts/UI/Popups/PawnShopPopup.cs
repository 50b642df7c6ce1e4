/*
 * Shows collection-exchange offers as PawnShopItem cards in a scrolling list, with counters of
 * spare items per quality. Init stores the offers and config id and reads the three spare counts.
 * It then either re-inits the existing cards in order or destroys and rebuilds them, handing each
 * card the same counts and id. While shown, the popup subscribes once to the player's StatsChanged
 * event, whose handler reruns Init with the stored arguments, and OnHided unsubscribes. Showing
 * starts the pawn-shop music and ambience, and hiding returns to lobby music unless
 * KeepPanelActive is set.
 */
namespace Assets.Scripts.UI.Popups {
    using System.Collections.Generic;

    using DG.Tweening;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Purchasing;

    using TalreBex;
    using TalreBex.UI;
    using TalreBex.UI.Canvas;

    using Assets.Scripts.UI.Lobby;
    using Assets.Scripts.UI.Sound;

    using Assets.Scripts.Game;
    using Facebook.Unity;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.ApiModels.Data;
    using TalreBex.AssetsManagment;

    using AudioType = TalreBex.AssetsManagment.AudioType;

    public class PawnShopPopup : BasePopup {
        [SerializeField]
        private RectTransform infoPanelRt;

        [SerializeField]
        private RectTransform contentRt;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private PawnShopItem itemPrefab;

        [SerializeField]
        private CurrencyView coinsCurrencyView;

        [SerializeField]
        private CurrencyView bingoCurrencyView;

        [SerializeField]
        private ImageText2 commonCount;

        [SerializeField]
        private ImageText2 rareCount;

        [SerializeField]
        private ImageText2 uniqueCount;

        [SerializeField]
        private Button infoButton;

        [SerializeField]
        private PawnShopPopupTooltip tooltip;

        /// <summary>
        /// One entry per created card. It is reused when its count matches the number of
        /// collection-exchange offers and rebuilt otherwise.
        /// </summary>
        private List<PawnShopItem> itemInstances;

        /// <summary>
        /// True while player_StatsChanged is subscribed; it stops a second subscription and is
        /// cleared on hide.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Last Init arguments, replayed whenever player stats change.
        /// </summary>
        private List<OfferItemConfiguration> currentOffers;
        private string currentConfigId;

        /// <summary>
        /// When true, hiding leaves the pawn-shop audio playing and PawnShopPanel shown.
        /// </summary>
        public bool KeepPanelActive;
        
        protected override void OnShowing() {
            coinsCurrencyView.Init();
            bingoCurrencyView.Init();
            infoPanelRt.gameObject.SetActive(false);

            base.OnShowing();
            // Normalized (1,1) puts the vertical scroll at its top.
            this.scrollRect.normalizedPosition = Vector2.one;

			LSingleton<SoundManger>.Instance.PlaySoundPawnShopBG();
			LSingleton<SoundManger>.Instance.PlayAmbiencePawnShop();
        }

        protected override void OnShown() {
            var player = GameLogic.Instance.PlayerStorage;
            PawnShopPanel.Instance.SetAsLastSibling();

            // The flag is recorded before showing, so the tooltip appears once per player.
            if (!player.ShownFtuePopup("pawnShopPopupTooltipFtue")) {
                player.AddFtuePopupShown("pawnShopPopupTooltipFtue");
                tooltip.Show();
            }

            if (!isInitialized) {
                isInitialized = true;
				player.StatsChanged += player_StatsChanged;
                // Refreshes at once with the stored arguments; if Init was never called they are
                // null and Init only logs an error.
                player_StatsChanged(null);
            }

            PlaySoundEffect("PawnShop.EnterSnd");
            PlaySoundBingoPopupOpen();

			base.OnShown();
        }

        public void Init(List<OfferItemConfiguration> offers, string configId) {
            if (offers == null || configId == null) {
                TeldaRen.LLogger.Current.Error("[PawnShopPopup] Offers or config id was null!");
                return;
            }

            currentOffers = offers;
            currentConfigId = configId;

            var common = "common_quality_collection";
            var rare = "rare_quality_collection";
            var unique = "unique_quality_collection";

            // Counts are read once and handed to every card.
            var cCount = GameLogic.Instance.CollectionsController.GetSpareCountByQuality(common);
            var rCount = GameLogic.Instance.CollectionsController.GetSpareCountByQuality(rare);
            var uCount = GameLogic.Instance.CollectionsController.GetSpareCountByQuality(unique);

            commonCount.SetText(cCount.ToString());
            rareCount.SetText(rCount.ToString());
            uniqueCount.SetText(uCount.ToString());

            var exchangeOffers = offers.FindAll(o => o.IsCollectionExchangeOffer);
            // Cards are kept only if their number matches: 4 cards and 3 exchange offers destroy
            // all 4 and build 3, while 3 and 3 re-init in place. DestroyImmediate removes old
            // cards from contentRt before new ones are parented.
            if (itemInstances != null && itemInstances.Count != exchangeOffers.Count) {
                foreach (var item in itemInstances) {
                DestroyImmediate(item.gameObject);
                }

                itemInstances = null;
            }

            if (itemInstances == null) {
                itemInstances = new List<PawnShopItem>();
                
                foreach (var offer in offers) {
                    if (!offer.IsCollectionExchangeOffer)
                        continue;

                    var item = Instantiate(itemPrefab);

                    // SetParent keeps the world transform by default, so local scale is reset to 1
                    // afterwards.
                    item.transform.SetParent(contentRt);
                    item.transform.localScale = Vector3.one;

                    item.Init(offer, cCount, rCount, uCount, configId);

                    itemInstances.Add(item);
                }
            } else {
                // Card i gets exchange offer i, which matches because creation walked the offers
                // in the same order with the same filter.
                for (var i = 0; i < exchangeOffers.Count; i++) {
                    itemInstances[i].Init(exchangeOffers[i], cCount, rCount, uCount, configId);
                }
            }
        }

        public void OnInfoButtonClick() {
            // activeSelf stays true during the close tween, because deactivation waits for it to
            // complete.
            if (!infoPanelRt.gameObject.activeSelf) {
                OpenInfoPanel();
            } else {
                CloseInfoPanel();
            }
        }

        public void OpenInfoPanel() {
            // The button stays disabled for the 0.15-second tween, so a click cannot start a
            // second tween midway.
            infoButton.interactable = false;
            infoPanelRt.localScale = Vector3.zero;
            infoPanelRt.gameObject.SetActive(true);

            PlaySoundBingoPopupOpen();

            infoPanelRt.DOScale(Vector3.one, 0.15f).OnComplete(delegate {
                infoButton.interactable = true;
            });
        }

        public void CloseInfoPanel() {
            infoButton.interactable = false;

            PlaySoundBingoPopupClose();

            infoPanelRt.DOScale(Vector3.zero, 0.15f).OnComplete(delegate {
                infoButton.interactable = true;
                infoPanelRt.gameObject.SetActive(false);
            });
        }

        public override void OnCloseButtonPress() {
            base.OnCloseButtonPress();
        }

        protected override void OnHiding() {
            tooltip.HideIfActive();
            base.OnHiding();
        }

        protected override void OnHided() {
            PlaySoundBingoPopupClose();
            base.OnHided();

            if (!KeepPanelActive) {
                LSingleton<SoundManger>.Instance.StopSoundPawnShopBG();
                LSingleton<SoundManger>.Instance.StopAmbiencePawnShop();
            	LSingleton<SoundManger>.Instance.PlayLobbyBackgroundMusic();

            	PawnShopPanel.Instance.HideAnimation(false);
            }

            // Pairs with the OnShown subscription, so the next show subscribes again exactly once.
            if (isInitialized) {
                GameLogic.Instance.PlayerStorage.StatsChanged -= player_StatsChanged;
                isInitialized = false;
            }
        }

        public void EnableTradeButtons() {
        	// itemInstances is null until the first successful Init.
        	if (itemInstances != null && itemInstances.Count > 0) {
        		foreach (var item in itemInstances) {
        			item.EnableTradeButton();
        		}
        	}
        }

        public void DisableTradeButtons() {
        	if (itemInstances != null && itemInstances.Count > 0) {
        		foreach (var item in itemInstances) {
        			item.DisableTradeButton();
        		}
        	}
        }

        /// <summary>
        /// The event argument is ignored.
        /// </summary>
        private void player_StatsChanged(object e) {
            Init(currentOffers, currentConfigId);
        }

        private void PlaySoundEffect(string key) {
            var path = LSingleton<SoundManger>.Instance.GetPath(key);
            var clip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip(path);
            AudioGlobalManager.GetAudioInstance("general.popupappear").Play(clip, AudioType.Effect);
        }

        /// <summary>
        /// Plays through TryPlayEffect with the path directly, unlike PlaySoundEffect, which loads
        /// a clip and plays it on a named audio instance.
        /// </summary>
        private void PlaySoundBingoPopupOpen() {
            var key = "BingoPopup.PopupOpen";
            var path = LSingleton<SoundManger>.Instance.GetPath(key);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundBingoPopupClose() {
            var key = "BingoPopup.PopupClosed";
            var path = LSingleton<SoundManger>.Instance.GetPath(key);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }
    }
}
