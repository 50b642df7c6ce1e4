using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.Game.Slot;
using Assets.Scripts.UI.Bingo;
using Assets.Scripts.UI.Bingo.Boosters;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Sound;
using Bingo;
using Context;
using Context.Collections;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Screens
{
    public class BingoScreen : BaseScreen
    {
        [SerializeField] private CardView cardView;
        [SerializeField] private BallsGrid ballsGrid;
        [SerializeField] private Button settingsButton;
        [SerializeField] private BoosterView boosterView;
        [SerializeField] private BingoInfoViewer infoView;
        [SerializeField] private RectTransform settingsBack;
        [SerializeField] private AnimationPlayer startGameCounter321;
        [SerializeField] private AnimationPlayer doubleXPAnimation;
        [SerializeField] private AnimationPlayer collectionBoosterAnimation;
        [SerializeField] private AnimationPlayer tripleXPAnimation;
        [SerializeField] private AnimationPlayer rapidCooldownAnimation;
        [SerializeField] private BingoScreenAnimator viewAnimator;
        [SerializeField] private GameObject blocker;
        [SerializeField] private DaubAlertIndicator daubAlertIndicator;
        [SerializeField] private Image achievementCountIndicator;
        [SerializeField] private Text achievementCountIndicatorText;

        [SerializeField] private Image promoBoosterButtonBg;
        [SerializeField] private RectTransform promotionTransitionRt;
        [SerializeField] private RectTransform boosterButtonRt;

        private bool inited;
        private BingoRound bingoRound;
        private List<int> placesWon = new List<int>();

        public BingoScreen()
        {
            IsGameObjectSetActiveState = true;
            IsBlockWhileAnimated = false;
        }


        public bool IsDoubleXPUsed { get; set; }

        private BingoRound Round
        {
            get { return bingoRound ?? (bingoRound = GameLogic.Instance.BingoIsland.ActiveBingoRound); }
        }

        protected override void Awake()
        {
            base.Awake();
            settingsButton.onClick.AddListener(OnSettingsButtonClicked);
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!inited)
            {
                return;
            }

            Round.Update(GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp());

#if DEVELOPMENT_BUILD || DEBUG || UNITY_EDITOR
            if (Input.GetKey(KeyCode.A))
            {
                GameFinishedView();
            }
#endif
        }

        public void Init()
        {
            blocker.SetActive(true);
            placesWon.Clear();
            infoView.Init();
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            promoBoosterButtonBg.gameObject.SetActive(false);
            UpdateAchievementIndicators();
        }

        protected override void OnShown()
        {
            base.OnShown();
            doubleXPAnimation.gameObject.SetActive(false);
            collectionBoosterAnimation.gameObject.SetActive(false);

            startGameCounter321.OnPlayEnd -= StartGame;
            startGameCounter321.OnPlayEnd -= PromotionRapidCooldownAnimation;
            startGameCounter321.OnPlayEnd -= PromotionXpAnimation;
            rapidCooldownAnimation.OnPlayEnd -= StartGame;
            rapidCooldownAnimation.OnPlayEnd -= PromotionXpAnimation;
            doubleXPAnimation.OnPlayEnd -= StartGame;
            tripleXPAnimation.OnPlayEnd -= StartGame;

            tripleXPAnimation.gameObject.SetActive(false);
            rapidCooldownAnimation.gameObject.SetActive(false);

            var rapidCooldownPromoUsed = GameLogic.Instance.PromotionsController.GetRapidCooldown() > 0;
            var isXpMultiplierUsed = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier();
            var xpMultiplierUsed = isXpMultiplierUsed > 1;
            startGameCounter321.gameObject.SetActive(true);
            if (!xpMultiplierUsed && !rapidCooldownPromoUsed)
            {
                startGameCounter321.OnPlayEnd += StartGame;
            }
            else if (rapidCooldownPromoUsed)
            {
                startGameCounter321.OnPlayEnd += PromotionRapidCooldownAnimation;
            }
            else
            {
                startGameCounter321.OnPlayEnd += PromotionXpAnimation;
            }

            startGameCounter321.Play();
        }

        private void StartGame(AnimationPlayer obj)
        {
            if (obj != null)
            {
                obj.OnPlayEnd -= StartGame;
                obj.Stop();
                obj.gameObject.SetActive(false);
            }

            EventTrackingManager.RoundStarted();

            GameLogic.Instance.BingoPausableTime.Resume();
            SetInitedBallsGrid(true);
            inited = true;
            cardView.RunBoosterAnimation();
            UpdateDaubAlertIndicator();
            this.StartCoroutine(GameControll());
            blocker.SetActive(false);
        }

        private void PromotionXpAnimation(AnimationPlayer obj)
        {
            if (obj != null)
            {
                obj.OnPlayEnd -= PromotionXpAnimation;
                obj.Stop();
                obj.gameObject.SetActive(false);
            }

            var multiplier = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier();
            AnimationPlayer anim = null;
            if (multiplier == 2)
            {
                anim = doubleXPAnimation;
            }
            else
            {
                anim = tripleXPAnimation;
            }

            anim.gameObject.SetActive(true);
            anim.OnPlayEnd += StartGame;
            anim.Play();
            PlaySoundDoubleXPUsed();
        }

        private void PromotionRapidCooldownAnimation(AnimationPlayer obj)
        {
            if (obj != null)
            {
                obj.OnPlayEnd -= PromotionXpAnimation;
                obj.Stop();
                obj.gameObject.SetActive(false);
            }

            var xpMultiplier = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier() > 1;

            rapidCooldownAnimation.gameObject.SetActive(true);
            if (xpMultiplier)
            {
                rapidCooldownAnimation.OnPlayEnd += PromotionXpAnimation;
            }
            else
            {
                rapidCooldownAnimation.OnPlayEnd += StartGame;
            }

            rapidCooldownAnimation.Play();

            PlaySoundAntiCooldownUsed();
            var sequence = DOTween.Sequence();

            var cachedPosPromoTransitionRt = promotionTransitionRt.anchoredPosition;
            sequence.InsertCallback(1.23f, () => { promotionTransitionRt.gameObject.SetActive(true); });
            sequence.Insert(1.24f, promotionTransitionRt.DOMove(boosterButtonRt.position,0.65f));
            sequence.OnComplete(() =>
            {
                promoBoosterButtonBg.gameObject.SetActive(true);
                promotionTransitionRt.gameObject.SetActive(false);
                promotionTransitionRt.anchoredPosition = cachedPosPromoTransitionRt;
            }
                );
        }


        public void SetInitedBallsGrid(bool value)
        {
            ballsGrid.isInited = value;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            var bucketImages = GetComponentsInChildren<BucketImage>(true);
            if (bucketImages != null)
            {
                foreach (var img in bucketImages)
                {
                    img.UpdateImage();
                }
            }

            viewAnimator.SetStartShowingPosition();
        }

        protected override Task ShowAnimation()
        {
            var settings = ScreensContainer.Get<SettingsPopup>("Settings");


            settings.SetTop();
            settings.SetCallback(OnGoToLobby);
            settings.hidedWoodPanelX = (-450);
            settings.SetHidedState();

            var cards = Round.PlayerCards;

            cardView.Init(cards, cards[0]);
            boosterView.Init(this);
            ballsGrid.Init(this);
            Init();

            return UnityThread.Factory.StartNew(AnimateShow());
        }

        private void CheckSettingsPanelState()
        {
            var settings = ScreensContainer.Get<SettingsPopup>("Settings");

            if (settings != null)
            {
                if (settings.ShowState == ShowStateType.Visible)
                {
                    settings.SetHidedState();
                }
            }
        }

        private IEnumerator AnimateShow()
        {
            yield return viewAnimator.ShowAnimation();
        }

        public void UpdateDaubAlertIndicator()
        {
            daubAlertIndicator.UpdateIcon();
        }

        public void PlayerUseDaubAlertOnRound()
        {
            var island = GameLogic.Instance.BingoIsland;
            var round = island.ActiveBingoRound;
            var currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            round.PlayerUseDaubAlertOnRound(currentTime);
        }

        private IEnumerator GameControll()
        {
            while (true)
            {
                if (Round.IsRoundEnded)
                {
                    break;
                }

                foreach (var card in Round.PlayerCards)
                {
                    if (card.IsPlayable)
                    {
                        yield return null;
                    }
                }

                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
            if (cardView.AnimationInProgress)
            {
                while (cardView.AnimationInProgress)
                {
                    yield return null;
                }
            }

            cardView.PlayRoundEnded();

            while (cardView.AnimationInProgress)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.3f);

            GameFinishedView();
        }

        protected override void OnHided()
        {
            CheckSettingsPanelState();

            base.OnHided();
            bingoRound = null;
            inited = false;
            daubAlertIndicator.TurnOff();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            settingsButton.onClick.RemoveListener(OnSettingsButtonClicked);
        }

        private Task<BoolClass> OnGoToLobby()
        {
            var curScreen = ScreensContainer.Instance.GetCurrentScreen();
            if (!curScreen.ToString().StartsWith("BingoScreen"))
            {
                return Task.FromResult((BoolClass)true);
            }

            var popup = PopupsContainer.Get("Popup.ConfirmBingoLeft");
            return popup.Show(true)
                .OkTaskVoid(() => popup.WaitHide())
                .OkTaskResult(() =>
                {
                    if (popup.ButtonPressed == PopupResult.Ok)
                    {
                        this.StopAllCoroutines();
                        return Task.FromResult((BoolClass)true);
                    }

                    return Task.FromResult((BoolClass)false);
                });
        }

        public void Redraw(bool reInit = false)
        {
            cardView.RedrawCard(null, reInit);
        }

        public void ActivateBooster()
        {
            cardView.ActivateBooster();
        }

        public void CheckDaubNotifications()
        {
            cardView.CheckDaubNotificationsOnCard(null);
        }

        private void OnSettingsButtonClicked()
        {
            settingsBack
                .DOAnchorPosX(-120, 0.5f)
                .OnComplete(ShowAndWaitHideSettings);
        }

        private void ShowAndWaitHideSettings()
        {
            ScreensContainer.Get("Settings")
                .ShowAndWaitHide()
                .OkVoid(MoveSettingsBackToStart);
        }

        public void ShowDoubleXPAnimation()
        {
            if (doubleXPAnimation.gameObject.activeInHierarchy)
            {
                return;
            }

            doubleXPAnimation.gameObject.SetActive(true);
            doubleXPAnimation.OnPlayEnd += OnDoubleXPPlayEnd;
            doubleXPAnimation.Play();
        }

        private void OnDoubleXPPlayEnd(AnimationPlayer obj)
        {
            doubleXPAnimation.OnPlayEnd -= OnDoubleXPPlayEnd;
            doubleXPAnimation.Stop();
            doubleXPAnimation.gameObject.SetActive(false);
        }

        public void ShowCollectionBoosterAnimation()
        {
            if (collectionBoosterAnimation.gameObject.activeInHierarchy)
            {
                return;
            }

            collectionBoosterAnimation.gameObject.SetActive(true);
            collectionBoosterAnimation.OnPlayEnd += OnCollectionBoosterAnimationPlayEnd;
            collectionBoosterAnimation.Play();
        }

        private void OnCollectionBoosterAnimationPlayEnd(AnimationPlayer obj)
        {
            collectionBoosterAnimation.OnPlayEnd -= OnCollectionBoosterAnimationPlayEnd;
            collectionBoosterAnimation.Stop();
            collectionBoosterAnimation.gameObject.SetActive(false);
        }

        private void MoveSettingsBackToStart()
        {
            settingsBack
                .DOAnchorPosX(0, 0.5f);
        }


        private void GameFinishedView()
        {
            var currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            var rewards = Round.CollectRewardAndQuit(currentTime);

            EventTrackingManager.RoundEnded(false);

            var islandConfiguration = ContextLogic.IslandConfiguration;
            if (islandConfiguration == null)
            {
                Task.FromResult<object>(null);
                throw new Exception("no active island");
            }

            var needPopup = !GameLogic.Instance.CollectionsController
                .IsCollectionComplete(islandConfiguration.CollectionsSpawnProbability);

            var param1 = GameLogic.Instance.PopupsManager.GetState(new List<string>
                                                                       {
                                                                           PopupsManagerTriggers
                                                                               .ReachLevelX
                                                                       });
            var param2 = GameLogic.Instance.PopupsManager.GetState(new List<string>
                                                                       {
                                                                           PopupsManagerTriggers
                                                                               .CollectionCompleted
                                                                       });


            var gameResultPopup = PopupsContainer.Get<GameResultPopup>("GameResult");

            var sh = gameResultPopup
                .Show(true)
                .OkTaskVoid(() => gameResultPopup.WaitHide())
                .OkTaskResult(() =>
                {
                    var player = GameLogic.Instance.PlayerStorage;

                    if (player.LevelController.LelelUpItems.Count > 0)
                    {
                        ScreensContainer.Get<BuyCardScreen>("Screen.BuyCard").BlockSound = true;
                    }

                    ScreensContainer.Instance.PushScreen("Screen.BuyCard");

                    return TaskHelpersThen
                        .OkTaskResult(GameLogic.Instance.GoToLevelUps(player.LevelController.LelelUpItems),
                                      () => GameLogic.Instance.PopupsManager.OpenPopups(
                                                                                        PopupsManagerTriggers
                                                                                            .ReachLevelX,
                                                                                        param1)
                        )

                        .OkTaskResult(task =>
                        {
                            if (task.Result)
                            {
                                return task;
                            }

                            return GameLogic.Instance.GoToCompletedCollection(needPopup)

                                            .OkTaskResult(() => Task.FromResult(BoolClass.False));
                        })
                        .OkTaskResult(task =>
                        {
                            if (task.Result)
                            {
                                return task;
                            }

                            return
                                GameLogic.Instance.PopupsManager.OpenPopups(
                                                                            PopupsManagerTriggers.CollectionCompleted,
                                                                            param2);
                        })
                        .OkTaskResult(task =>
                        {
                            if (task.Result)
                            {
                                player.BingoUnlockController.NewUnlockedItems.Clear();
                                return task;
                            }

                            return
                                GameLogic.Instance.GoToNewUnlockedRooms(player.BingoUnlockController
                                                                            .NewUnlockedItems);
                        })
                        .OkTaskResult(task =>
                        {
                            if (task.Result)
                            {
                                player.SlotUnlockController.NewUnlockedItems.Clear();
                                return task;
                            }

                            return Slot.GoToNewUnlockedRooms(player.SlotUnlockController.NewUnlockedItems);
                        })
                        .OkTaskResult(task =>
                        {
                            if (task.Result)
                            {
                                return task;
                            }

                            return
                                GameLogic.Instance.PopupsManager.OpenPopups(
                                                                            PopupsManagerTriggers
                                                                                .BingoCreditLessPreviousPurchase,
                                                                            null);
                        });
                });

            try
            {
                var gameResultsData = ContextLogic.GetBingoRewardData(rewards);
                var collections = ContextLogic.IslandConfiguration.CollectionsSpawnProbability;

                gameResultPopup.SetData(gameResultsData, collections, IsDoubleXPUsed);
                IsDoubleXPUsed = false;
            }
            catch (Exception ex)
            {
                TeldaRen.LLogger.Current.Error(ex);
            }
        }

        public void UpdateAchievementIndicators()
        {
            var newCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCount();
            if (newCount > 0)
            {
                achievementCountIndicator.gameObject.SetActive(true);
                achievementCountIndicatorText.text = newCount.ToString();
            }
            else
            {
                achievementCountIndicator.gameObject.SetActive(false);
            }
        }

        private void PlaySoundAntiCooldownUsed()
        {
            var key = "Booster.AntiCooldownUsed";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null)
            {
                return;
            }

            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundDoubleXPUsed()
        {
            var key = "Booster.DoubleXPUsed";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null)
            {
                return;
            }

            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}
