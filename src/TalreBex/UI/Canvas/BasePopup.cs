/*
 * Popup layer over BaseUI. Each Show or Hide variant first stores whether to animate, then the
 * base flow runs ShowAnimation or HideAnimation, which play an attached PopupAnimation or a
 * default scale tween on the Unity thread only when that flag is set. OnShowing raises event
 * "2006" with the blocker alpha and moves the popup to the last sibling. OnHided resets the scale,
 * moves it to the first sibling and raises "2007". The button handlers record ButtonPressed before
 * hiding, so code waiting on the hide can read which button closed the popup.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex.Event;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
    public class BasePopup : BaseUI
    {
        public PopupResult OnCloseButton;
        public PopupAnimation PopupAnimation;

        /// <summary>
        /// Read by ShowCoroutine and HideCoroutine when the animation task runs, so it must be set
        /// before the base Show or Hide; the last call's value wins.
        /// </summary>
        private bool animate;

        protected const float AnimationTime = 0.25f;

        /// <summary>
        /// A negative value means defaultBlockerAlpha is used: -1 gives 0.8, 0.5 gives 0.5, and 0
        /// passes as 0.
        /// </summary>
        [SerializeField] private float blockerAlpha = -1;

        public bool IsClosable = true;
        protected float defaultBlockerAlpha = 0.8f;
        public PopupResult ButtonPressed { get; protected set; }

        public BasePopup()
        {
            IsGameObjectSetActiveState = true;
            IsBlockWhileAnimated = true;
        }

        public Task<BasePopup> Show(bool isAnimate = true)
        {
            animate = isAnimate;
            // The continuation drops the base result and returns this popup, so callers get the
            // concrete instance.
            return base.Show().SThen(parent => Task.FromResult(this));
        }

        public Task<BasePopup> ShowAndWaitHidePopup(bool isAnimate = true, float autoHideTime = -1)
        {
            animate = isAnimate;
            return ShowAndWaitHide(autoHideTime).SThen(parent => Task.FromResult(this));
        }

        public Task<BasePopup> HideAndWaitFinish(bool isAnimate = true, float autoShowTime = -1)
        {
            animate = isAnimate;
            return HideAndWait(autoShowTime).SThen(parent => Task.FromResult(this));
        }

        public virtual void OnOkButtonPress()
        {
            ButtonPressed = PopupResult.Ok;
            Hide();
        }

        public virtual void OnCancelButtonPress()
        {
            ButtonPressed = PopupResult.Cancel;
            Hide();
        }

        public virtual void OnCloseButtonPress()
        {
            ButtonPressed = PopupResult.Close;
            Hide();
        }

        private IEnumerator ShowCoroutine()
        {
            if (animate)
                yield return ShowAnimationInstruction();
        }

        private IEnumerator HideCoroutine()
        {
            if (animate)
                yield return HideAnimationInstruction();
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            float alpha = defaultBlockerAlpha;
            if (blockerAlpha >= 0)
            {
                alpha = blockerAlpha;
            }

            EventHub.Instance.RaiseEvent("2006", alpha);
            RectTransform.SetAsLastSibling();
        }

        protected override void OnHided()
        {
            base.OnHided();
            // The default hide tween leaves the scale at zero, and a Show without animation never
            // touches scale, so without this reset the popup would reappear invisible.
            RectTransform.localScale = new Vector3(1,1,1);
            // Keeps hidden popups at the front of the sibling order so the last child stays the
            // top shown popup, which PopupsContainer.CloseLastPopup relies on.
            RectTransform.SetAsFirstSibling();
            EventHub.Instance.RaiseEvent("2007");
        }

        protected override Task ShowAnimation()
        {
            return UnityThread.Factory.StartNew(ShowCoroutine());
        }

        protected override Task HideAnimation()
        {
            return UnityThread.Factory.StartNew(HideCoroutine());
        }

        protected virtual YieldInstruction ShowAnimationInstruction()
        {
            if (PopupAnimation != null)
            {
                return PopupAnimation.AnimateOpen().WaitForCompletion();
            }

            RectTransform.localScale = Vector3.zero;
            return RectTransform.DOScale(1, AnimationTime).WaitForCompletion();
        }

        protected virtual YieldInstruction HideAnimationInstruction()
        {
            if (PopupAnimation != null)
            {
                return PopupAnimation.AnimateClose().WaitForCompletion();
            }

            RectTransform.localScale = Vector3.one;
            return RectTransform.DOScale(0, AnimationTime).WaitForCompletion();
        }
    }
}
