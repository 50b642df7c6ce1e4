/*
 * Runs the level-up popup. SetData stores the new level and the chest rewards and configures the
 * chest widget; it must come before showing, because ShowAnimation prints the level and Collect
 * later spends the stored rewards. ShowAnimation resets ribbon, stars, chest and open button to
 * their start states, then builds one DOTween sequence that brings them in. Pressing open reveals
 * the rewards and swaps in the collect button. Collect plays the collect animation, applies the
 * rewards to player storage, tracks the event and finishes through OnOkButtonPress, while showing
 * plays a sound and hiding frees the chest widget's dynamic resources.
 */
using System.Collections;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Popups
{
    public class LevelUpPopup : BasePopup
    {
        [SerializeField] private float levelShowAnimationDuration = 0.5f;
        [SerializeField] private float levelShowAnimationDelay = 0.5f;
        
        /// <summary>
        /// Length of each step of the show sequence and of the tweens started by the open press.
        /// </summary>
        [SerializeField] private float animationDuration = 0.7f;
        
        #region LevelGO

        [Header("Level")]

        [SerializeField] private ImageText2 levelImageText;
        [SerializeField] private RectTransform levelNumbersParent; 
        
        [SerializeField] private RectTransform levelHiddenPosition;
        [SerializeField] private RectTransform levelShownPosition;
        
        #endregion

        #region RibbonGO

        [Header("Ribbon")]
        
        [SerializeField] private RectTransform ribbonRT;
        [SerializeField] private RectTransform ribbonImageRT;
        [SerializeField] private RectTransform ribbonBubbleRT;

        [SerializeField] private AnimationPlayer ribbonAnimationStarsLeft;
        [SerializeField] private AnimationPlayer ribbonAnimationStarsRight;
        [SerializeField] private AnimationPlayer ribbonAnimationStars;
        
        #endregion

        #region ChestGO

        [Header("Chest")]
        
        [SerializeField] private TreasureChestWidget chestWidget;
        [SerializeField] private CanvasGroup treasureCanvasGroup;
        [SerializeField] private CanvasGroup chestCanvasGroup;
        
        [SerializeField] private RectTransform chestGO;
        [SerializeField] private UnityEngine.UI.Image treasureRay;

        #endregion

        #region Buttons

        [Header("Buttons")]
        
        [SerializeField] private GameObject openButton;
        [SerializeField] private GameObject collectButton;
        
        #endregion
        
        private int level;
        
        /// <summary>
        /// Kept from SetData so Collect can turn the same list into the reward that is applied.
        /// </summary>
        private System.Collections.Generic.List<global::Bingo.BingoTreasureChestRewardItem> rewards;
        
        protected override Task ShowAnimation()
        {
            // Every element is reset before the sequence so a reopened popup animates from
            // scratch; the chest starts at y 125 and slides to -50.
            chestGO.anchoredPosition = new Vector3(0, 125, 0);
            treasureCanvasGroup.alpha = 0;
            chestCanvasGroup.alpha = 0;
            
            ribbonImageRT.localScale = Vector3.zero;
            ribbonBubbleRT.localScale = Vector3.zero;

            // The ray is made fully opaque again because OnOpenButtonPress fades it to zero.
            var color = treasureRay.color;
            color.a = 1;
            treasureRay.color = color;

            // Stars are stopped and hidden here and only switched on by the sequence callbacks,
            // after the ribbon image and bubble have scaled in.
            if (ribbonAnimationStarsLeft.IsPlaying) ribbonAnimationStarsLeft.Stop();
            ribbonAnimationStarsLeft.gameObject.SetActive(false);
            
            if (ribbonAnimationStarsRight.IsPlaying) ribbonAnimationStarsRight.Stop();
            ribbonAnimationStarsRight.gameObject.SetActive(false);
            
            if (ribbonAnimationStars.IsPlaying) ribbonAnimationStars.Stop();
            ribbonAnimationStars.gameObject.SetActive(false);
            
            // The ribbon starts at y 70, rises to 100 in the sequence and to 250 on the open
            // press.
            ribbonRT.anchoredPosition = new Vector2(0, 70);
            
            levelImageText.SetText(level.ToString());
            
            var seq = DOTween.Sequence();
            
            // OutBack overshoots the target before settling, which gives each part a pop.
            seq.Append(ribbonImageRT.DOScale(Vector3.one, animationDuration).SetEase(Ease.OutBack, 3f, 3f));
            seq.AppendCallback(() =>
            {
                ribbonAnimationStarsLeft.gameObject.SetActive(true);
                ribbonAnimationStarsLeft.Play();
                
                ribbonAnimationStarsRight.gameObject.SetActive(true);
                ribbonAnimationStarsRight.Play();
            });
            
            seq.Append(ribbonBubbleRT.DOScale(Vector3.one, animationDuration).SetEase(Ease.OutBack, 3f, 3f));
            seq.AppendCallback(() =>
            {
                ribbonAnimationStars.gameObject.SetActive(true);
                ribbonAnimationStars.Play();
            });
            seq.Append(ribbonRT.DOAnchorPosY(100, animationDuration).SetDelay(0.2f).SetEase(Ease.OutBack, 3f, 3f));
            
            // The button is active but at zero scale, so it stays invisible until the last
            // sequence step scales it in.
            openButton.transform.localScale = Vector3.zero;
            openButton.gameObject.SetActive(true);
            
            // Join starts the chest slide and both fades together with the ribbon rise rather than
            // after it; the chest widget starts playing when its slide ends.
            seq.Join(chestGO.DOAnchorPosY(-50, animationDuration).SetEase(Ease.OutBack, 3f, 3f).OnComplete(() =>
            {
                chestWidget.Play();
            }));
            seq.Join(treasureCanvasGroup.DOFade(1, animationDuration));
            seq.Join(chestCanvasGroup.DOFade(1, animationDuration));
            
            seq.Append(openButton.transform.DOScale(Vector3.one, animationDuration).SetEase(Ease.OutBack, 3f, 3f));
            
            // The sequence runs on its own; the returned task is the base popup's, not the end of
            // the sequence.
            return base.ShowAnimation();
        }

        public void SetData(int level, global::Bingo.TreasureReward treasureReward)
        {
            this.level = level;
            rewards = treasureReward.Rewards;
            
            chestWidget.SetData(treasureReward.TreasureChestType, treasureReward.Rewards.CastList<global::Bingo.IRewardItemDynamic>());
            
            // Collect stays hidden until the open press swaps it in.
            collectButton.gameObject.SetActive(false);
        }

        public void OnOpenButtonPress()
        {
            // The ribbon moves out of the way and the ray fades, the reward reveal coroutine
            // starts without being awaited, and the open button is replaced by collect at once.
            ribbonRT.DOAnchorPosY(250, animationDuration).SetEase(Ease.OutBack, 3f, 3f);
            treasureRay.DOFade(0, animationDuration);
            
            StartCoroutine(chestWidget.AnimateRewardsShow());
            
            openButton.gameObject.SetActive(false);
            collectButton.gameObject.SetActive(true);
        }
        
        public void OnCollectButtonPress()
        {
            StartCoroutine(Collect());
        }

        private IEnumerator Collect()
        {
            // Hiding the button first stops a second press from starting another collection while
            // the animation runs.
            collectButton.gameObject.SetActive(false);
            yield return StartCoroutine(chestWidget.AnimateRewardsCollect());

            // Rewards are applied only after the collect animation has finished.
            var r = Context.ContextLogic.GetRewardItemFromTreasureChest(rewards);
            
            GameLogic.Instance.PlayerStorage.ApplyReward(r);
            
            EventTrackingManager.Reward(r, "levelUp");

            OnOkButtonPress();
        }
        
        protected override void OnHided()
        {
            base.OnHided();
            
            // Releases the chest widget's dynamic resources once the popup is hidden.
            chestWidget.FreeDynamicResources();
        }

        protected override void OnShowing()
        {
            // The sound starts before the base showing logic runs.
            PlaySoundLevelUp();

            base.OnShowing();
        }

        private void PlaySoundLevelUp()
        {
            // The sound is looked up by key, its clip loaded, and played as an effect on the audio
            // instance named for popup appearance.
            var path = SoundManger.Instance.GetPath("General.LevelUp");
            var clip = AudioGlobalManager.Instance.Audio.GetAudioClip(path, true);
            AudioGlobalManager.GetAudioInstance("general.popupappear")
                .Play(clip, TalreBex.AssetsManagment.AudioType.Effect);
        }
    }
}
