/*
 * Runs a rate-us popup. On showing it resets the stars to zero, reads the rate reward from player
 * storage and shows only the reward kinds that have an amount. Star buttons call
 * StarButtonPressed, which lights that many star images and enables submit only above zero.
 * Submitting logs the star count, plays the reward fly and digit animations, and runs the base OK
 * handling only after that sequence completes. Open and close sounds play on showing and once
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;
using Assets.Scripts.UI.Utils;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using Facebook.Unity;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using Quaternion = UnityEngine.Quaternion;
using UnityEngine;
using UnityEngine.UI;
using Debug = TeldaRen.LLogger;

namespace Assets.Scripts.UI.Popups
{
    public class RateUsPopup : BasePopup
    {
        [SerializeField] private FlyingObjects coinAnimation;
        [SerializeField] private FlyingObjects bingoAnimation;
        [SerializeField] private FlyingObjects boosterAnimation;

        [SerializeField] private Image[] starsImages;
        [SerializeField] private Sprite spriteStarOn;
        [SerializeField] private Sprite spriteStarOff;

        [SerializeField] private ImageText2 coinText;
        [SerializeField] private ImageText2 bingoCoinText;
        [SerializeField] private ImageText2 boosterText;

        [SerializeField] private GameObject coinGO;
        [SerializeField] private GameObject bingoCoinGO;
        [SerializeField] private GameObject boosterGO;

        [SerializeField] private Button sumbitButton;
        
        [SerializeField] private Material desaturator;

        /// <summary>
        /// Star count last chosen; logged on submit and reset to 0 by Init on each showing.
        /// </summary>
        public int SelectedStarsCount
        {
            get;
            private set;
        }

        protected override void OnShowing()
        {
            base.OnShowing();

            EventTrackingManager.UiInteraction("rateUs", "open", string.Empty, gameObject);

            Init();
            PlaySoundBingoPopupOpen();
        }

        protected override void OnHided()
        {
            base.OnHided();
            PlaySoundBingoPopupClose();
        }

        public override void OnOkButtonPress()
        {
            // Logged before the animation starts, so the recorded count is the one chosen when
            // submit was pressed.
            EventTrackingManager.UiInteraction("rateUs", "submit", SelectedStarsCount.ToString(), gameObject);
            
            // The base OK handling is left to the coroutine so the reward animation plays out
            // first.
            StartCoroutine(SumbitCoroutine());
        }

        public void StarButtonPressed(int stars)
        {
            SetStars(stars);
        }

        private void Init()
        {
            // Starting at zero leaves submit disabled and desaturated until a star is chosen.
            SetStars(0);

            RewardItem rewardItem = GameLogic.Instance.PlayerStorage.GetRewardForRate();

            SetReward(rewardItem);
        }

        private void SetReward(RewardItem reward)
        {
            // With no reward only an error is logged; the three reward objects keep whatever
            // active state they already had.
            if (reward == null)
            {
                Debug.Current.Error("[RateUsPopup] Reward null");
                return;
            }

            if (reward.Coins > 0)
            {
                coinGO.SetActive(true);
                coinText.SetText(reward.Coins.ToString());
            }
            else
            {
                coinGO.SetActive(false);
            }

            if (reward.BingoCredits > 0)
            {
                bingoCoinGO.SetActive(true);
                bingoCoinText.SetText(reward.BingoCredits.ToString());
            }
            else
            {
                bingoCoinGO.SetActive(false);
            }

            // The booster number comes from one of two sources. If Boosters has entries, it is the
            // sum of their Value fields (values 2 and 3 show 5). Otherwise each entry of
            // BoostersRestriction and SpecificBoosters counts as one, so 2 plus 1 entries show 3.
            if (reward.Boosters != null && reward.Boosters.Count > 0)
            {
                boosterGO.SetActive(true);
                var boosterAmount = 0;

                foreach (var booster in reward.Boosters)
                {
                    boosterAmount += booster.Value;
                }

                boosterText.SetText(boosterAmount.ToString());
            }
            else if (
                (reward.BoostersRestriction != null && reward.BoostersRestriction.Count > 0) ||
                (reward.SpecificBoosters != null && reward.SpecificBoosters.Count > 0) )
            {
                boosterGO.SetActive(true);
                var boosterAmount = 0;
                
                if (reward.BoostersRestriction != null && reward.BoostersRestriction.Count > 0)
                {
                    boosterAmount += reward.BoostersRestriction.Count;
                }

                if (reward.SpecificBoosters != null && reward.SpecificBoosters.Count > 0)
                {
                    boosterAmount += reward.SpecificBoosters.Count;
                }

                boosterText.SetText(boosterAmount.ToString());
            }
            else
            {
                boosterGO.SetActive(false);
            }
        }

        /// <summary>
        /// Builds one sequence that staggers visible rewards 0.15 s apart. The offset counts only
        /// the shown rewards, so with coins hidden bingo starts at 0 and boosters at 0.15. Sounds
        /// are played while the sequence is built, not when each slot starts, so they all sound
        /// together.
        /// </summary>
        private Sequence RewardAnimation()
        {
            Sequence sequence = DOTween.Sequence();

            int i = 0;

            if (coinGO.activeSelf)
            {
                sequence.Insert(i * 0.15f, coinAnimation.Play(3, 0.1f, 0.5f));
                sequence.Insert(i * 0.15f, coinText.TweenDigits(0, 0.5f));
                i++;
                PlaySoundRewardAdded("ResultPanel.CoinsAdded");
            }

            if (bingoCoinGO.activeSelf)
            {
                sequence.Insert(i * 0.15f, bingoAnimation.Play(3, 0.1f, 0.5f));
                sequence.Insert(i * 0.15f, bingoCoinText.TweenDigits(0, 0.5f));
                i++;
                PlaySoundRewardAdded("ResultPanel.BingoCreditsAdded");
            }

            if (boosterGO.activeSelf)
            {
                sequence.Insert(i * 0.15f, boosterAnimation.Play(3, 0.1f, 0.5f));
                sequence.Insert(i * 0.15f, boosterText.TweenDigits(0, 0.5f));
                PlaySoundRewardAdded("ResultPanel.BosterAdded");
            }

            return sequence;
        }
        
        private void PlaySoundRewardAdded(string key)
        {
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }

        private IEnumerator SumbitCoroutine()
        {
            // The wait lasts as long as the sequence, which depends on how many reward objects are
            // active; with none it is empty.
            yield return RewardAnimation().WaitForCompletion();

            base.OnOkButtonPress();
        }

        private void SetStars(int stars)
        {
            SelectedStarsCount = stars;
            // Images with an index below stars get the on sprite: 3 stars over five images lights
            // indices 0 to 2. A larger value lights all of them, and zero or less lights none.
            for (int i = 0; i < starsImages.Length; i++)
            {
                starsImages[i].sprite = i < stars ? spriteStarOn : spriteStarOff;
            }

            sumbitButton.interactable = stars > 0;
            
            // A null material gives the image the default UI material; the desaturator greys the
            // button while it is disabled.
            sumbitButton.image.material = stars > 0 ? null : desaturator;
        }

        private void PlaySoundBingoPopupOpen()
        {
            var key = "BingoPopup.PopupOpen";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }

        private void PlaySoundBingoPopupClose()
        {
            var key = "BingoPopup.PopupClosed";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }
    }
}
