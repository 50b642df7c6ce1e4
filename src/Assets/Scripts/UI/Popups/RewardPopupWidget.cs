/*
 * Shows one reward currency amount and animates icons flying from the widget to a target. Init
 * hides the whole widget when the amount is zero or below and otherwise shows the formatted
 * amount. AnimateCurrencyFly returns a sequence for the caller to play or combine.
 */
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.UI;
using Tween = DG.Tweening.Tween;

namespace Assets.Scripts.UI.Popups
{
    public class RewardPopupWidget : MonoBehaviour
    {
        [SerializeField] private ImageText2 currencyText;
        [SerializeField] private RectTransform thisRt;
        [SerializeField] private Image[] flyRewards;
        [SerializeField] private RectTransform rewardsFlyTarget;

        public void Init(int amount)
        {
            if (amount > 0)
            {
                gameObject.SetActive(true);
                currencyText.SetText(TextFormatUtils.FormatNumber(amount, false, 1000000, 1000));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public Tween AnimateCurrencyFly()
        {
            // Icons start 0.05 s apart and each flies for 0.25 s, so with 4 icons the last starts
            // at 0.15 s and lands at 0.4 s.
            float step = 0.05f;
            float duration = 0.25f;
            foreach (var flyReward in flyRewards)
            {
                // Reset first so repeated calls always fly from the same start point.
                flyReward.rectTransform.anchoredPosition = Vector2.zero;
            }

            Sequence sequence = DOTween.Sequence();
            float startTime = 0.0f;
            
            for (int i = 0; i < flyRewards.Length; i++)
            {
                // Copied into a per-iteration local so each callback captures its own image.
                var current = flyRewards[i];
                sequence.InsertCallback(startTime, () =>
                {
                    current.gameObject.SetActive(true);
                });
                sequence.Insert(startTime, current.rectTransform.DOMove(rewardsFlyTarget.position, duration));
                sequence.InsertCallback(startTime + duration, () =>
                {
                    current.gameObject.SetActive(false);
                });
                startTime += step;
            }

            return sequence;
        }
    }
}
