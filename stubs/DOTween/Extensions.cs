// Replacement for DOTween's (DG.Tweening) extension methods: the Set*/On*/Play settings of a
// tween, and the DO* shortcuts that tween a Transform, RectTransform or UI component to an end
// value (their target, for DOTween.Kill/IsTweening).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Settings of a tween; each returns the tween for chaining.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t.SetEase(ease, Easing.DefaultOvershoot);
        }

        /// <summary>overshoot: how far the Back eases go past their ends.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            t.curve = null;
            return t;
        }

        /// <summary>The period only shapes elastic eases, which the game does not use.</summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            return t.SetEase(ease, amplitude);
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.curve = curve.Evaluate;
            return t;
        }

        /// <summary>-1 loops until killed.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>A tweener waits before it starts; a sequence gets the interval before its start, in each loop.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            var sequence = t as Sequence;
            if (sequence != null)
            {
                sequence.PrependInterval(delay);
            }
            else
            {
                t.delay = delay;
            }
            return t;
        }

        /// <summary>The end value is taken as an offset from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        /// <summary>The duration is taken as a speed (units per second); not inside a sequence.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        /// <summary>The target that DOTween.Kill and IsTweening find the tween by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        /// <summary>False once the tween was killed or completed, and for a null one.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        /// <summary>Kills the tween; a null one is let be, as DOTween's safe mode does.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.KillTween(complete);
            }
        }

        /// <summary>Plays a paused tween (new tweens already play).</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active)
            {
                t.isPlaying = true;
            }
            return t;
        }
    }

    /// <summary>The DO* shortcuts: a tweener of a component's value from where it is to an end value.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector3To(() => target.localScale, v => target.localScale = v, endValue, duration, target);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration, target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector3To(() => target.position, v => target.position = v, endValue, duration, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector3To(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, target);
        }

        /// <summary>Turns to those Euler angles: the shortest way (Fast) or by the full angles (FastBeyond360).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tweener = DOTween.Vector3To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, target);
            if (mode == RotateMode.Fast)
            {
                tweener.aim = (start, end) => new Vector3(Nearest(start.x, end.x), Nearest(start.y, end.y), Nearest(start.z, end.z));
            }
            return tweener;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector2To(() => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Round(v.x), Round(v.y)) : v, endValue, duration, target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTo(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(snapping ? Round(x) : x, target.anchoredPosition.y), endValue, duration, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTo(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Round(y) : y), endValue, duration, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Vector2To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.ColorTo(() => target.color, c => target.color = c, endValue, duration, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.alpha, a => target.alpha = a, endValue, duration, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.fillAmount, f => target.fillAmount = f, endValue, duration, target);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return DOTween.FloatTo(() => target.value, v => target.value = v, endValue, duration, target);
        }

        /// <summary>The angle equal to end (mod 360) that is nearest to start.</summary>
        private static float Nearest(float start, float end)
        {
            return start + ((end - start) % 360 + 540) % 360 - 180;
        }

        private static float Round(float value)
        {
            return (float)Math.Round(value);
        }
    }
}
