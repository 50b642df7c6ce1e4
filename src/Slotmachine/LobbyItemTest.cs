/*
 * Fills a lobby entry's label and wires its button, so a click loads that slot machine through the
 * shared controller and, once loading succeeds, opens the slot screen bound to the same
 * controller.
 */
using System;
using TalreBex;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Slotmachine
{
    public class LobbyItemTest : MonoBehaviour
    {
        [SerializeField]
        private Text text;
        [SerializeField]
        private Button button;

        public void SetUp(SlotmachineController slotmachineController, LobbyConfigItem lobbyItem)
        {
            // Alias and name are joined with no separator between them.
            text.text = string.Format("{0}{1}", lobbyItem.Alias, lobbyItem.Name);
            button.onClick.AddListener(() =>
            {
                var progress = new DownloadBucketProgress();
                Action successAction = delegate
                {
                    var screen = ScreensContainer.Get<SlotScreenTest>("SlotScreen");
                    screen.SetUp(slotmachineController);
                    ScreensContainer.Instance.PushScreen(screen);
                };
                // The screen is pushed only from the success callback; a failed load goes to
                // UCatchError under this tag and no screen opens.
                slotmachineController.LoadSlotmachine(lobbyItem, progress)
                    .OkVoid(successAction)
                    .UCatchError("button.onClick");
            });
        }
    }
}
