using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace Assets.Scripts.UI.Bingo {
    /// <summary>
    /// Responsible for animations related to NumberView.cs
    /// </summary>
    public class NumberViewAnimator {
        
        /// <summary>
        /// Only the most recent booster object is remembered, so TerminateBoosterAnimations can
        /// clean up just the last one started.
        /// </summary>
        private GameObject flyBoosterGameObject;
        /// <summary>
        /// Shared by daub, XP and shake animations; starting one overwrites the reference, so
        /// TerminateTransitionAnimations kills only the latest.
        /// </summary>
        private Sequence seq;

        private bool daubInprogress = false;
        public bool DaubInProgress {
            get { return daubInprogress; }
            set { daubInprogress = value; }
        }

        /// <summary>
        /// Animates Booster power skill use on number
        /// </summary>
        /// <param name="SetIcon">Function that sets number icon</param>
        /// <param name="newState">New field state</param>
        /// <param name="boosterSprite">Sprite of Booster</param>
        /// <param name="flyBoosterGameObject">Game object for booster animation</param>
        /// <param name="boosterPosition">Position where Booster will be spawned</param>
        /// <param name="iconPosition">Position of Field in target icon</param>
        public void BoosterUseAnimation(Action<NumberViewState, float> SetIcon, NumberViewState newState, Sprite boosterSprite, GameObject flyBoosterGameObject, Vector3 boosterPosition, Vector3 iconPosition) {

            this.flyBoosterGameObject = flyBoosterGameObject;

            RectTransform boosterRT = flyBoosterGameObject.GetComponent<RectTransform>();
            boosterRT.localScale = Vector3.one;
            boosterRT.anchoredPosition = boosterPosition;
            Image defaultImage = flyBoosterGameObject.GetComponent<Image>();
            defaultImage.sprite = boosterSprite;
            defaultImage.SetNativeSize();

            // This local sequence shadows the field, so TerminateTransitionAnimations does not
            // stop it; booster cleanup goes through TerminateBoosterAnimations.
            Sequence seq = DOTween.Sequence();
            seq.SetTarget(flyBoosterGameObject);
            seq.Append(boosterRT.DOAnchorPos(iconPosition, 0.5f));
            seq.Append(boosterRT.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.2f));
            // The icon swap starts after the 0.5s flight and 0.2s shrink, and its 0.3s duration
            // matches the fade that follows, so the new icon shows as the booster vanishes.
            seq.AppendCallback(() => {
                SetIcon(newState, 0.3f);
            });
            seq.Append(defaultImage.DOFade(0, 0.3f));
            // The booster object is destroyed by this animation, so each call needs a fresh object
            // from the caller.
            seq.OnComplete(() => {
                GameObject.Destroy(flyBoosterGameObject);
            });
        }

        /// <summary>
        /// Animates Booster appear
        /// </summary>
        /// <param name="SetInitialized">Handles new state</param>
        /// <param name="iconPosition">Position that boosters will appear</param>
        /// <param name="boosterSprite">Sprite for boosters</param>
        /// <param name="flyBoosterGameObject">Game object for booster animation</param>
        public void BoosterStartAppearAnimation(Action SetInitialized, Vector3 iconPosition, Sprite boosterSprite, GameObject flyBoosterGameObject) {

            this.flyBoosterGameObject = flyBoosterGameObject;

            RectTransform boosterRT = flyBoosterGameObject.GetComponent<RectTransform>();
            boosterRT.anchoredPosition = iconPosition;

            Image boosterImage = flyBoosterGameObject.GetComponent<Image>();
            boosterImage.sprite = boosterSprite;
            // Alpha starts at 0 so the fade to 1 reveals the booster while it shrinks from scale 2
            // to 1.
            Color newColor = boosterImage.color;
            newColor.a = 0;
            boosterImage.color = newColor;
            boosterImage.SetNativeSize();

            boosterRT.localScale = new Vector3(2, 2, 2);

            Sequence seq = DOTween.Sequence();
            // Joined tweens run together: the fade finishes in 0.15s while the scale runs the full
            // 0.5s.
            seq.SetTarget(flyBoosterGameObject);
            seq.Join(boosterRT.DOScale(new Vector3(1, 1, 1), 0.5f));
            seq.Join(boosterImage.DOFade(1, 0.15f));
            // SetInitialized runs only if the sequence completes; a kill through
            // TerminateBoosterAnimations skips it.
            seq.OnComplete(() => {
                GameObject.Destroy(flyBoosterGameObject);
                SetInitialized();
            });
        }

        /// <summary>
        /// Terminates booster animations
        /// </summary>
        public void TerminateBoosterAnimations() {
            if (flyBoosterGameObject != null) {
                // Kill by target only catches tweens whose target is this GameObject; the
                // booster sequences built here are tagged with it.
                DOTween.Kill(flyBoosterGameObject);
                GameObject.Destroy(flyBoosterGameObject);
            }
        }

        /// <summary>
        /// Kills sequence.
        /// Should be called before state is changed to avoid ruptures
        /// </summary>
        public void TerminateTransitionAnimations() {
            if (seq != null) {
                seq.Kill();
            }
        }

        /// <summary>
        /// Animation that is used when player daubs number using lmb
        /// </summary>
        /// <param name="iconRT">Daubed number RectTransform</param>
        /// <param name="icon">Daubed number Image</param>
        /// <param name="startSize">Base size</param>
        /// <param name="enlargedSize">Enlarged icon size</param>
        /// <param name="applyRewards">Provides SetRewards method onComplete</param>
        public void DaubAnimation(RectTransform iconRT, Image icon, Vector2 startSize, Vector2 enlargedSize, Action applyRewards) {

            this.applyRewards = applyRewards;

            // Grow to enlargedSize over 0.3s while fading in, then shrink back to startSize over
            // 0.15s, 0.45s in total.
            seq = DOTween.Sequence();
            seq.SetLoops(1);
            seq.Append(iconRT.DOSizeDelta(enlargedSize, 0.3f));
            seq.Join(icon.DOFade(1f, 0.3f));
            seq.Append(iconRT.DOSizeDelta(startSize, 0.15f));
            // CheckRewards clears DaubInProgress, so a killed daub sequence leaves the flag set.
            seq.OnComplete(CheckRewards);
        }

        private Action applyRewards;

        /// <summary>
        /// Calls SetRewards method
        /// </summary>
        private void CheckRewards() {

            // The flag is cleared before rewards are applied, so the reward callback sees the daub
            // as finished.
            daubInprogress = false;

            if (applyRewards != null) {
                applyRewards();
            }
        }

        /// <summary>
        /// For animating xp with reward
        /// </summary>
        public void AnimateXPReward(float delay, NumberViewXPText xpText, Action<NumberViewXPText> poolXPObj, Action playSound) {

            seq = DOTween.Sequence();
            seq.AppendInterval(delay);
            seq.AppendCallback(() => {

                // A zero delay plays no sound, so only delayed rewards are heard.
                if (delay > 0) {
                    playSound();
                }

                // animation
                DOTween.To(() => 0f,
                    x => { xpText.imageText.ScaleFactor = x; },
                    1.1f, 0.4f)
                .OnComplete(() => {
                    DOTween.To(() => 1.1f, x => xpText.imageText.ScaleFactor = x, 1f, 0.2f);
                });
            });

            // The 0.6s wait matches the pop-in length so the text rises only after it settles.
            seq.AppendInterval(0.6f);
            // Relative move: the text rises 50 units from where it stands while fading out over
            // the same 0.5s.
            seq.Append(xpText.rectTransform.DOLocalMoveY(50, 0.5f).SetRelative().SetEase(Ease.Linear));

            seq.Join(xpText.canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear));

            // The text goes back to the pool only on completion; a killed sequence leaves it
            // active until PoolAllObjects.
            seq.OnComplete(() => {
                // object pool function
                poolXPObj(xpText);
            });
        }

        /// <summary>
        /// This animation causes some shake in icon
        /// </summary>
        /// <param name="iconRT">daubedIcons RecTransform</param>
        public void ShakeAnimation(RectTransform iconRT) {

            seq = DOTween.Sequence();
            // Tilt to 22 degrees while shrinking to 0.9, then return to rest, 1s in total.
            seq.Append(iconRT.DORotate(new Vector3(0f, 0, 22), 0.5f).SetEase(Ease.Linear));
            seq.Join(iconRT.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.5f).SetEase(Ease.Linear));
            seq.Append(iconRT.DORotate(new Vector3(0f, 0, 0), 0.5f).SetEase(Ease.Linear));
            seq.Join(iconRT.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear));
        }
    }
}
