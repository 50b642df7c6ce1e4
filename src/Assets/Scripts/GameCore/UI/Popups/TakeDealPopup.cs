/*
 * Shows a multiplier, the active bet and their product as an award, counting the award up on
 * screen. SetData fills the texts and starts the count-up, OnShown adds endlessly looping blink,
 * color and star tweens, and OnHiding kills every tween gathered in the shared list.
 */
using System.Collections.Generic;
using DG.Tweening;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

namespace Assets.Scripts.GameCore.UI.Popups
{
    public class TakeDealPopup : BasePopup
    {
        public BlinkAnimation BlinkAnimation;
        public StarAnimation[] StarAnimations;
        public SwitchColorAnimation SwitchColorAnimation;
        public Text MultiplierText;
        public Text BetText;
        public Text TotalText;

        /// <summary>
        /// Holds every started tween so OnHiding can stop them, including the endless loops.
        /// </summary>
        private readonly List<Tween> runningTweens = new List<Tween>();
		
		public void SetData(float multiplier)
        {
            var bet = GameLogic.Instance.SlotmachineController.BetsController.ActiveBet;
            // The product is truncated to a whole number; for example, multiplier 2.5 with bet 100
            // gives 250.
            int award = (int)(multiplier * bet);
            
            MultiplierText.text = string.Format("{0} X",
                multiplier.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
            BetText.text = string.Format("{0}", bet.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
            TotalText.text = string.Format("{0}",
                award.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));

            // Counts TotalText up from 0 (GetValue) to award over 2 s, overwriting the text set
            // just above.
            runningTweens.Add(
                DOTween.To(GetValue, SetRewardValue, award, 2f)
                    .SetEase(Ease.Linear));
        }

        protected override void OnShown()
        {
            base.OnShown();

            runningTweens.Add(BlinkAnimation.BlinkTween(0.5f, -1, 3f));
            runningTweens.Add(SwitchColorAnimation.SwitchColorTween(AnimationTime, -1));
            for (var i = 0; i < StarAnimations.Length; i++)
            {
                // Each star starts 0.1 s after the previous one.
                runningTweens.Add(StarAnimations[i].StarScaleTween(0.5f, -1, 3f, i*0.1f));
            }
        }

        protected override void OnShowing()
        {
            base.OnShowing();
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            foreach (var runningTween in runningTweens)
            {
                // Kill(true) completes each tween first, so the count-up ends on the full award.
                runningTween.Kill(true);
            }
            runningTweens.Clear();
        }

        private int GetValue()
        {
            return 0;
        }

        public void SetRewardValue(int value)
        {
            TotalText.text = string.Format("{0}",
                value.ToString("N0", CultureInfo.CreateSpecificCulture("en-US")));
        }
    }
}
