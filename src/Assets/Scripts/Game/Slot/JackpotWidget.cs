/*
 * Shows a machine's jackpot amount and counts it up when it grows. Init binds the widget to a
 * machine alias, shows it only for jackpot machines and writes the current amount at once.
 * JacpotItemUpdated events for that alias then feed AnimateJackpotValue. targetPrizeValue holds
 * the goal amount and lastJackpotPrizeValue the number on screen, which the tween reads and writes
 * through GetJackpotValue and SetJackpotValue.
 */
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using Slotmachine;
using Slotmachine.Loby;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Utils;

namespace Assets.Scripts.Game.Slot
{
    public class JackpotWidget : MonoBehaviour
    {
        [SerializeField] private Text valueText;
        [SerializeField] private RectTransform panelRT;

        private EventDrivenComponent eventDrivenComponent;
        private string machineAlias;
        private int targetPrizeValue = 0;
        private int lastJackpotPrizeValue = 0;
        private Tween jackpotTween;

        private void OnEnable()
        {
            eventDrivenComponent = new EventDrivenComponent();
            eventDrivenComponent.Initialize(this);
        }

        private void OnDisable()
        {
            if (eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                eventDrivenComponent = null;
            }
        }

        JackpotController<JackpotWinner> JackpotController
        {
            get { return GameLogic.Instance.SlotmachineController.JackpotController; }
        }

        public void Init(string alias)
        {
            machineAlias = alias;
            // Drops any count-up still running for the previous machine before the new amount is
            // written.
            if (jackpotTween != null)
            {
                jackpotTween.Kill();
                jackpotTween = null;
            }

            if (JackpotController.IsJackpot(machineAlias))
            {
                JackpotController.UpdateCurrentJackpot(machineAlias);
                var prizeValue = JackpotController.GetWinAmountForCurrentMachine(machineAlias);
                targetPrizeValue = prizeValue;
                SetJackpotValue(prizeValue);
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        [EventListener("JacpotItemUpdated")]
        private void JacpotWinAmountChanged(JackpotItem item)
        {
            if (item.GetAlias() == machineAlias)
            {
                AnimateJackpotValue(item.GetTotalJackpotWinAmount());
            }
        }

        private void AnimateJackpotValue(int valueTo)
        {
            // An update equal to the current goal changes nothing.
            if (targetPrizeValue == valueTo)
            {
                return;
            }

            // A count-up in progress is finished at its old target first, so the new tween begins
            // from that target.
            if (jackpotTween != null && jackpotTween.IsPlaying())
            {
                SetJackpotValue(targetPrizeValue);
                jackpotTween.Complete();
            }

            targetPrizeValue = valueTo;

            var currentPrizeValue = GetJackpotValue();

            // A decrease, or no growth, is shown at once without animation.
            if (currentPrizeValue >= targetPrizeValue)
            {
                SetJackpotValue(targetPrizeValue);
            }
            else
            {
                // Counts linearly for 5 seconds from the shown value. For example, 1000 to 1500
                // adds 100 per second.
                jackpotTween = DOTween
                    .To(GetJackpotValue, SetJackpotValue, targetPrizeValue, 5)
                    .SetEase(Ease.Linear);
            }
        }

        private int GetJackpotValue()
        {
            return lastJackpotPrizeValue;
        }

        private void SetJackpotValue(int value)
        {
            lastJackpotPrizeValue = value;
            // Without a label the number is still stored, so later tweens start from it.
            if (valueText != null)
            {
                valueText.text = TextFormatUtils.FormatNumber(value, false, 1000000, 1000);
            }
        }
    }
}
