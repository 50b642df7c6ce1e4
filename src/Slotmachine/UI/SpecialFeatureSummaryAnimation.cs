/*
 * Summarizes a feature round in a popup. It shows the free-spin count from the first spin and the
 * summed reward of all spins multiplied by the current bet.
 */
using System.Collections;
using Assets.Scripts.Game.Slot;
using TalreBex.UI;
using Slotmachine.Logic.Models;
using System.Threading.Tasks;

namespace Slotmachine.UI
{
	public class SpecialFeatureSummaryAnimation : SlotBaseAnimation
	{
        private SlotUIManager slotUIManager;

        public override void Init(SlotUIManager slotUIManager)
        {
            this.slotUIManager = slotUIManager;
        }

        public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
        {
            var bet = slotUIManager.SlotmahineState.Bet;
            int totalFreeSpins = spinResult.Spins[0].FreeSpins;
            float totalReward = 0;
            for (int i = 0; i < spinResult.Spins.Count; i++)
            {
                var spinItemResult = spinResult.Spins[i];
                totalReward += spinItemResult.Reward;
            }
            // For example, rewards of 2, 0.5 and 1.5 with a bet of 10 give 40; the int cast below
            // drops any fraction.
            totalReward = totalReward*bet;

            // After a 1-second delay the popup is filled and shown, and its show task is returned
            // as the continuation.
            return TalreBex.TaskHelpersThen.OkTaskVoid(TalreBex.TaskBuilder.DelayTask(1.0f), () =>
            {
                var popup = TalreBex.UI.Canvas.PopupsContainer.Get<SlotSummaryPopup>("Popup.SlotSummary");
                popup.SetItem(totalFreeSpins, (int)totalReward);
                return popup.ShowAndWaitHidePopup();
            });
        }

        public override IEnumerator SpinItemTaskEnumerator(SpinResult spinResult, int spinIndex)
        {
            // Lets coroutine callers wait on the same task.
            yield return TalreBex.TaskBuilder.Task2Enumerator(SpinItemTask(spinResult, spinIndex));
        }
    }
}
