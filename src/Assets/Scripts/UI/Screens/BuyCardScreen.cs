/*
 * Runs the screen where the player picks a card package before a bingo round and then hands off to
 * the bingo screen. OnShowing and OnShown reset per-showing state and fill the card slots from the
 * island configuration. Each frame, Update advances the island and runs the countdown. When a slot
 * raises CardBought, the round is joined and the pausable clock is paused through popups and
 * animations until the selection animation resumes it. When the countdown expires, the screen
 * hides itself and pushes "Screen.Bingo"; leaving through the settings panel instead quits the
 * round via OnGoToLobby.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bingo;
using Context;
using Context.BuyCardOptions;
using DG.Tweening;
using Facebook.Unity;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Helpers;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnitySWF.SWF;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.UI.BuyCard;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Sound;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;

namespace Assets.Scripts.UI.Screens
{
    /// <summary>
    /// BaseScreen drives the lifecycle used here: OnShowing, then OnShown, and on hide
    /// HideAnimation followed by OnHided.
    /// </summary>
    public class BuyCardScreen : BaseScreen
    {
        [SerializeField] private Button settingsButton;
        [SerializeField] private ImageText2 timerText;
        [SerializeField] private CurrencyView bingoCreditsView;
        [SerializeField] private CollectionButton collectionButon;
        [SerializeField] private Button paytableButton;
        [SerializeField] private Button promoPaytableButton;
        [SerializeField] private AnimationPlayer paytableAnimationPlayer;
        [SerializeField] private RectTransform paytableButtonRT;
        [SerializeField] private CardItemView[] cardItems;
        [SerializeField] private GameObject objToHideAfterBuying;
        [SerializeField] private GameObject paytableObj;
        [SerializeField] private Button returnFromPaytableButton;
        [SerializeField] private Text roomName;
        [SerializeField] private Image selectedCardImg;
        [SerializeField] private Image vImage;
        [SerializeField] private Image newRibbon;
        [SerializeField] private GameObject timerObj;
        [SerializeField] private RectTransform containerRt;
        [SerializeField] private RectTransform collectionButtonRt;
        [SerializeField] private BuyCardScreenAnimation buyCardScreenAnimation;
        [SerializeField] private SelectCardAnimation selectCardAnimation;
        [SerializeField] private RectTransform currencyPanelRT;        
        [SerializeField] private ClockAnimation clockAnimation;
        [SerializeField] private ImageText2 xpPerDaubText;
        [SerializeField] private ImageText2 promoXpPerDaubText;
        [SerializeField] private Image crossLineXpPerdaub;
        [SerializeField] private Image achievementCountIndicator;
        [SerializeField] private Text achievementCountIndicatorText;
        [SerializeField] private LevelView levelView;
        [SerializeField] private CanvasGroup contentCanvas;
        private int left;
    
        /// <summary>
        /// When true, the next OnShowing skips the screen-appear sound; OnShowing always clears it,
        /// so it suppresses one showing only.
        /// </summary>
        public bool BlockSound;

        /// <summary>
        /// Wraps each island update in Update: a false result from Run ends that frame early, and
        /// an exception escaping it is treated as fatal for the round.
        /// </summary>
        private readonly CollectExceptionBeforeThrow runner = new CollectExceptionBeforeThrow(
            new Dictionary<Type, int>
            {
                {typeof (BingoGenerateException), 100}, {typeof (Exception), 10}
            });

        private bool showSandClock;
        /// <summary>
        /// Once set, Update does nothing until DestroyItems clears it on hide, so the hide-and-push
        /// transition cannot start twice while Hide is still running.
        /// </summary>
        private bool isReady;
        private Tween clockAppearTween;
        /// <summary>
        /// Created on the first countdown frame of a showing and cleared in OnShowing; the end of
        /// its playback is one of the gates for starting the round.
        /// </summary>
        private Tween sandAnimationTween;
        /// <summary>
        /// The option paid for during this showing, or null; OnGoToLobby uses its price to give the
        /// credits back.
        /// </summary>
        private BuyCardOptionData cardBought;
        /// <summary>
        /// Chooses whether HideAnimation plays the buy-card hide animation or completes at once.
        /// </summary>
        private bool isBuyCards;

        /// <summary>
        /// Wires the buttons once. Both paytable buttons open the same paytable object.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            collectionButon.OnClick += OnCollectionsButtonClicked;
            settingsButton.onClick.AddListener(OnSettingsButtonClicked);
            paytableButton.onClick.AddListener(() =>
            {
                PlaySoundBingoPopupOpen();
                paytableObj.SetActive(true);
            });
            promoPaytableButton.onClick.AddListener(() =>
            {
                PlaySoundBingoPopupOpen();
                paytableObj.SetActive(true);
            });
            // The promotion is checked only here, so which paytable button is visible does not
            // change on later showings.
            bool promo = GameLogic.Instance.PromotionsController.IsIncreasedTreasureChestPayoutActiveAndAvailable();
            paytableButton.gameObject.SetActive(!promo);
            promoPaytableButton.gameObject.SetActive(promo);
            returnFromPaytableButton.onClick.AddListener(() =>
            {
                PlaySoundBingoPopupClose();                
                paytableObj.SetActive(false);
            });
            paytableObj.GetComponent<BucketImage>().UpdateImage();
        }

        /// <summary>
        /// Per frame check buy card progresses
        /// </summary>
        [UsedImplicitly]
        private void Update()
        {
            var island = GameLogic.Instance.BingoIsland;
            if (island == null)
                return;

            // After the transition has started, the island is no longer advanced from this screen.
            if (isReady) return;

            // Read from the pausable clock, so the countdown freezes while that clock is paused,
            // e.g. during the purchase popups.
            long currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();

            try
            {
                if (!runner.Run(() => { island.Update(currentTime); }))
                    return;
            }
            catch (Exception ex)
            {
                LLogger.Current.ErrorTag("BingoGenerate", ex);

                OnGoToLobby();
                GameLogic.Instance.GoToLobby();

                PopupHelper.ShowErrorPopup(ex.ToString());
                return;
            }

            BingoRound activeBingoRound = island.ActiveBingoRound;

            // The countdown runs only once a start time exists, the player has joined, and the
            // clock is running.
            if (activeBingoRound.RoundStartMilliseconds > 0 && activeBingoRound.IsPlayerJoint &&
                !GameLogic.Instance.BingoPausableTime.IsPaused)
            {
                // Milliseconds until the round starts. For example, a start of 25000 and a current
                // time of 10500 leave 14500, so the sand animation gets 14 seconds (integer
                // division) and the timer shows "14".
                long left = activeBingoRound.RoundStartMilliseconds - currentTime;
                if (sandAnimationTween == null)
                {
                    sandAnimationTween = clockAnimation.AnimateSand(left/1000);
                }

                if (left > 0)
                {
                    timerText.SetText(((int) (left/1000)).ToString());
                }
                else
                {
                    // The round starts only when all three conditions hold: the countdown has
                    // expired, the sand animation has finished, and the player owns cards.
                    // Otherwise this branch is re-checked every frame.
                    if (sandAnimationTween != null && !sandAnimationTween.IsPlaying()
                        && activeBingoRound.PlayerCards.Count > 0)
                    {
                        // Set before calling Hide, because Hide completes asynchronously and later
                        // frames would otherwise enter this branch again.
                        isReady = true;
                        timerText.SetText("0");
                        PlaySoundStartRoundExperience();
                        // After hiding, it pauses the clock again for the bingo screen. It also
                        // clears the settings callback so settings no longer routes to
                        // OnGoToLobby, and puts the settings panel into the same hidden layout
                        // that OnShown uses.
                        Hide().OkVoid(r =>
                        {
                            BingoScreen bingoScreen = ScreensContainer.Get<BingoScreen>("Screen.Bingo");
                            bingoScreen.SetInitedBallsGrid(false);
                            GameLogic.Instance.BingoPausableTime.Pause();
                            var settingsBot = ScreensContainer.Get<SettingsPopup>("Settings");
                            settingsBot.SetCallback(null);
                            ScreensContainer.Instance.PushScreen("Screen.Bingo");
                            settingsBot.SetTop();
                            settingsBot.IsFullyHidedAndAnchor = false;
                            settingsBot.GoToState(1);
                            settingsBot.hidedWoodPanelX = -450;
                            settingsBot.SetHidedState();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Resets per-showing state, rebuilds the card slots, and re-enables input that OnShowing
        /// disabled.
        /// </summary>
        protected override void OnShown()
        {
            base.OnShown();
            collectionButon.IsDisable = false;
            paytableButtonRT.localScale = Vector3.one;
            vImage.fillAmount = 0;
            isBuyCards = false;
            // Includes inactive children, so images under hidden objects such as the paytable are
            // refreshed too.
            var bmUiImages = GetComponentsInChildren<BucketImage>(true);
            if (bmUiImages != null)
            {
                foreach (var bmUiImage in bmUiImages)
                {
                    bmUiImage.UpdateImage();
                }
            }
            timerText.SetText(string.Empty);
            buyCardScreenAnimation.ActivateFader(false);
            roomName.text = ContextLogic.IslandConfiguration.Name;
            objToHideAfterBuying.SetActive(true);
            cardBought = null;
            InitCardItems();
            xpPerDaubText.SetText(ContextLogic.IslandConfiguration.XpPerDaub.ToString());
            // With a multiplier of 2 and XpPerDaub 5, the base text shows 5, the cross line is
            // shown over it, and the promo text shows 10. A multiplier of 1 or less hides both the
            // cross line and the promo text.
            int multilpier = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier();
            bool show = multilpier > 1;

            crossLineXpPerdaub.gameObject.SetActive(show);
            promoXpPerDaubText.gameObject.SetActive(show);
            if (show)
            {
                int totalXpPerDaub = ContextLogic.IslandConfiguration.XpPerDaub*multilpier;
                promoXpPerDaubText.SetText(totalXpPerDaub.ToString());
            }
            var settingsBot = ScreensContainer.Get<SettingsPopup>("Settings");
            settingsBot.SetTop();
            // While this screen is up, leaving through settings calls OnGoToLobby, which quits a
            // joined round and returns the card price.
            settingsBot.SetCallback(OnGoToLobby);
            settingsBot.IsFullyHidedAndAnchor = false;
            settingsBot.GoToState(1);
            settingsBot.hidedWoodPanelX = -450;
            settingsBot.SetHidedState();            
            bingoCreditsView.Init();
            contentCanvas.interactable = true;
        }

        /// <summary>
        /// CheckSettingsPanelState runs first on every hide. The card-bought animation plays only
        /// after a purchase in this showing; otherwise an already completed true result is
        /// returned.
        /// </summary>
        protected override Task HideAnimation()
        {
            CheckSettingsPanelState();           
            return isBuyCards ? UnityThread.Factory.StartNew(AnimateHide()) : Task.FromResult((BoolClass)true);
        }

        /// <summary>
        /// Collapses the settings panel only when it is fully visible.
        /// </summary>
        private void CheckSettingsPanelState()
        {
            var settingsBot = ScreensContainer.Get<SettingsPopup>("Settings");
            if (settingsBot != null && settingsBot.ShowState == ShowStateType.Visible)
            {
                settingsBot.SetHidedState();
            }
        }

        /// <summary>
        /// Wraps the animation coroutine so UnityThread.Factory can run it as a Task.
        /// </summary>
        private System.Collections.IEnumerator AnimateHide()
        {
            yield return buyCardScreenAnimation.AnimateHide();
        }

        /// <summary>
        /// Runs before OnShown. The tutorial step is recorded and content input is blocked until
        /// OnShown re-enables it.
        /// </summary>
        protected override void OnShowing()
        {
            levelView.Init();
            levelView.SetManualy();
            UpdateAchievementIndicators();

            var playerStorage = GameLogic.Instance.PlayerStorage;
            playerStorage.ApplyReward(new RewardItem {TutorialStep = (int) TutorialSteps.BuyCardsScreenShown});
            contentCanvas.interactable = false;
            base.OnShowing();
            newRibbon.gameObject.SetActive(false);
            newRibbon.color = Color.white;
            // The flag is recorded before the arrow popup is shown, so the popup appears only on
            // the first showing that finds the flag unset.
            if (playerStorage.ShownFtuePopup("collectionArrowFtue") == false)
            {
                playerStorage.AddFtuePopupShown("collectionArrowFtue");

                var popup =
                    PopupsContainer.Get<CollectionsInfoArrowPopup>("Popup.CollectionsInfoArrow");
                popup.SetNewParent(containerRt, collectionButtonRt, collectionButon);
                popup.Show(true);
            }
            // The new ribbon is hidden on every showing and fades in only after the intro
            // animation completes, if the island's collection has new items. A missing island
            // configuration at that point throws.
            buyCardScreenAnimation.Animate().OnComplete(() =>
            {
                var configuration = ContextLogic.IslandConfiguration;
                if (configuration == null)
                {
                    throw new Exception("no active iasland");
                }
                var collectionModel = configuration.CollectionsSpawnProbability;
                if (GameLogic.Instance.CollectionsController.IsCollectionHasNewItems(collectionModel))
                {
                    newRibbon.color = new Color(1, 1, 1, 0);
                    newRibbon.gameObject.SetActive(true);
                    newRibbon.DOFade(1, 0.5f);
                }       
            });
            showSandClock = true;
            // Cleared so the next countdown in Update builds a fresh sand animation.
            sandAnimationTween = null;
            clockAppearTween = null;
            paytableObj.SetActive(false);
            if (!BlockSound)
                PlaySoundBSelectCardsScreenAppear();
            
            BlockSound = false;
            LSingleton<SoundManger>.Instance.PlaySoundBackgroundIslandMusic();
            
        }

        /// <summary>
        /// Detaches the slot handlers and clears isReady, so the next showing starts with a clean
        /// countdown state.
        /// </summary>
        protected override void OnHided()
        {
            base.OnHided();
            DestroyItems();
            objToHideAfterBuying.SetActive(true);
            selectCardAnimation.Reset();
            levelView.HideIfActive();
        }

        /// <summary>
        /// Hides and rescales every slot, then activates only the first options.Count slots; this
        /// needs options.Count to be no larger than cardItems.Length.
        /// </summary>
        private void InitCardItems()
        {
            List<BuyCardOptionData> options = ContextLogic.IslandConfiguration.BuyCardOptions;
            for (int index = 0; index < cardItems.Length; index++)
            {
                cardItems[index].gameObject.SetActive(false);
                cardItems[index].transform.localScale = new Vector3(1, 1, 1);
            }
            var promoBuyCards = ContextLogic.IslandConfiguration.PromoBuyCardOptions;
            bool cardOnSale = GameLogic.Instance.PromotionsController.CardsOnSaleAvailable();
            // Promo prices are used only when a sale is on and the list lines up one-to-one with
            // the options. For example, 3 options with 2 promo entries logs an error and falls
            // back to regular prices.
            if (cardOnSale && promoBuyCards != null && promoBuyCards.Count != options.Count )
            {
                LLogger.Current.Error("BuyCardScreen] PromoBuyCard options is invalid!");
                promoBuyCards = null;
            }
            for (int index = 0; index < options.Count; index++)
            {
                var card = cardItems[index];

                BuyCardOptionData cardOption = options[index];
                card.gameObject.SetActive(true);
                if (promoBuyCards != null && cardOnSale)
                {
                    card.Init(cardOption, promoBuyCards[index]);
                }
                else
                {
                    card.Init(cardOption, null);
                }
                // Subscribed on every showing; DestroyItems removes it on hide, so handlers do not
                // pile up across showings.
                card.CardBought += OnCardBought;
            }
            selectCardAnimation.FillCards(cardItems);
        }

        /// <summary>
        /// Unsubscribes from every slot, including inactive ones; removing a handler that was never
        /// added has no effect.
        /// </summary>
        private void DestroyItems()
        {
            isReady = false;
            foreach (var item in cardItems)
            {
                item.CardBought -= OnCardBought;
            }
        }

        /// <summary>
        /// Slides the currency panel to x = -185 over 0.5 seconds, then opens settings.
        /// MoveSettingsBackToStart slides the panel to x = 100 once settings has hidden.
        /// </summary>
        private void OnSettingsButtonClicked()
        {
            currencyPanelRT.DOAnchorPosX(-185, 0.5f).OnComplete(ShowAndWaitHideSettings);
            levelView.HideIfActive();
        }

        /// <summary>
        /// Opening the collection popup also fades out the new ribbon, since its items have now
        /// been seen.
        /// </summary>
        public void OnCollectionsButtonClicked()
        {
            var popup = PopupsContainer.Get<CollectionOnIslandPopup>("Popup.CollectionOnIsland");
            popup.Init(false);
            popup.Show(true);
            newRibbon.DOFade(0, 0.5f);
        }

        private void ShowAndWaitHideSettings()
        {
            ScreensContainer.Get("Settings").ShowAndWaitHide(-1f).OkVoid(MoveSettingsBackToStart);
        }

        private void MoveSettingsBackToStart()
        {
           currencyPanelRT.DOAnchorPosX(100, 0.5f);
        }

        /// <summary>
        /// Quits the round only if the player joined it, and gives back the price of any card
        /// bought during this showing. It returns an already completed true result so it can serve
        /// as the settings callback.
        /// </summary>
        private Task<BoolClass> OnGoToLobby()
        {
            long currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            BingoRound activeBingoRound = GameLogic.Instance.BingoIsland.ActiveBingoRound;
            if (activeBingoRound != null && activeBingoRound.IsPlayerJoint)
            {
                activeBingoRound.Quit(currentTime);
            }

            if (cardBought != null)
            {
                GameLogic.Instance.PlayerStorage.ApplyReward(new RewardItem()
                {
                    BingoCredits = cardBought.price.bingo_credits
                });
            }

            return Task.FromResult((BoolClass)true);
        }

        /// <summary>
        /// Handles a purchase from a card slot. It records achievements, where the four-card
        /// achievement advances by one per purchase, and locks the collection button. It also
        /// remembers the purchase and reports the transaction.
        /// </summary>
        private void OnCardBought(BuyCardOptionData model, Sprite sprite)
        {
            GameLogic.Instance.AchievementsController.ApplyAchievementProgress(model.cards_count, AchievementKeys.BingoBuyXCardsInIslandByAlias, ContextLogic.IslandConfiguration.Alias);
            GameLogic.Instance.AchievementsController.ApplyAchievementProgress(model.cards_count, AchievementKeys.BuyXCardsInAllIslands);
            
            if (model.cards_count == 4)
            {
                GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoBuy4cardsInOneRoundXTimes);
            }
            collectionButon.IsDisable = true;

            CheckSettingsPanelState();
            
            isBuyCards = true;

            cardBought = model;
            GameLogic.Instance.PlayerStorage.LastBingoCardPurchase = model.price.bingo_credits;
            EventTrackingManager.PlaceOfPurchase = "BuyCardScreen";
            EventTrackingManager.Transaction(null, null, model, null);

            // Joins with the bought card count, then pauses the clock so the countdown holds
            // during popups and animations. CardBoughtAnimation resumes it when the selection
            // animation completes.
            GameLogic.Instance.BingoIsland.ActiveBingoRound.Join(cardBought.cards_count, GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp());
            GameLogic.Instance.BingoPausableTime.Pause();
            // A daub-alert purchase is offered only when the round did not start with daub alert
            // and the player has no daub-alert time left. Button 0 buys it; any other button goes
            // straight to the animation.
            if (!GameLogic.Instance.BingoIsland.ActiveBingoRound.InitIsDaubAlertOn &&
                (GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert() == 0))
            {
                var popup = PopupsContainer.Get<DaubAlertPurchasePopup>("Popup.DaubAlertPurchase");
                popup.Init();
                popup.ShowAndWaitHidePopup(true).OkVoid(() =>
                    {
                        if (popup.ButtonPressed == 0)
                        {
                            BuyDaubAlert(model, sprite);
                        }
                        else
                        {
                            CardBoughtAnimation(model, sprite);
                        }
                    });
            }
            else
            {
                // Remaining daub-alert time is applied to this round before animating.
                if (GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert() > 0)
                {
                    PlayerUseDaubAlertOnRound();
                }
                CardBoughtAnimation(model, sprite);
            }
        }

        /// <summary>
        /// Turns on daub alert for the active round at the current pausable time.
        /// </summary>
        private void PlayerUseDaubAlertOnRound()
        {
            IBingoIsland bingoIsland = GameLogic.Instance.BingoIsland;
            BingoRound round = bingoIsland.ActiveBingoRound;
            long currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            round.PlayerUseDaubAlertOnRound(currentTime);
        }


        /// <summary>
        /// Re-checks the daub-alert banners on the animation component; the argument passed is
        /// null.
        /// </summary>
        public void UpdateDaubAlertBanners()
        {            
            buyCardScreenAnimation.CheckDaubAlertBanners(null);
        }

        /// <summary>
        /// Any popups for the BoostersBelowX trigger are opened first; only after they finish do
        /// the card-selection animations run and the clock resume.
        /// </summary>
        private void CardBoughtAnimation(BuyCardOptionData model, Sprite sprite, bool boughtDaubAlert = false)
        {
            GameLogic.Instance.PopupsManager.OpenPopups(PopupsManagerTriggers.BoostersBelowX)
                      .OkVoid(() =>
                          {
                              buyCardScreenAnimation.AnimateSelectCard();
                              selectCardAnimation.Animate(model, () => GameLogic.Instance.BingoPausableTime.Resume());
                          });
        }

        /// <summary>
        /// Does nothing if the round already started with daub alert or the island has no
        /// "daubAlert" offer. Otherwise it buys the offer, then spends one daub-alert round if the
        /// player has any, and enables it on this round using the time captured before the
        /// purchase.
        /// </summary>
        private void BuyDaubAlert(BuyCardOptionData model, Sprite sprite)
        {
            IBingoIsland bingoIsland = GameLogic.Instance.BingoIsland;
            BingoRound round = bingoIsland.ActiveBingoRound;
            long currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            PlayerStorage player = GameLogic.Instance.PlayerStorage;
            Dictionary<string, OfferItemConfiguration> offers = ContextLogic.IslandConfiguration.Offers;
            if (round.InitIsDaubAlertOn)
                return;
            if (offers == null || !offers.ContainsKey("daubAlert"))
                return;
            GameLogic.Instance
                      .BuyShopOffer(offers["daubAlert"], null)
                      .OkVoid(() =>
                      {
                          if (player.DaubAlertOnRounds > 0)
                          {
                              player.ApplyReward(new RewardItem
                              {
                                  DaubAlertOnRounds = -1
                              });
                              round.PlayerUseDaubAlertOnRound(currentTime);
                          }
                          CardBoughtAnimation(model, sprite);
                      });
        }

        /// <summary>
        /// Resolves the sound key to a path through SoundManger and plays it as an effect; the
        /// three helpers below work the same way with other keys.
        /// </summary>
        private void PlaySoundBSelectCardsScreenAppear()
        {
            var keySound = "Bingo.SelectCardsScreenAppear";
            string path = LSingleton<SoundManger>.Instance.GetPath(keySound);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundStartRoundExperience()
        {
            var keySound = "Bingo.StartRoundExperience";
            string path = LSingleton<SoundManger>.Instance.GetPath(keySound);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundBingoPopupOpen()
        {
            var keySound = "BingoPopup.PopupOpen";
            string path = LSingleton<SoundManger>.Instance.GetPath(keySound);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }
        private void PlaySoundBingoPopupClose()
        {
            var keySound = "BingoPopup.PopupClosed";
            string path = LSingleton<SoundManger>.Instance.GetPath(keySound);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Shows the badge with the count of new achievements, or hides it when the count is zero
        /// or less.
        /// </summary>
        public void UpdateAchievementIndicators()
        {
            int newAchievements = GameLogic.Instance.AchievementsController.GetNewAchievementsCount();
            if (newAchievements > 0)
            {
                achievementCountIndicator.gameObject.SetActive(true);
                achievementCountIndicatorText.text = newAchievements.ToString();
            }
            else
                achievementCountIndicator.gameObject.SetActive(false);
        }
    }
}
