/*
 * Shows a wheel-of-fortune result. SetData reads the active bet and computes the win as multiplier
 * times bet, truncated to an int. It fills the three labels, then starts a two-second linear tween
 * that counts the win label up from zero. OnHiding completes any running tween, so the label ends
 * on the full win.
 */
using System.Globalization;
using DG.Tweening;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GameCore.UI.Popups
{
    public class WheelOfFortunePopup : BasePopup
    {
        [SerializeField] private Text betText;
        [SerializeField] private Text multiplierText;
        [SerializeField] private Text totalWinText;

        private Tween totalWinTwin;

        public void SetData(float multiplier)
        {
            var bet = GameLogic.Instance.SlotmachineController.BetsController.ActiveBet;
            // The cast truncates toward zero, so a 1.5 multiplier on a 75 bet gives 112.
            var win = (int)(multiplier * bet);
            multiplierText.text = string.Format("{0} X", multiplier.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
            betText.text = string.Format("${0}", bet.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
            totalWinText.text = string.Format("${0}", win.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));

            // GetValue supplies the start value, 0. The count-up therefore restarts from $0 on
            // each call and overwrites the win text set just above.
            totalWinTwin = DOTween.To(GetValue, SetRewardValue, win, 2f)
                .SetEase(Ease.Linear);
        }

        public void SetRewardValue(int value)
        {
            totalWinText.text = string.Format("${0}", value.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
        }

        private int GetValue()
        {
            return 0;
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            if (totalWinTwin != null)
            {
                totalWinTwin.Complete();
                totalWinTwin = null;
            }
        }
    }
}
