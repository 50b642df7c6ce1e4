/*
 * Swaps the slot view and the paytable by sliding four panels horizontally together. Open moves
 * the slot out by 630 and the paytable in to 0 while the background and logo shift; Close animates
 * all four back. SetClosedState places them in the closed layout with no animation. Both canvas
 * groups refuse input while a slide runs.
 */
using DG.Tweening;
using TalreBex.UI;
using UnityEngine;

namespace Assets.Scripts.Game.Slot
{
    public class PaytableWidget : MonoBehaviour
    {
        [SerializeField] private RectTransform SlotRect;
        [SerializeField] private RectTransform LogoRect;
        [SerializeField] private RectTransform BackgroundRect;
        [SerializeField] private RectTransform PaytableRect;
        [SerializeField] private CanvasGroup SlotGroup;
        [SerializeField] private CanvasGroup PaytableGroup;

        private const float BACKGROUND_MOVE = -122f;
        private const float LOGO_MOVE = 75f;
        private const float PAYTABLE_MOVE = 630f;
        private const float TIME = 0.5f;

        public void Open()
        {
            SetInteractable(false);
            var seq = DOTween.Sequence();
            // Join on an empty sequence starts all four tweens at time 0, so they run in parallel
            // for 0.5 seconds.
            seq.Join(BackgroundRect.DOAnchorPosX(BACKGROUND_MOVE, TIME));
            seq.Join(LogoRect.DOAnchorPosX(LOGO_MOVE, TIME));
            seq.Join(PaytableRect.DOAnchorPosX(0f, TIME));
            // Uses the same 630 distance as PAYTABLE_MOVE, so the paytable takes the slot's place
            // as the slot leaves.
            seq.Join(SlotRect.DOAnchorPosX(-630, TIME));
            seq.OnComplete(() =>
            {
                SetInteractable(true);
            });
        }

        public void Close()
        {
            SetInteractable(false);
            var seq = DOTween.Sequence();
            seq.Join(BackgroundRect.DOAnchorPosX(0f, TIME));
            seq.Join(LogoRect.DOAnchorPosX(0f, TIME));
            seq.Join(PaytableRect.DOAnchorPosX(PAYTABLE_MOVE, TIME));
            seq.Join(SlotRect.DOAnchorPosX(0f, TIME));
            seq.OnComplete(() =>
            {
                SetInteractable(true);
            });
        }

        /// <summary>
        /// Only x changes on each rect; y keeps its current anchored value.
        /// </summary>
        public void SetClosedState()
        {
            var pos = BackgroundRect.anchoredPosition;
            pos.x = 0;
            BackgroundRect.anchoredPosition = pos;

            pos = LogoRect.anchoredPosition;
            pos.x = 0;
            LogoRect.anchoredPosition = pos;

            pos = PaytableRect.anchoredPosition;
            pos.x = PAYTABLE_MOVE;
            PaytableRect.anchoredPosition = pos;

            pos = SlotRect.anchoredPosition;
            pos.x = 0;
            SlotRect.anchoredPosition = pos;

            SetInteractable(true);
        }

        private void SetInteractable(bool interactable)
        {
            SlotGroup.interactable = interactable;
            PaytableGroup.interactable = interactable;
        }
    }
}
