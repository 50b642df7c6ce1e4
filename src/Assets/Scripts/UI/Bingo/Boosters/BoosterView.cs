/*
 * Drives the in-round booster button. It shows a meter that fills as the round's daubs approach
 * the next booster spawn, swaps the icon when a booster is ready, and drains the meter as a
 * cooldown after a use or purchase. It also shows either the buy button or the no-more image when
 * no booster is left. UpdateState renders all of this: Update calls it every frame once a round
 * exists, and the balance-changed event and a finished purchase also call it. Init must run with
 * the screen before a booster is activated, because activation calls into bingoScreen; Init also
 * clears the cached round so the next round is looked up again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Bingo.Boosters;
using Assets.Scripts.Game.Events;
using Assets.Scripts.UI.Screens;
using Assets.Scripts.UI.Sound;
using Bingo;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Bingo.Boosters
{
    public class BoosterView : MonoBehaviour
    {
        /// <summary>
        /// Meter image whose fillAmount (0 to 1) shows progress; its sprite switches between the
        /// normal and the cooldown fill.
        /// </summary>
        [SerializeField] private Image boosterFill;

        [SerializeField] private Image boosterIcon;

        [SerializeField] private Button activateButton;

        [SerializeField] private Button buyButton;

        [SerializeField] private Image noMoreImage;

        /// <summary>
        /// Paired by index with BoostersKeys.Keys in Awake, so it needs at least as many entries as
        /// there are keys, or indexing throws.
        /// </summary>
        [SerializeField] private Sprite[] boosterIcons;

        [SerializeField] private Text boostersCountText;

        [SerializeField] private int buyOfferId = 7;

        [SerializeField] private Sprite boosterGeneralIcon;

        [SerializeField] private Sprite boosterFillSprite;

        [SerializeField] private Sprite boosterAntiCoolDownIconSprite;

        [SerializeField] private Sprite boosterAntiCoolDownFillSprite;

        [SerializeField] private AnimationPlayer boosterBtnEffect;

        [SerializeField] private AnimationPlayer boosterBtnBorderEffect;

        [SerializeField] private RectTransform boosterIconRT;

        /// <summary>
        /// Seconds for the tween that raises the meter toward its new level.
        /// </summary>
        [SerializeField] private float animationFillDuration = 0.8f;

        [SerializeField] private float animationFillCoolDownDuration = 0.8f;

        /// <summary>
        /// Booster key to icon sprite, filled once in Awake and read when the meter completes.
        /// </summary>
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        private Tween tweener;

        private BingoScreen bingoScreen;

        private PlayerStorage Player
        {
            get { return GameLogic.Instance.PlayerStorage; }
        }

        /// <summary>
        /// Caches the active round in bingoRound on the first non-null lookup and returns null
        /// while GameLogic or the island is missing; only Init clears the cache.
        /// </summary>
        private BingoRound Round
        {
            get
            {
                if (bingoRound != null) return bingoRound;
                var game = GameLogic.Instance;
                if (game == null) return null;
                var island = GameLogic.Instance.BingoIsland;
                if (island == null) return null;
                return bingoRound = island.ActiveBingoRound;
            }
        }

        private RectTransform boosterRT;

        /// <summary>
        /// Pausable-clock millisecond timestamp taken when the drain starts; UpdateState subtracts
        /// it from the current time to get the elapsed seconds.
        /// </summary>
        private long goDownStartTime;

        /// <summary>
        /// Activations counted toward the one-round achievement; cleared on every enable and
        /// whenever the goal is reached.
        /// </summary>
        private int boostersUsedInThisRound;

        /// <summary>
        /// Cached achievement goal; 0 means not fetched yet, so the next click fetches it again.
        /// </summary>
        private int boosterUsesForAchievement;

        private BingoRound bingoRound;

        /// <summary>
        /// True while the meter drains after a use or purchase; it keeps the rising tween from
        /// starting and selects the drain branch.
        /// </summary>
        private bool goDown;

        /// <summary>
        /// Active booster seen on the previous UpdateState, used to catch the change from none to
        /// some booster and any switch of booster.
        /// </summary>
        private string previousActiveBooster;

        /// <summary>
        /// Last meter-ratio daub count seen, so the filling sound plays only when the count
        /// changes.
        /// </summary>
        private int lastBoosterMeterRatioDaubsCount;

        private CanvasGroup mCanvasGroup;

        /// <summary>
        /// Cached offer price in coins; -1 means not cached yet.
        /// </summary>
        private int _offerCostCoins = -1;

        public void Init(BingoScreen bingoScreen)
        {
            this.bingoScreen = bingoScreen;
            boosterFill.sprite = boosterFillSprite;
            boosterFill.fillAmount = 0f;
            if (boosterBtnEffect.IsPlaying)
            {
                boosterBtnEffect.Stop();
            }
            if (boosterBtnBorderEffect.IsPlaying)
            {
                boosterBtnBorderEffect.Stop();
            }
            boosterBtnEffect.gameObject.SetActive(false);
            boosterBtnBorderEffect.gameObject.SetActive(false);
            // Passing the general icon also makes the activate button non-interactable.
            ChangeBoosterIcon(boosterGeneralIcon);
            // Forces Round to fetch the current active round instead of reusing a previous one.
            bingoRound = null;
            goDown = false;
        }

        [UsedImplicitly]
        private void Awake()
        {
            // Unsubscribed in OnDestroy; the handler just calls UpdateState.
            Player.BoostersBalanceChanged += OnBoostersCountChanged;
            buyButton.onClick.AddListener(OnBuyBoostersButtonClicked);
            activateButton.onClick.AddListener(OnActivateBoosterButtonClicked);
            // Dictionary.Add throws if BoostersKeys.Keys holds the same key twice.
            for (var i = 0; i < BoostersKeys.Keys.Length; i++)
            {
                sprites.Add(BoostersKeys.Keys[i], boosterIcons[i]);
            }
            UpdateState();
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            UpdateState();
            // Runs after UpdateState, so the achievement count starts at zero each time the view
            // is enabled.
            boostersUsedInThisRound = 0;
        }

        [UsedImplicitly]
        private void Update()
        {
            // Nothing to render before a round exists; UpdateState repeats this check for its
            // other callers.
            if (Round == null) return;
            UpdateState();
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            Player.BoostersBalanceChanged -= OnBoostersCountChanged;
        }

        /// <summary>
        /// Gives a press feedback of about 0.4 s in total: scale to 0.9 over 0.1 s, then 1.1 over
        /// 0.2 s, then back to 1 over 0.1 s.
        /// </summary>
        private void BounceAnimation()
        {
            if (boosterRT == null)
            {
                boosterRT = GetComponent<RectTransform>();
                if (boosterRT == null)
                    return;
            }

            var sequence = DOTween.Sequence();
            sequence.Append(boosterRT.DOScale(0.9f, 0.1f));
            sequence.Append(boosterRT.DOScale(1.1f, 0.2f));
            sequence.Append(boosterRT.DOScale(1f, 0.1f));
            sequence.Play();
        }

        /// <summary>
        /// Uses the active booster. It returns early if the round has ended or no booster is ready,
        /// and otherwise updates achievements, starts the cooldown drain, plays the matching sound
        /// and effects, and passes the use to the round and the screen.
        /// </summary>
        private void OnActivateBoosterButtonClicked()
        {
            if (Round.IsRoundEnded) return;
            if (string.IsNullOrEmpty(Round.ActiveBooster)) return;
            boostersUsedInThisRound++;
            GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1,
                AchievementKeys.BingoUseBoosterByAliasXTimes, Round.ActiveBooster);
            // The goal is fetched lazily on the first counted use after a reset.
            if (boosterUsesForAchievement == 0)
                boosterUsesForAchievement =
                    GameLogic.Instance.AchievementsController.GetCurrentAchievementGoal(
                        AchievementKeys.BingoUseXBoostersInOneRound);
            // With a goal of 3, the third click reports a progress of 3 at once and resets both
            // counters, so counting starts over and the goal is fetched again.
            if (boosterUsesForAchievement != 0 && boostersUsedInThisRound == boosterUsesForAchievement)
            {
                GameLogic.Instance.AchievementsController.ApplyAchievementProgress(boostersUsedInThisRound,
                    AchievementKeys.BingoUseXBoostersInOneRound);
                boostersUsedInThisRound = 0;
                boosterUsesForAchievement = 0;
            }
            BounceAnimation();
            activateButton.interactable = false;
            // The general icon also disables the activate button until the next booster is ready.
            ChangeBoosterIcon(boosterGeneralIcon);
            boosterFill.sprite = boosterAntiCoolDownFillSprite;
            // Starts the drain: from here UpdateState lowers the meter by the time elapsed since
            // goDownStartTime.
            goDown = true;
            goDownStartTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            // Chooses the sound by booster key; an unrecognised key falls back to the free-spot
            // sound.
            switch (Round.ActiveBooster)
            {
                case "free_spot_booster":
                    PlaySoundFreeSpotPlaced();
                    break;
                case "golden_bag_booster":
                    PlaySoundGoldenBagPlaced();
                    break;
                case "double_free_spot_booster":
                    PlaySoundDoubleFreeSpotPlaced();
                    break;
                case "double_xp_booster":
                    PlaySoundDoubleXPUsed();
                    break;
                case "instant_booster":
                    PlaySoundInstantBingoPlaced();
                    break;
                case "anti_cooldown_booster":
                    PlaySoundAntiCooldownUsed();
                    break;
                case "extra_coins_booster":
                    PlaySoundCoinsPlaced();
                    break;
                case "collection_booster":
                    bingoScreen.ShowCollectionBoosterAnimation();
                    PlaySoundCollectionUsed();
                    break;
                default:
                    PlaySoundFreeSpotPlaced();
                    break;
            }
            // The looping glow and border effects started by PlayBoosterButtonEffect are stopped
            // and hidden, because no booster is ready any more.
            if (boosterBtnEffect.IsPlaying)
            {
                boosterBtnEffect.Stop();
                boosterBtnEffect.gameObject.SetActive(false);
            }
            if (boosterBtnBorderEffect.IsPlaying)
            {
                boosterBtnBorderEffect.Stop();
                boosterBtnBorderEffect.gameObject.SetActive(false);
            }
            // Substring match, so any key containing the double XP key also triggers the animation
            // and the flag.
            if (Round.ActiveBooster.Contains("double_xp_booster"))
            {
                bingoScreen.ShowDoubleXPAnimation();
                bingoScreen.IsDoubleXPUsed = true;
            }
            var elapsedMilliseconds = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            EventTrackingManager.BoosterUsed(Round.ActiveBooster);
            // The round consumes the booster at the pausable-clock time, after tracking has
            // recorded its key.
            Round.UseActiveBooster(elapsedMilliseconds);
            bingoScreen.ActivateBooster();
        }

        /// <summary>
        /// Caches the offer's coin price once an offer exists; while there is no offer it returns 0
        /// without caching, so the next read tries again.
        /// </summary>
        private int BuyOfferCoinsValue
        {
            get
            {
                if (_offerCostCoins > -1)
                {
                    return _offerCostCoins;
                }

                OfferItemConfiguration inRoundBoosterOffer = Context.ContextLogic.InRoundBoosterOffer;
                if (inRoundBoosterOffer != null)
                {
                    _offerCostCoins = inRoundBoosterOffer.Coins;
                    return _offerCostCoins;
                }

                return 0;
            }
        }

        /// <summary>
        /// Buys a booster through the in-round offer. If the meter is not empty it also switches to
        /// the drain, and in every case it disables activation until UpdateState or a new icon
        /// enables it again.
        /// </summary>
        private void OnBuyBoostersButtonClicked()
        {
            if (Round.IsRoundEnded) return;
            BounceAnimation();
            if (boosterFill.fillAmount != 0)
            {
                boosterFill.sprite = boosterAntiCoolDownFillSprite;
                goDown = true;
            }
            activateButton.interactable = false;

            var offer = Context.ContextLogic.InRoundBoosterOffer;
            if (offer != null)
            {
                // Set before the purchase so tracking can attribute the purchase to this button.
                EventTrackingManager.PlaceOfPurchase = "BingoScreen_BoosterView";
                // On success the view is refreshed at once; failures go to UCatchError under the
                // "BuyShopOffer" tag.
                ErrorHandlerHelpers.UCatchError(GameLogic.Instance.BuyShopOffer(offer).OkTaskVoid(() =>
                {
                    UpdateState();
                    return Task.FromResult<object>(null);
                }), "BuyShopOffer");
            }
        }

        private void OnBoostersCountChanged(object obj)
        {
            UpdateState();
        }

        /// <summary>
        /// Renders the meter, sounds, tracking and buy area from the round's state; it is safe to
        /// call repeatedly, because tweens start only when none is running.
        /// </summary>
        private void UpdateState()
        {
            if (Round == null) return;
            var activeBooster = Round.ActiveBooster;
            var isAvailable = !string.IsNullOrEmpty(activeBooster);
            // Float division, for example 3 daubs with 4 per spawn gives 0.75; values above 1 are
            // clamped to a full meter below.
            var ratio = (float) Round.Daubs/Round.DaubsPerBoosterSpawn;
            var fillAmount = goDown ? 0f : (ratio > 1 ? 1 : ratio);
            // An empty target meter uses the cooldown length as its duration: for example a 2000
            // ms call interval times 5 cooldown calls, divided by 1000, gives 10 seconds; the
            // anti-cooldown effect swaps in its own call count.
            var animationDuration = fillAmount == 0
                ? (Round.CallsIntervalMilliseconds*
                   (Round.ActiveAffects.Contains("anti_cooldown_effect")
                       ? Round.AntiCooldownBallCalls
                       : Round.CooldownBallCalls))/1000
                : animationFillDuration;
            var currentTime = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            // While draining, a positive rapid cooldown from promotions replaces the round's
            // cooldown call count in the duration.
            if (goDown)
            {
                fillAmount = 0f;
                if (GameLogic.Instance.PromotionsController.GetRapidCooldown() > 0)
                {
                    animationDuration = (Round.CallsIntervalMilliseconds*
                                         GameLogic.Instance.PromotionsController.GetRapidCooldown())/1000;
                }
                else
                {
                    animationDuration = (Round.CallsIntervalMilliseconds*
                                         (Round.ActiveAffects.Contains("anti_cooldown_effect")
                                             ? Round.AntiCooldownBallCalls
                                             : Round.CooldownBallCalls))/1000;
                }
            }
            if (lastBoosterMeterRatioDaubsCount != Round.BoosterMeterRatioDaubsCount)
            {
                lastBoosterMeterRatioDaubsCount = Round.BoosterMeterRatioDaubsCount;
                // PlaySoundMeterFilling ignores counts outside 1 to 3.
                PlaySoundMeterFilling(Round.BoosterMeterRatioDaubsCount);
            }
            if (String.IsNullOrEmpty(previousActiveBooster) && isAvailable)
            {
                PlaySoundReadyToUse();
            }
            // Rising branch: it tweens only when the meter needs to move and nothing is tweening.
            // On completion it shows the booster's own icon if the meter was full and the key has
            // a sprite, using the key and fill captured when the tween started.
            if (!DOTween.IsTweening(boosterFill) && !goDown && fillAmount != boosterFill.fillAmount)
            {
                boosterFill.DOFillAmount(fillAmount, animationDuration).OnComplete(() =>
                                                                                   {
                                                                                       if (!String.IsNullOrEmpty(activeBooster) && fillAmount >= 1 &&
                                                                                           sprites.ContainsKey(activeBooster))
                                                                                       {
                                                                                           ChangeBoosterIcon(
                                                                                               sprites[activeBooster]);
                                                                                       }
                                                                                   });
            }
            else if (goDown && fillAmount != boosterFill.fillAmount && !DOTween.IsTweening(boosterFill))
            {
                // Here fillAmount is always 0. InverseLerp maps elapsed seconds from 0 to the
                // duration onto 1 down to 0, clamped; for example 4 s into a 10 s cooldown gives
                // 0.6.
                boosterFill.fillAmount = Mathf.InverseLerp(animationDuration, 0,
                                                           (currentTime - goDownStartTime)/
                                                           1000f);
                boosterIcon.sprite = boosterAntiCoolDownIconSprite;
                // Once the meter reaches zero, the drain ends and the normal fill sprite and
                // general icon come back.
                if (boosterFill.fillAmount == 0)
                {
                    goDown = false;
                    boosterFill.sprite = boosterFillSprite;
                    boosterIcon.sprite = boosterGeneralIcon;
                }
            }
            // Reports each newly available booster, including a switch from one booster to
            // another.
            if (isAvailable && Round.ActiveBooster != previousActiveBooster)
            {
                EventTrackingManager.BoosterEnabled(Round.ActiveBooster);
            }

            var isNewBooster = Round.IsAvailableBoosters;
            // Buy area: with no new boosters and none active, it shows the buy button if coins
            // cover the offer and the no-more image if not; otherwise it hides both.
            if (!isNewBooster && !isAvailable && Player.CoinsBalance >= BuyOfferCoinsValue)
            {
                buyButton.gameObject.SetActive(true);
                noMoreImage.gameObject.SetActive(false);
            }
            else if (!isNewBooster && !isAvailable && Player.CoinsBalance < BuyOfferCoinsValue)
            {
                buyButton.gameObject.SetActive(false);
                noMoreImage.gameObject.SetActive(true);
            }
            else
            {
                buyButton.gameObject.SetActive(false);
                noMoreImage.gameObject.SetActive(false);
            }
            // Stored after all comparisons, so the next call sees this call's state as the
            // previous one.
            previousActiveBooster = Round.ActiveBooster;

            boostersCountText.text = Player.TotalBoostersCount.ToString();
        }

        /// <summary>
        /// Activate is enabled for any icon except the general one. The icon shrinks to zero in 0.2
        /// s, swaps sprite at that point, and grows back with OutBack in 0.2 s; after that, the
        /// looping button effects start if a booster is active.
        /// </summary>
        private void ChangeBoosterIcon(Sprite newIcon)
        {
            if (newIcon != boosterGeneralIcon)
                activateButton.interactable = true;
            else
                activateButton.interactable = false;

            var sequence = DOTween.Sequence();
            sequence.Append(boosterIconRT.DOScale(Vector3.zero, 0.2f)
                                         .OnComplete(() =>
                                                     {
                                                         boosterIcon.sprite = newIcon;
                                                     }));
            sequence.Append(
                boosterIconRT.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack))
                    .OnComplete(() =>
                                {
                                    if (Round != null && !string.IsNullOrEmpty(Round.ActiveBooster))
                                    {
                                        PlayBoosterButtonEffect();
                                    }
                                });
        }
        /// <summary>
        /// Fetched from this object on the first access and cached.
        /// </summary>
        private CanvasGroup CanvasGroup
        {
            get { return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>()); }
        }

        /// <summary>
        /// Stops raycasts so the button and its children ignore input while staying visible.
        /// </summary>
        public void DisableView()
        {
            CanvasGroup.blocksRaycasts = false;
        }

        public void EnableView()
        {
            CanvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Shows and loops both effect players; it does nothing if no booster is active by the time
        /// the icon animation ends.
        /// </summary>
        private void PlayBoosterButtonEffect()
        {
            if (!string.IsNullOrEmpty(Round.ActiveBooster))
            {
                boosterBtnEffect.gameObject.SetActive(true);
                boosterBtnEffect.IsLooped = true;
                boosterBtnEffect.Play();

                boosterBtnBorderEffect.gameObject.SetActive(true);
                boosterBtnBorderEffect.IsLooped = true;
                boosterBtnBorderEffect.Play();
            }
        }
        
        #region Sound

        /// <summary>
        /// Only counts 1 to 3 have a key, such as "Booster.MeterFilling2"; any other count is
        /// silent.
        /// </summary>
        private void PlaySoundMeterFilling(int count)
        {
            if (count < 1 || count > 3) return;
            var key = String.Format("Booster.MeterFilling{0}", count);
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Each sound helper resolves its key to a path through SoundManger and plays nothing if
        /// that path is null.
        /// </summary>
        private void PlaySoundReadyToUse()
        {
            var key = "Booster.ReadyToUse";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundFreeSpotPlaced()
        {
            var key = "Booster.FreeSpotPlaced";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundDoubleFreeSpotPlaced()
        {
            var key = "Booster.DoubleFreeSpotPlaced";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundInstantBingoPlaced()
        {
            var key = "Booster.InstantBingoPlaced";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundAntiCooldownUsed()
        {
            var key = "Booster.AntiCooldownUsed";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundDoubleXPUsed()
        {
            var key = "Booster.DoubleXPUsed";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundGoldenBagPlaced()
        {
            var key = "Booster.GoldenBagPlaced";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundCoinsPlaced()
        {
            var key = "Booster.CoinsPlaced";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundCollectionUsed()
        {
            var key = "Booster.CollectionUsed";
            var path = SoundManger.Instance.GetPath(key);
            if (path == null) return;
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        #endregion
    }
}
