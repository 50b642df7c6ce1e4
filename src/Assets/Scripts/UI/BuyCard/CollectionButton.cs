/*
 * Drives a button's press animation, which plays by itself every four seconds while enabled and
 * again when the user presses, and forwards clicks to OnClick unless IsDisable is set.
 */
using System.Collections;
using UnitySWF.SWF;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.BuyCard {
public class CollectionButton : MonoBehaviour {
        [SerializeField] private AnimationPlayer buttonAnimation;
        public bool IsDisable { get; set; }

        public UnityAction OnClick;

        private readonly float pressAnimationDelay = 4f;

        private Coroutine pressAnimationCoroutine;

        public void OnPress(BaseEventData e) {
            if (IsDisable) {
                return;
            }
            // A press animation already in progress is not restarted.
            if(buttonAnimation.IsPlaying && buttonAnimation.LabelName == "press") {
                return;
            }
            PlayPressAnimation();
        }

        void PlayPressAnimation() {
            buttonAnimation.LabelName = "press";
            // Rewinds the press label to its start and plays it without looping.
            buttonAnimation.LabelTime = 0;
            buttonAnimation.IsLooped = false;
            buttonAnimation.Play();
        }

        IEnumerator PressAnimationCoroutine() {
            while(true) {
                PlayPressAnimation();
                yield return new WaitForSeconds(pressAnimationDelay);
            }
        }

        void OnEnable() {
            // The loop plays once immediately and then every pressAnimationDelay seconds;
            // OnDisable stops it, so re-enabling does not stack loops.
            pressAnimationCoroutine = StartCoroutine(PressAnimationCoroutine());
        }

        void OnDisable() {
            if (pressAnimationCoroutine != null) {
                StopCoroutine(pressAnimationCoroutine);
                pressAnimationCoroutine = null;
            }
        }

        public void OnClickHandler(BaseEventData e) {
            if (IsDisable) {
                return;
            }
            if(OnClick != null) {
                OnClick();
            }
        }
    }
}
