/*
 * Shows one numbered cell of a bingo card and reacts when the player taps it. Redraw resets the
 * visuals, checks the daub-alert highlight and runs ManageState. ManageState picks a
 * NumberViewState, and the CurrentState setter either places the spot icon at once or flies a
 * booster icon in first. A tap asks the active BingoRound to daub the cell, plays the daub pop,
 * then animates each reward the round returned: XP labels, coins or stars flying to rewardsFlyRt,
 * and booster icons. The flags mCurrentState, isInitialized and daubInprogress are shared by these
 * paths and decide which branch runs, so the order of Init, RunBoosterAnimation and ChangeCard
 * calls matters.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Sound;
using Bingo;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Bingo
{
    /// <summary>
    /// Implementing IPointerClickHandler lets Unity's EventSystem call OnPointerClick when this
    /// cell's UI raycast target is tapped.
    /// </summary>
    public class NumberView : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Background image. Its sprite is switched between empty, free and freeFromBooster.
        /// </summary>
        [SerializeField]
        protected Image back;

        [SerializeField]
        protected Text text;

        [SerializeField]
        protected Sprite empty;

        [SerializeField]
        protected Sprite daub;

        [SerializeField]
        protected Sprite goldenBag;

        [SerializeField]
        protected Sprite exp;

        [SerializeField]
        protected Sprite coins;

        [SerializeField]
        protected Sprite free;

        [SerializeField]
        protected Sprite freeFromBooster;

        /// <summary>
        /// Icon transform. SetStartState resets its rotation and scale, and AnimateDaub tweens its
        /// sizeDelta.
        /// </summary>
        [SerializeField]
        protected RectTransform iconRT;

        [SerializeField]
        protected Image icon;

        /// <summary>
        /// Host for the main SWF player. CheckMainAnimationPlayer replaces it with a
        /// runtime-created object the first time the player is needed, and reward coin positions
        /// are measured in its local space.
        /// </summary>
        [SerializeField]
        protected RectTransform animationPlayerRT;

        /// <summary>
        /// Layer in which OnStateUpdate flies the booster icon, starting from
        /// animationBoosterStartPositionRT and ending over the cell icon.
        /// </summary>
        [SerializeField]
        protected RectTransform animationBoosterRT;

        [SerializeField]
        protected RectTransform animationBoosterStartPositionRT;

        /// <summary>
        /// Parent for the runtime SWF hosts, the spawned coins and the icon dropped in by
        /// RunBoosterAnimation.
        /// </summary>
        [SerializeField]
        protected RectTransform animationLayer;

        /// <summary>
        /// Spawned for flying booster icons. It must carry a RectTransform and an Image, because
        /// both are fetched with GetComponent without a null check.
        /// </summary>
        [SerializeField]
        protected GameObject boosterIconPrefab;

        /// <summary>
        /// The plain icon sprites are what SetIcon leaves on the cell; the booster sprites below
        /// are only the flying copies used by RunBoosterAnimation and OnStateUpdate.
        /// </summary>
        [SerializeField]
        protected Sprite bagIconSprite;

        [SerializeField]
        protected Sprite coinsIconSprite;

        [SerializeField]
        protected Sprite starIconSprite;

        [SerializeField]
        protected Sprite daubIconSprite;

        [SerializeField]
        protected Sprite freeIconSprite;

        [SerializeField]
        protected Sprite bonusXpIconSprite;

        [SerializeField]
        protected Sprite boosterBagIconSprite;

        [SerializeField]
        protected Sprite boosterCoinsIconSprite;

        [SerializeField]
        protected Sprite boosterStarIconSprite;

        [SerializeField]
        protected Sprite boosterFreeIconSprite;

        /// <summary>
        /// Pool of "+N XP" labels. SetStartState returns every label to it.
        /// </summary>
        [SerializeField]
        protected NumberXPTextsPool xpTextPool;

        /// <summary>
        /// Which side of the card this cell sits on. It selects the coin animation file, the
        /// big-coin layout and the XP label offset.
        /// </summary>
        [SerializeField]
        private FieldPositionEnum positionInBox;

        /// <summary>
        /// World-space target that reward coins and booster stars fly to. It is supplied by Init.
        /// </summary>
        private RectTransform rewardsFlyRt;

        public UnityEngine.Events.UnityAction onPlayedAnimationCycle;

        /// <summary>
        /// Normal colour of the number text, restored when an alert ends or the cell is reset.
        /// </summary>
        private readonly Color regularTextColor = new Color(0.27058825f, 0.09803922f, 0.019607844f, 1f);

        /// <summary>
        /// Eight spawn offsets, in animationPlayerRT local space, for the small coins in
        /// CoinsFlightTransition; one coin is created per entry.
        /// </summary>
        private readonly List<Vector2> coinsPositions = new List<Vector2>()
    {
      new Vector2(-26.5f, -38.85f),
      new Vector2(8.6f, -38.83f),
      new Vector2(-11.69f, -38.83f),
      new Vector2(14.7f, -31.5f),
      new Vector2(16.1f, -19.9f),
      new Vector2(9.1f, -19.9f),
      new Vector2(-4f, -19.09f),
      new Vector2(5.5f, 1.08f)
    };

        /// <summary>
        /// Three big-coin spawn offsets each for the two sides. BigCoinsTransition uses this left
        /// list for any position other than Left.
        /// </summary>
        private readonly List<Vector2> bigCoinsLeft = new List<Vector2>()
    {
      new Vector2(-45.8f, -32.4f),
      new Vector2(-30.5f, -32.44003f),
      new Vector2(-72f, -32.44003f)
    };

        private readonly List<Vector2> bigCoinsRight = new List<Vector2>()
    {
      new Vector2(47.17f, -29.2f),
      new Vector2(31.6f, -28.9f),
      new Vector2(71.8f, -30f)
    };
        private readonly Vector3 rewardsFlyPosition = new Vector3(-2.51f, 4.63f, 0.0f);

        /// <summary>
        /// The SWF players and their hosts are created lazily by CheckAnimationPlayer. Once
        /// destroyed, Unity's overloaded null check reports them as null, so they are rebuilt on
        /// next use.
        /// </summary>
        private RectTransform xpAnimationPlayerRT;
        private MeshRendererToCanvasRenderer meshToCanvas;
        private MeshRendererToCanvasRenderer xpMeshToCanvas;
        private AnimationPlayer animationPlayer;
        private AnimationPlayer xpAnimationPlayer;
        /// <summary>
        /// Holds the latest daub or XP sequence. AnimateDaub and SetStartState kill it, and
        /// XPTransition overwrites it.
        /// </summary>
        private Sequence seq = null;
        /// <summary>
        /// Result of the most recent Round.Daub call, read by CheckRewards once the daub animation
        /// ends.
        /// </summary>
        private BingoDaubReward rewardData;
        /// <summary>
        /// Images made by CreateImage, destroyed together by DestroyAdditionalObjects.
        /// </summary>
        private List<GameObject> additionalObjects;

        /// <summary>
        /// True while the alert visuals are on, so CheckAlert only acts when the alert state
        /// changes.
        /// </summary>
        private bool isHighlighted;

        /// <summary>
        /// When true, OnPointerClick ignores taps.
        /// </summary>
        public bool IsBlocked { get; set; }
        private BingoRound bingoRound;
        /// <summary>
        /// Fetched lazily from GameLogic and cached. Init clears the cache, and while no round is
        /// active the lookup repeats on every access.
        /// </summary>
        protected BingoRound Round => bingoRound ?? (bingoRound = GameLogic.Instance.BingoIsland.ActiveBingoRound);

        /// <summary>
        /// Chooses the free background over freeFromBooster, and makes RunBoosterAnimation return
        /// without doing anything.
        /// </summary>
        private bool isDefaultFreeSpot;
        /// <summary>
        /// Gates special spot types in ManageState: until this is true, a coins, golden bag,
        /// instant or XP spot shows no icon. Init clears it; ChangeCard and RunBoosterAnimation set
        /// it.
        /// </summary>
        private bool isInitialized;

        protected BingoRoundLogic.CardCell cell;

        /// <summary>
        /// Resets the view state and destroys the runtime SWF hosts. They are parented to
        /// animationLayer, so they are destroyed explicitly here.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            mCurrentState = NumberViewState.None;
            bingoRound = null;
            isDefaultFreeSpot = false;
            isInitialized = false;
            onPlayedAnimationCycle = null;
            if (xpAnimationPlayerRT != null)
            {
                Destroy(xpAnimationPlayerRT.gameObject);
            }

            if (animationPlayerRT != null)
            {
                Destroy(animationPlayerRT.gameObject);
            }
        }

        /// <summary>
        /// Prepares the cell for a round. Round is cleared so it is fetched again, and
        /// isInitialized is cleared so spot icons wait for RunBoosterAnimation. With reinit true
        /// the current state is kept, so the next state change goes through the setter's animated
        /// path instead of placing the icon directly.
        /// </summary>
        public void Init(BingoRoundLogic.CardCell c, RectTransform rewardsFlyRt, bool reinit = false, bool isDefaultFreeSpot = false)
        {
            bingoRound = null;
            isInitialized = false;
            daubInprogress = false;
            this.rewardsFlyRt = rewardsFlyRt;
            this.isDefaultFreeSpot = isDefaultFreeSpot;
            if (!reinit)
            {
                mCurrentState = NumberViewState.None;
            }

            Redraw(c);
        }

        /// <summary>
        /// Swaps in new cell data mid-round and shows spot icons immediately. It kills the flying
        /// booster tween before destroying that object; with complete false, the tween's OnComplete
        /// does not run. The SWF hosts are destroyed, the state is reset to None so the setter
        /// places the icon without a fly-in, and the icon alpha is restored in case an earlier fade
        /// left it transparent.
        /// </summary>
        public void ChangeCard(BingoRoundLogic.CardCell c, bool isDefaultFreeSpot = false)
        {
            this.isDefaultFreeSpot = isDefaultFreeSpot;
            daubInprogress = false;
            if (flyBoosterGameObject != null)
            {
                DOTween.Kill(flyBoosterGameObject, false);
                Destroy(flyBoosterGameObject);
            }

            if (xpAnimationPlayerRT != null)
            {
                Destroy(xpAnimationPlayerRT.gameObject);
            }

            if (animationPlayerRT != null)
            {
                Destroy(animationPlayerRT.gameObject);
            }

            isInitialized = true;
            mCurrentState = NumberViewState.None;
            var col = icon.color;
            col.a = 1;
            icon.color = col;
            Redraw(c);
        }

        /// <summary>
        /// Order matters. SetStartState clears isHighlighted and the old visuals before CheckAlert
        /// re-evaluates the alert, and ManageState runs last so the state reflects the new cell.
        /// </summary>
        public void Redraw(BingoRoundLogic.CardCell c)
        {
            cell = c;
            SetStartState();
            CheckAlert();
            ManageState();
            text.text = cell.Number.ToString();
        }

        private NumberViewState mCurrentState = NumberViewState.None;

        /// <summary>
        /// The setter has three paths. From None, the icon is placed directly. A change from
        /// another state goes to OnStateUpdate, which flies a booster icon in and sets the icon at
        /// the end. Assigning the same value again simply re-places the icon. Example: Normal to
        /// Coins flies boosterCoinsIconSprite, then fades coinsIconSprite in over 0.3s.
        /// </summary>
        public NumberViewState CurrentState
        {
            get
            {
                return mCurrentState;
            }

            set
            {
                if (mCurrentState == NumberViewState.None)
                {
                    mCurrentState = value;
                    if (mCurrentState == NumberViewState.Free)
                    {
                        SetFreeState();
                    }
                    else
                    {
                        SetIcon(mCurrentState);
                    }
                }
                else if (mCurrentState != value)
                {
                    mCurrentState = value;
                    OnStateUpdate(mCurrentState);
                }
                else if (mCurrentState == NumberViewState.Free)
                {
                    SetFreeState();
                }
                else
                {
                    SetIcon(mCurrentState);
                }
            }
        }

        /// <summary>
        /// Runs ManageState again only when the cell's spot data no longer matches the shown state.
        /// Only cells with a non-empty SpotType are checked, and xp_spot is not in the list.
        /// </summary>
        public void ActivateBooster()
        {
            if (!string.IsNullOrEmpty(cell.SpotType))
            {
                if (cell.IsFree && CurrentState != NumberViewState.Free ||
                    cell.SpotType == "coins_spot" && CurrentState != NumberViewState.Coins ||
                    cell.SpotType == "golden_bag_spot" && CurrentState != NumberViewState.GoldenBag ||
                    cell.SpotType == "instant_spot" && CurrentState != NumberViewState.Instant)
                {
                    ManageState();
                }
            }
        }

        /// <summary>
        /// Drops a booster icon onto the cell's icon position, then marks the view initialized and
        /// runs ManageState so the real spot icon appears. It returns early for a default free
        /// spot, so isInitialized stays unchanged there. Free and booster spots get an icon;
        /// xp_spot and unknown types get no sprite and go straight to ManageState.
        /// </summary>
        public void RunBoosterAnimation()
        {
            if (cell == null)
            {
                return;
            }

            if (isDefaultFreeSpot)
            {
                return;
            }

            Sprite sprite = null;
            var type = NumberViewState.None;
            if (cell.IsFree)
            {
                type = NumberViewState.Free;
            }
            else if (!string.IsNullOrEmpty(cell.SpotType))
            {
                switch (cell.SpotType)
                {
                    case "coins_spot":
                        type = NumberViewState.Coins;
                        break;
                    case "golden_bag_spot":
                        type = NumberViewState.GoldenBag;
                        break;
                    case "instant_spot":
                        type = NumberViewState.Instant;
                        break;
                }
            }
            switch (type)
            {
                case NumberViewState.Coins:
                    sprite = boosterCoinsIconSprite;
                    break;
                case NumberViewState.GoldenBag:
                    sprite = boosterBagIconSprite;
                    break;
                case NumberViewState.Instant:
                    sprite = boosterStarIconSprite;
                    break;
                case NumberViewState.Free:
                    sprite = boosterFreeIconSprite;
                    break;
            }

            if (sprite != null)
            {
                flyBoosterGameObject = Instantiate(boosterIconPrefab);
                flyBoosterGameObject.transform.SetParent(animationLayer);
                var rt = flyBoosterGameObject.GetComponent<RectTransform>();
                // Converts the icon's world-space origin into animationLayer local space, so the
                // copy starts exactly over the cell icon.
                rt.anchoredPosition = animationLayer.InverseTransformPoint(icon.transform.TransformPoint(Vector3.zero));
                var img = flyBoosterGameObject.GetComponent<Image>();
                img.sprite = sprite;
                var col = img.color;
                col.a = 0;
                img.color = col;
                img.SetNativeSize();
                // Starts at double size and transparent. Over 0.5s it shrinks to normal size while
                // fading in over the first 0.15s.
                rt.localScale = new Vector3(2, 2, 2);
                var sequence = DOTween.Sequence();
                // Tagging the sequence with the object lets ChangeCard kill it through
                // DOTween.Kill(flyBoosterGameObject).
                sequence.SetTarget(flyBoosterGameObject);
                sequence
                    .Join(rt.DOScale(new Vector3(1, 1, 1), 0.5f))
                    .Join(img.DOFade(1, 0.15f));
                sequence.OnComplete(() =>
                {
                    Destroy(flyBoosterGameObject);
                    isInitialized = true;
                    ManageState();
                });
            }
            else
            {
                isInitialized = true;
                ManageState();
            }
        }

        /// <summary>
        /// Animates an in-round state change. The booster icon travels from the start marker to the
        /// cell icon in 0.5s and shrinks to 0.7 in 0.2s. SetIcon then fades the real icon in over
        /// 0.3s while the flying copy fades out. Any other state returns at once, with no icon
        /// change.
        /// </summary>
        private void OnStateUpdate(NumberViewState newState)
        {
            Sprite sprite = null;
            switch (newState)
            {
                case NumberViewState.Coins:
                    sprite = boosterCoinsIconSprite;
                    break;
                case NumberViewState.GoldenBag:
                    sprite = boosterBagIconSprite;
                    break;
                case NumberViewState.Instant:
                    sprite = boosterStarIconSprite;
                    break;
                case NumberViewState.Free:
                    sprite = boosterFreeIconSprite;
                    break;
                default:
                    return;
            }

            if (sprite != null)
            {
                flyBoosterGameObject = Instantiate(boosterIconPrefab);
                flyBoosterGameObject.transform.SetParent(animationBoosterRT);
                var rt = flyBoosterGameObject.GetComponent<RectTransform>();
                rt.localScale = Vector3.one;
                rt.anchoredPosition = animationBoosterRT.InverseTransformPoint(animationBoosterStartPositionRT.TransformPoint(Vector3.zero));
                var img = flyBoosterGameObject.GetComponent<Image>();
                img.sprite = sprite;
                img.SetNativeSize();
                var sequence = DOTween.Sequence();
                sequence.SetTarget(flyBoosterGameObject);
                sequence.Append(rt.DOAnchorPos(animationBoosterRT.InverseTransformPoint(icon.transform.TransformPoint(Vector3.zero)), 0.5f));
                sequence.Append(rt.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.2f));
                sequence.AppendCallback(() =>
                {
                    SetIcon(newState, 0.3f);
                });
                sequence.Append(img.DOFade(0, 0.3f));
                sequence.OnComplete(() =>
                {
                    Destroy(flyBoosterGameObject);
                });
            }
        }

        /// <summary>
        /// Does nothing while bingo time is paused or when there is no round or cell. Otherwise it
        /// asks the round whether this cell is in its daub alert window at the current pausable
        /// timestamp.
        /// </summary>
        public void CheckAlert()
        {
            if (Round == null || cell == null || GameLogic.Instance.BingoPausableTime.IsPaused)
            {
                return;
            }

            bool isAlert = Round.IsDaublAlertInCell(cell, GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp());
            // Turns the text red and starts the looping waiting animation only on the transition
            // into alert, so repeated calls do not restart the animation.
            if (isAlert && !isHighlighted)
            {
                text.color = Color.red;
                CheckAnimationPlayer();
                SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/doubWaitingAni.swf", "play", true);
                animationPlayer.Play();
                isHighlighted = true;
            }
            else if (!isAlert && isHighlighted)
            {
                text.color = regularTextColor;
                isHighlighted = false;
                if (meshToCanvas != null && meshToCanvas.enabled)
                {
                    meshToCanvas.enabled = false;
                }

                if (animationPlayer != null && animationPlayer.IsPlaying)
                {
                    animationPlayer.Stop();
                }
            }
        }

        /// <summary>
        /// Clears the visuals back to a blank cell. The daub sequence is killed without completing,
        /// so its CheckRewards callback does not run. Alert and XP animations are stopped, spawned
        /// images are destroyed and pooled XP labels are returned.
        /// </summary>
        private void SetStartState()
        {
            if (seq != null)
            {
                seq.Kill();
            }
            icon.gameObject.SetActive(false);
            iconRT.rotation = Quaternion.identity;
            iconRT.localScale = Vector3.one;
            text.color = regularTextColor;
            isHighlighted = false;
            if (animationPlayer != null)
            {
                animationPlayer.Stop();
                meshToCanvas.enabled = false;
            }
            if (xpAnimationPlayer != null)
            {
                xpAnimationPlayer.Stop();
                xpMeshToCanvas.enabled = false;
            }
            back.sprite = empty;
            DestroyAdditionalObjects();
            xpTextPool.PoolAllObjects();
        }
        /// <summary>
        /// True from the start of AnimateDaub until CheckRewards runs, blocking repeated taps
        /// during the daub pop.
        /// </summary>
        private bool daubInprogress;

        /// <summary>
        /// The guards run in order: blocked, already daubing or marked, no game clock, no round. A
        /// non-null daub result counts toward the daub achievement, and also toward the
        /// instant-booster achievement when the cell is in the Instant state. ManageState(true)
        /// runs in either case and animates the daub if the cell is now marked.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsBlocked)
            {
                return;
            }

            if (daubInprogress || cell.IsMarked)
            {
                return;
            }

            if (GameLogic.Instance == null || GameLogic.Instance.BingoPausableTime == null)
            {
                return;
            }
            long time = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
            if (Round == null)
            {
                return;
            }
            rewardData = Round.Daub(cell, time);
            if (rewardData != null)
            {
                GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoDaubXSpots);
                if (CurrentState == NumberViewState.Instant)
                {
                    GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoWinXBingosWithInstantBooster);
                }
            }

            ManageState(true);
        }
        private GameObject flyBoosterGameObject;

        /// <summary>
        /// Priority is marked, then free, then special spot, then normal. The alert check is
        /// skipped for cells marked before their ball was called. Special spots return without
        /// change until isInitialized is set; for example, a coins_spot before RunBoosterAnimation
        /// keeps its icon hidden.
        /// </summary>
        private void ManageState(bool isAnimate = false)
        {
            if (!cell.IsFree)
            {
                text.gameObject.SetActive(true);
            }

            if (!cell.IsMarkedBeforeBallCalled)
            {
                CheckAlert();
            }

            if (cell.IsMarked || cell.IsMarkedBeforeBallCalled)
            {
                SetDaubtState(isAnimate);
            }
            else if (cell.IsFree)
            {
                CurrentState = NumberViewState.Free;
            }
            else if (!string.IsNullOrEmpty(cell.SpotType))
            {
                if (!isInitialized)
                {
                    return;
                }

                switch (cell.SpotType)
                {
                    case "coins_spot":
                        CurrentState = NumberViewState.Coins;
                        break;
                    case "golden_bag_spot":
                        CurrentState = NumberViewState.GoldenBag;
                        break;
                    case "instant_spot":
                        CurrentState = NumberViewState.Instant;
                        break;
                    case "xp_spot":
                        CurrentState = NumberViewState.BonusXp;
                        break;
                    default:
                        CurrentState = NumberViewState.Normal;
                        // SetNormalState is called explicitly because changing the state to Normal
                        // goes through OnStateUpdate, which leaves the previous icon in place.
                        SetNormalState();
                        break;
                }
            }
            else
            {
                CurrentState = NumberViewState.Normal;
                SetNormalState();
            }
        }

        /// <summary>
        /// A free state hides the number; any other state shows it. A marked cell always shows the
        /// daub icon instead of its spot icon. Normal and None map to no sprite and leave the icon
        /// as it is. When animateTime is above zero, the icon starts transparent and fades in over
        /// that time.
        /// </summary>
        private void SetIcon(NumberViewState type, float animateTime = 0)
        {
            if (type == NumberViewState.Free)
            {
                SetFreeState();
            }
            else
            {
                text.gameObject.SetActive(true);
            }

            if (cell.IsMarked || cell.IsMarkedBeforeBallCalled)
            {
                SetDaubSprite();
                return;
            }

            Sprite sprite = null;
            switch (type)
            {
                case NumberViewState.Coins:
                    sprite = coinsIconSprite;
                    break;
                case NumberViewState.GoldenBag:
                    sprite = bagIconSprite;
                    break;
                case NumberViewState.Instant:
                    sprite = starIconSprite;
                    break;
                case NumberViewState.Free:
                    sprite = freeIconSprite;
                    break;
                case NumberViewState.BonusXp:
                    sprite = bonusXpIconSprite;
                    break;
            }

            if (sprite != null)
            {
                icon.sprite = sprite;
                icon.SetNativeSize();
                if (animateTime > 0)
                {
                    var col = icon.color;
                    col.a = 0;
                    icon.color = col;
                }

                icon.gameObject.SetActive(true);
                if (animateTime > 0)
                {
                    icon.DOFade(1, animateTime);
                }
            }
        }

        /// <summary>
        /// Blank background with no icon.
        /// </summary>
        private void SetNormalState()
        {
            back.sprite = empty;
            icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the number and picks the background by whether the free spot was part of the card
        /// or came from a booster.
        /// </summary>
        private void SetFreeState()
        {
            text.gameObject.SetActive(false);
            if (isDefaultFreeSpot)
            {
                back.sprite = free;
            }
            else
            {
                back.sprite = freeFromBooster;
            }
        }

        /// <summary>
        /// Only a tap passes animate as true; redraws set the daub sprite without animation.
        /// </summary>
        private void SetDaubtState(bool animate = false)
        {
            if (animate)
            {
                AnimateDaub();
            }
            else
            {
                SetDaubSprite();
            }
        }

        private void SetDaubSprite()
        {
            icon.gameObject.SetActive(true);
            icon.sprite = daubIconSprite;
            icon.SetNativeSize();
        }

        /// <summary>
        /// Runs when the daub pop ends and releases the click lock. For each XP daub reward it
        /// plays the XP star animation and shows a label. The amount is doubled by double_xp_effect
        /// and multiplied by a promo coefficient above 1; for example, 10 with double XP and a
        /// promo of 3 shows +60XP. After that, every spot reward is animated by its type.
        /// </summary>
        private void CheckRewards()
        {
            daubInprogress = false;
            if (rewardData != null)
            {
                TeldaRen.LLogger.Current.Debug(rewardData);
                if (rewardData.DaubRewards != null && rewardData.DaubRewards.Count > 0)
                {

                    foreach (var reward in rewardData.DaubRewards)
                    {
                        if (reward.type == "xp")
                        {
                            CheckAnimationPlayer();
                            SetAnimationData(xpAnimationPlayer, xpMeshToCanvas, "swf/BingoRoom/xpStarAni.swf", "play");
                            // This handler stops the XP player and hides its renderer when the
                            // star animation ends.
                            xpAnimationPlayer.OnPlayEnd += player => CheckExpAnimationPlayer();
                            xpAnimationPlayer.Play();
                            int value = reward.value;
                            int amount = Round.ActiveAffects != null && Round.ActiveAffects.Contains("double_xp_effect") ? value * 2 : value;
                            int promoIncreasedXpCoef = GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier();
                            if (promoIncreasedXpCoef > 1)
                            {
                                amount *= promoIncreasedXpCoef;
                            }
                            XPTransition(amount);
                            // Only the first XP entry among the spot rewards gets a label, shown
                            // 0.5s later and 40 units lower. Its value is shown without the
                            // doubling or promo multiplier.
                            if (rewardData.SpotsReward != null && rewardData.SpotsReward.Count > 0)
                            {
                                foreach (var reward2 in rewardData.SpotsReward)
                                {
                                    if (reward2.type == "xp")
                                    {
                                        XPTransition(reward2.value, 0.5f, -40);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (rewardData.SpotsReward != null && rewardData.SpotsReward.Count > 0)
                {
                    foreach (var reward in rewardData.SpotsReward)
                    {
                        AnimateReward(reward.type);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the reward animation by type. bingo_credits and golden-bag coins play a
        /// golden-bag SWF, then burst small coins. Other coins play a big-coin SWF, then fly three
        /// coins. XP is skipped here because CheckRewards has already shown it. Any other type
        /// plays the general booster SWF, then flies a star.
        /// </summary>
        private void AnimateReward(string type)
        {
            if (type == "bingo_credits")
            {
                CheckAnimationPlayer();
                // Adds (-6, 15) to the host's current position; it is added, not assigned.
                animationPlayerRT.anchoredPosition += new Vector2(-6, 15);
                SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/doubBoosterGoldenBag_bingoCredits.swf");
                PlayBingoCreditsCollectedFromGoldenBag();
                animationPlayer.OnPlayEnd += BingoCreditsTransition;
                animationPlayer.Play();
            }
            else if (type == "coins")
            {
                if (cell.SpotType == "golden_bag_spot")
                {
                    CheckAnimationPlayer();
                    animationPlayerRT.anchoredPosition += new Vector2(-6, 15);
                    SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/doubBoosterGoldenBag_coins.swf");
                    PlayCoinsCollectedFromGoldenBag();
                    animationPlayer.OnPlayEnd += CoinsTransition;
                    animationPlayer.Play();
                }
                else
                {
                    CheckAnimationPlayer();
                    animationPlayerRT.anchoredPosition += new Vector2(-6, 25);
                    // Any position other than Left uses the LeftSide file, and Left uses
                    // RightSide. BigCoinsTransition uses the same mapping for its coin list.
                    if (positionInBox != FieldPositionEnum.Left)
                    {
                        SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/boosterCoinLeftSide.swf");
                    }
                    else
                    {
                        SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/boosterCoinRightSide.swf");
                    }
                    PlayCoinsCollectedFromCard();
                    animationPlayer.OnPlayEnd += BigCoinsTransition;
                    animationPlayer.Play();
                }
                return;
            }
            else if (type == "xp")
            {
                return;
            }
            else
            {
                CheckAnimationPlayer();
                SetAnimationData(animationPlayer, meshToCanvas, "swf/BingoRoom/doubBoosterGoldenBag_generalBooster.swf");
                PlayBoosterCollectedFromGoldenBag();
                animationPlayer.OnPlayEnd += BoosterTransition;
                animationPlayer.Play();
            }
        }
        /// <summary>
        /// Plays the daub sound and locks taps. The transparent daub icon grows from half size to
        /// 1.2 times size while fading in over 0.3s, then settles to its original size over 0.15s.
        /// For example, an 80x80 icon goes 40, then 96, then 80. CheckRewards runs when the
        /// sequence completes.
        /// </summary>
        private void AnimateDaub()
        {
            PlaySoundDaub();
            daubInprogress = true;
            text.color = regularTextColor;
            icon.sprite = daubIconSprite;
            icon.SetNativeSize();
            icon.color = new Color(1, 1, 1, 0);
            icon.gameObject.SetActive(true);
            var originalSizeDelta = iconRT.sizeDelta;
            var sizeDeltaFrom = new Vector2(iconRT.sizeDelta.x / 2, iconRT.sizeDelta.y / 2);
            var sizeDeltaTo = new Vector2(iconRT.sizeDelta.x * 1.2f, iconRT.sizeDelta.y * 1.2f);
            iconRT.sizeDelta = sizeDeltaFrom;
            if (seq != null)
            {
                seq.Kill();
            }
            seq = DOTween.Sequence();
            seq.SetLoops(1);
            seq
                .Append(iconRT.DOSizeDelta(sizeDeltaTo, 0.3f))
                .Join(icon.DOFade(1, 0.3f))
                .Append(iconRT.DOSizeDelta(originalSizeDelta, 0.15f));
            seq.OnComplete(CheckRewards);
            seq.Play();
        }

        /// <summary>
        /// Each transition first unsubscribes itself, so the shared player can be reused by later
        /// animations without running this handler again.
        /// </summary>
        private void CoinsTransition(AnimationPlayer obj)
        {
            animationPlayer.OnPlayEnd -= CoinsTransition;
            animationPlayer.enabled = false;
            meshToCanvas.enabled = false;
            CoinsFlightTransition("swf/BingoRoom/BonusSpotFromGoldenBag_extraCoin");
        }

        private void BingoCreditsTransition(AnimationPlayer obj)
        {
            animationPlayer.OnPlayEnd -= BingoCreditsTransition;
            animationPlayer.enabled = false;
            meshToCanvas.enabled = false;
            CoinsFlightTransition("swf/BingoRoom/BonusSpotFromGoldenBag_bingoCredits");
        }

        /// <summary>
        /// Takes a pooled "+N XP" label, places it on the XP host at startOffsetY and sets its
        /// scale to 0. After delay it pops to 1.1 in 0.4s and to 1 in 0.2s, using tweens outside
        /// the sequence. It waits 0.6s, then rises 50 units while fading out over 0.5s, and returns
        /// to the pool. With delay 0.5 it pops at 0.5s, rises at 1.1s and is pooled at 1.6s.
        /// </summary>
        private void XPTransition(int amount, float delay = 0, float startOffsetY = 0)
        {
            string text = "+" + amount + "XP";
            NumberViewXPText xpText = xpTextPool.GetObjectFromPool();
            xpText.rectTransform.SetParent(xpAnimationPlayerRT);
            xpText.rectTransform.anchoredPosition = new Vector2(0, startOffsetY);
            xpText.imageText.ScaleFactor = 0;
            xpText.imageText.SetText(text);
            seq = DOTween.Sequence();
            seq.AppendInterval(delay);
            seq.AppendCallback(() =>
            {
                // Only the delayed spot-reward label plays the bonus-spot sound.
                if (delay > 0)
                {
                    PlayXpBonusSpotUsed();
                }
                DOTween.To(() => 0.0f, x => xpText.imageText.ScaleFactor = x, 1.1f, 0.4f).OnComplete(() => DOTween.To(() => 1.1f, x => xpText.imageText.ScaleFactor = x, 1f, 0.2f));
            });
            seq.AppendInterval(0.6f);
            seq.Append(xpText.rectTransform.DOLocalMoveY(50, 0.5f).SetRelative().SetEase(Ease.InCubic));
            seq.Join(xpText.canvasGroup.DOFade(0, 0.5f).SetEase(Ease.InCubic));
            seq.OnComplete(() =>
            {
                xpTextPool.PoolObject(xpText);
            });
            seq.Play();
        }

        /// <summary>
        /// One star image starts at a fixed offset inside the main host and flies to rewardsFlyRt
        /// in 0.5s, after which the spawned images are destroyed.
        /// </summary>
        private void BoosterTransition(AnimationPlayer obj)
        {
            animationPlayer.OnPlayEnd -= BoosterTransition;
            animationPlayer.enabled = false;
            meshToCanvas.enabled = false;
            var star = CreateImage("swf/BingoRoom/BonusSpotFromGoldenBag_generalBooster0001");
            star.SetParent(animationPlayerRT);
            star.anchoredPosition = new Vector2(6.69f, -13.17f);
            star.DOMove(rewardsFlyRt.position, 0.5f).OnComplete(DestroyAdditionalObjects);
        }

        /// <summary>
        /// The three coins start 0.1s apart, at 0, 0.1 and 0.2s, and each takes 0.5s, so the last
        /// lands at 0.7s before cleanup.
        /// </summary>
        private void BigCoinsTransition(AnimationPlayer obj)
        {
            animationPlayer.OnPlayEnd -= BigCoinsTransition;
            animationPlayer.enabled = false;
            meshToCanvas.enabled = false;
            var coinPositions = bigCoinsRight;
            if (positionInBox != FieldPositionEnum.Left)
            {
                coinPositions = bigCoinsLeft;
            }

            List<RectTransform> coinList = new List<RectTransform>();
            foreach (Vector2 vec in coinPositions)
            {
                coinList.Add(CreateCoin(vec, "swf/BingoRoom/BonusSpotExtraCoin"));
            }

            Sequence coinsSeq = DOTween.Sequence();
            float interval = 0.1f;
            float currentInterval = 0;
            foreach (RectTransform rt in coinList)
            {
                coinsSeq.Insert(currentInterval, rt.DOMove(rewardsFlyRt.position, 0.5f));
                currentInterval += interval;
            }

            coinsSeq.OnComplete(DestroyAdditionalObjects);
            coinsSeq.Play();
        }

        /// <summary>
        /// The eight small coins start 0.1s apart, at 0 to 0.7s, so the sequence and its cleanup
        /// end at 1.2s.
        /// </summary>
        private void CoinsFlightTransition(string path)
        {
            List<RectTransform> coinList = new List<RectTransform>();
            foreach (Vector2 vec in coinsPositions)
            {
                coinList.Add(CreateCoin(vec, path));
            }

            Sequence coinsSeq = DOTween.Sequence();
            float interval = 0.1f;
            float currentInterval = 0;
            foreach (RectTransform rt in coinList)
            {
                coinsSeq.Insert(currentInterval, rt.DOMove(rewardsFlyRt.position, 0.5f));
                currentInterval += interval;
            }

            coinsSeq.OnComplete(DestroyAdditionalObjects);
            coinsSeq.Play();
        }

        public void PlayAnimation()
        {
        }

        private void PlayShakeTransition()
        {
        }

        /// <summary>
        /// Maps pos from animationPlayerRT local space to world space, then into animationLayer's
        /// parent space, and uses that as the anchored position under animationLayer.
        /// </summary>
        private RectTransform CreateCoin(Vector2 pos, string path)
        {
            var coin = CreateImage(path);
            coin.SetParent(animationLayer);
            coin.anchoredPosition = animationLayer.parent.InverseTransformPoint(animationPlayerRT.TransformPoint(pos));
            return coin;
        }

        /// <summary>
        /// Loads the sprite from Resources and builds an Image at native size. It starts under this
        /// view, and callers reparent it. raycastTarget is off so flying images do not catch taps
        /// meant for the cells, and by default the object is recorded for DestroyAdditionalObjects.
        /// </summary>
        private RectTransform CreateImage(string path, Vector2 pos = new Vector2(), bool addToAdditionalObjects = true)
        {
            if (additionalObjects == null)
            {
                additionalObjects = new List<GameObject>();
            }
            var sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
            var obj = new GameObject("newO");
            var rt = obj.AddComponent<RectTransform>();
            obj.transform.SetParent(transform);
            obj.transform.localScale = Vector3.one;
            var img = obj.AddComponent<Image>();
            img.raycastTarget = false;
            img.sprite = sprite;
            img.SetNativeSize();
            rt.anchoredPosition = pos;
            if (addToAdditionalObjects)
            {
                additionalObjects.Add(obj);
            }
            return rt;
        }

        /// <summary>
        /// Destroys every spawned image at once. It runs at the end of each coin or star flight and
        /// in SetStartState.
        /// </summary>
        private void DestroyAdditionalObjects()
        {
            if (additionalObjects != null && additionalObjects.Count > 0)
            {
                foreach (var o in additionalObjects)
                {
                    DestroyImmediate(o);
                }
            }
        }

        /// <summary>
        /// Makes sure both SWF players exist; an existing one is stopped and its renderer hidden
        /// before new data is loaded.
        /// </summary>
        private void CheckAnimationPlayer()
        {
            CheckMainAnimationPlayer();
            CheckExpAnimationPlayer();
        }

        /// <summary>
        /// Creates the host under animationLayer at this view's origin and makes it the last
        /// sibling, so it draws over the cards.
        /// </summary>
        private void CheckMainAnimationPlayer()
        {
            if (animationPlayer != null)
            {
                meshToCanvas.enabled = false;
                animationPlayer.Stop();
            }
            else
            {
                var newObj = new GameObject("mainAnimationPlayer");
                animationPlayerRT = newObj.AddComponent<RectTransform>();
                animationPlayer = animationPlayerRT.gameObject.AddComponent<AnimationPlayer>();
                meshToCanvas = animationPlayerRT.gameObject.AddComponent<MeshRendererToCanvasRenderer>();
                animationPlayerRT.SetParent(animationLayer);
                animationPlayerRT.localScale = Vector3.one;
                animationPlayerRT.anchoredPosition = animationLayer.parent.InverseTransformPoint(transform.TransformPoint(new Vector3(0, 0, 0)));
                animationPlayerRT.SetAsLastSibling();
            }
        }

        /// <summary>
        /// The XP host sits 35 units above the cell and 35 units toward the card's inside: +35 x
        /// for Left, -35 for Right, 0 otherwise. A Left cell gets (35, 35).
        /// </summary>
        private void CheckExpAnimationPlayer()
        {
            if (xpAnimationPlayer != null)
            {
                xpMeshToCanvas.enabled = false;
                xpAnimationPlayer.Stop();
            }
            else
            {
                var newObj = new GameObject("xpAnimationPlayer");
                xpAnimationPlayerRT = newObj.AddComponent<RectTransform>();
                xpAnimationPlayerRT.SetParent(animationLayer);
                xpAnimationPlayerRT.localScale = Vector2.one;
                Vector2 offset = new Vector2(0, 35);
                if (positionInBox == FieldPositionEnum.Left)
                {
                    offset.x = 35;
                }
                else if (positionInBox == FieldPositionEnum.Right)
                {
                    offset.x = -35;
                }
                xpAnimationPlayerRT.anchoredPosition = animationLayer.parent.InverseTransformPoint(transform.TransformPoint(offset));
                xpAnimationPlayerRT.SetAsLastSibling();
                xpAnimationPlayer = newObj.AddComponent<AnimationPlayer>();
                xpMeshToCanvas = newObj.AddComponent<MeshRendererToCanvasRenderer>();
                xpMeshToCanvas.enabled = true;
            }
        }

        /// <summary>
        /// Loads the SWF FileAsset from Resources, gives it to the player with the label, then
        /// enables the player, sets looping and makes sure the mesh-to-canvas bridge is enabled so
        /// the animation is visible.
        /// </summary>
        private void SetAnimationData(AnimationPlayer animPlayer, MeshRendererToCanvasRenderer meshToCanv, string resourcesPath, string label = "play", bool looped = false)
        {
            var file = Resources.Load(resourcesPath, typeof(FileAsset)) as FileAsset;
            animPlayer.SetData(file, label);
            animPlayer.enabled = true;
            animPlayer.IsLooped = looped;
            if (!meshToCanv.isActiveAndEnabled)
            {
                meshToCanv.enabled = true;
            }
        }

        /// <summary>
        /// Each sound helper resolves an id to a clip path through SoundManger and plays it as an
        /// effect.
        /// </summary>
        private void PlaySoundDaub()
        {
            string id = "Bingo.Daub";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Sound for coins from a card coin spot.
        /// </summary>
        private void PlayCoinsCollectedFromCard()
        {
            string id = "Booster.CoinsUsed";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Sound for coins won from a golden bag.
        /// </summary>
        private void PlayCoinsCollectedFromGoldenBag()
        {
            string id = "Booster.CoinsUsed2";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Sound for bingo credits won from a golden bag.
        /// </summary>
        private void PlayBingoCreditsCollectedFromGoldenBag()
        {
            string id = "Booster.BingoCreditsPlaced";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Sound for a general booster won from a golden bag.
        /// </summary>
        private void PlayBoosterCollectedFromGoldenBag()
        {
            string id = "Booster.BoosterWonFromGoldenBag";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// Sound for the delayed bonus-spot XP label.
        /// </summary>
        private void PlayXpBonusSpotUsed()
        {
            string id = "Booster.XPbonusSpotUsed";
            string path = SoundManger.Instance.GetPath(id);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}
