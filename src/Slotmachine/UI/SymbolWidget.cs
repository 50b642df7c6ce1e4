using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Slotmachine.UI
{
    /// <summary>
    /// One symbol of a reel. SymbolImage sits on the widget's own object, so rectTransform is its
    /// rect. The backlight sprite is the lit form of the symbol, shown while it blinks.
    /// </summary>
    public class SymbolWidget : MonoBehaviour
    {
        public Image SymbolImage;

        private Sprite sprite;
        private Sprite backlightSprite;

        public RectTransform rectTransform
        {
            get { return SymbolImage.rectTransform; }
        }

        /// <summary>
        /// A null sprite hides the image, so a blank symbol shows nothing.
        /// </summary>
        public void SetSprite(Sprite main, Sprite backlight)
        {
            sprite = main;
            backlightSprite = backlight;
            SymbolImage.sprite = main;
            SymbolImage.enabled = (main != null);
        }

        /// <summary>
        /// Shows the backlight sprite for the given time, then the symbol again; rewinding the
        /// tween shows the symbol too. Null when the symbol has no backlight sprite.
        /// </summary>
        public Tween SymbolBlink(float time)
        {
            if (backlightSprite == null)
            {
                return null;
            }

            Sprite main = sprite;
            Sprite backlight = backlightSprite;
            return DOTween.To(() => 0f, lit => SymbolImage.sprite = (lit > 0f && lit < 1f) ? backlight : main, 1f, time);
        }

        /// <summary>
        /// Scale swings above and below its size and settles back at 1.
        /// </summary>
        public Tween ShakeScale(float time)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rectTransform.DOScale(1.2f, time * 0.25f));
            sequence.Append(rectTransform.DOScale(0.9f, time * 0.25f));
            sequence.Append(rectTransform.DOScale(1.1f, time * 0.25f));
            sequence.Append(rectTransform.DOScale(1f, time * 0.25f));
            return sequence;
        }

        /// <summary>
        /// The tween named by SymbolOptions.TweenType: "bounce" (a small hop), "bounce-scale" (a
        /// scale pulse), "bounce-jump" (a high jump), "bounce-jump-x2" (two jumps),
        /// "bounce-jump-x2-scale" (two jumps with a scale pulse). Null for "no-animation" or any
        /// other name. The symbol ends where it started.
        /// </summary>
        public Tween TweenAnimation(string tweenType)
        {
            switch (tweenType)
            {
                case "bounce":
                    return JumpSequence(15f, 1);
                case "bounce-scale":
                    return ScalePulseSequence(0.5f);
                case "bounce-jump":
                    return JumpSequence(40f, 1);
                case "bounce-jump-x2":
                    return JumpSequence(40f, 2);
                case "bounce-jump-x2-scale":
                    return JumpSequence(40f, 2).Insert(0f, ScalePulseSequence(1.0f));
                default:
                    return null;
            }
        }

        private Sequence JumpSequence(float height, int jumps)
        {
            float y = rectTransform.anchoredPosition.y;
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < jumps; i++)
            {
                sequence.Append(rectTransform.DOAnchorPosY(y + height, 0.2f).SetEase(Ease.InOutSine));
                sequence.Append(rectTransform.DOAnchorPosY(y, 0.3f).SetEase(Ease.OutBack));
            }

            return sequence;
        }

        private Sequence ScalePulseSequence(float time)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rectTransform.DOScale(1.2f, time * 0.5f).SetEase(Ease.InOutSine));
            sequence.Append(rectTransform.DOScale(1f, time * 0.5f).SetEase(Ease.OutBack));
            return sequence;
        }
    }
}
