/*
 * Slot machine screen that hosts SlotUIManager and answers its ISlotBehaviour callbacks, mostly by
 * writing debug log lines. SetUp must hand it a SlotmachineController before it is shown, because
 * OnShowing runs Init, which does nothing while the controller is null. Init loads the sound set
 * and UI from the active machine's bucket, points every BucketImage below it at that bucket and
 * logs the machine name. The button handlers forward to SlotUIManager, and both hiding and
 * destruction tear the UI manager down through Destructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using TeldaRen;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using Slotmachine.Logic.Models;
using Slotmachine.UI;
using UnityEngine;

namespace Slotmachine
{
    public class SlotScreenTest : BaseScreen, ISlotBehaviour
    {
        [SerializeField]
        public SlotUIManager SlotUIManager;

        private SlotmachineController slotmachineController;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Destructor is also called from OnHided, so a screen that is hidden and later
            // destroyed reaches it twice.
            SlotUIManager.Destructor();
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            Init();
        }

        protected override void OnHided()
        {
            base.OnHided();
            SlotUIManager.Destructor();
        }

        public void OnWinChanged()
        {
            LLogger.Current.DebugFormat("OnWinChanged {0}", SlotUIManager.SlotmahineState.TotalWinAmountProgress);
        }

        public void OnSubSpinEnded()
        {
            // The checks run in priority order: a pending respin, spin-till-lose or mysterious
            // respin wins over the free-spin count, and only when none applies does the message
            // fall back to the machine name. Each branch checks NextSubSpin for null before
            // reading its Type.
            SlotmachineState slotmachineState = this.SlotUIManager.SlotmahineState;
            if (slotmachineState.NextSubSpin != null && slotmachineState.NextSubSpin.Type == SpinResultType.Respin)
            {
                LLogger.Current.DebugFormat("OnSubSpinEnded {0}", "Re-spin" + Environment.NewLine + "in progress");
            }
            else if (slotmachineState.NextSubSpin != null && slotmachineState.NextSubSpin.Type == SpinResultType.SpinTillLose)
            {
                LLogger.Current.DebugFormat("OnSubSpinEnded {0}", "Spin till you lose" + Environment.NewLine + "in progress");
            }
            else if (slotmachineState.NextSubSpin != null && slotmachineState.NextSubSpin.Type == SpinResultType.MysteriousRespin)
            {
                LLogger.Current.DebugFormat("OnSubSpinEnded {0}", "Mysterious respin" + Environment.NewLine + "in progress");
            }
            else if (slotmachineState.FreeSpinsCountProgress > 0)
            {
                string text = string.Empty;
                // A multiplier of 0 leaves the suffix empty, so the line reads "5 Free Spins
                // remaining " with nothing after it; a multiplier of 2 gives "5 Free Spins
                // remaining multiplier X2".
                if (slotmachineState.SpinResult.Multiplier != 0)
                {
                    text = string.Format("multiplier X{0}", slotmachineState.SpinResult.Multiplier);
                }
                LLogger.Current.DebugFormat("OnSubSpinEnded {0}", string.Format("{0} Free Spins remaining {1}", slotmachineState.FreeSpinsCountProgress,
                    text));
            }
            else
            {
                this.SetMessageMachineName();
            }
            // Runs after every branch, so the win amount is logged whichever message was chosen.
            this.OnWinChanged();
        }

        public void OnBetChange()
        {
            LLogger.Current.DebugFormat("OnBetChange {0}", slotmachineController.BetsController.ActiveBet);
        }

        /// <summary>
        /// Returns an already completed task, so a caller awaiting the warning continues right
        /// after the log line; the two warning methods below do the same.
        /// </summary>
        public Task ShowWarningAboutLoverBetLimitHasReached(int minBet)
        {
            LLogger.Current.DebugFormat("ShowWarningAboutLoverBetLimitHasReached minBet {0}", minBet);
            return TaskBuilder.Ready;
        }

        public Task ShowWarningAboutUpperBetLimitHasReached(int maxBet)
        {
            LLogger.Current.DebugFormat("ShowWarningAboutUpperBetLimitHasReached maxBet {0}", maxBet);
            return TaskBuilder.Ready;
        }

        public Task ShowWarningAboutLockedReelsBetChange()
        {
            LLogger.Current.Debug("ShowWarningAboutLockedReelsBetChange");
            return TaskBuilder.Ready;
        }

        public bool OnCheckAbleToMakeSpin(int priceForSpin)
        {
            // Every spin is allowed whatever its price, so this screen performs no balance check.
            return true;
        }

        public void OnSpinGot()
        {

        }

        /// <summary>
        /// The delegate's false is converted to BoolClass, so the completed task always carries a
        /// false result.
        /// </summary>
        public Task<TalreBex.Helpers.BoolClass> OnSpinEnded()
        {
            return TaskBuilder.Ready
                .OkResult<TalreBex.Helpers.BoolClass>(delegate ()
                {
                    return false;
                });
        }

        public void OnDestructor()
        {
            LLogger.Current.Debug("OnDestructor");
        }

        private void SetMessageMachineName()
        {
            List<LobbyConfigItem> lobby = slotmachineController.Lobby;
            // Finds the lobby entry whose alias matches the active machine and numbers it by its
            // one-based position in the lobby list: an entry at index 2 is logged as "Machine #3",
            // followed by a line break and its name.
            LobbyConfigItem lobbyConfigItem = lobby.FindElement((LobbyConfigItem t) => t.Alias == slotmachineController.ActiveSlotmachine.Alias);
            int num = lobby.IndexOf(lobbyConfigItem);
            string name = lobbyConfigItem.Name;
            LLogger.Current.DebugFormat("SetMessageMachineName {0}", string.Format("Machine #{0}{1}{2}", num + 1, Environment.NewLine, name));
        }

        private void Init()
        {
            // Without a controller set through SetUp there is no machine to load from, so the
            // screen stays uninitialised.
            if (slotmachineController == null)
            {
                return;
            }
            // Sounds come from the active machine's bucket; the call is not awaited and a failure
            // only reaches UCatchError, so Init carries on.
            AudioManagerSimple.Instance.InitSounds(new List<string>
            {
                "slot_machine_button_click",
                "spin_1",
                "spin_2",
                "reels_stop",
                "special_feature_announcement",
                "special_feature_spin",
                "small_win",
                "big_win",
                "mega_win",
                "anticipation_mode",
                "high_paying_symbol"
            }, slotmachineController.ActiveSlotmachineBucketMask).UCatchError("[AudioManagerSimple] Init");
            SlotUIManager.Init(slotmachineController, this, () => 1000, () => 10);
            OnBetChange();
            // The true argument includes inactive children, so images on hidden objects are also
            // switched to the active machine's bucket and refreshed.
            BucketImage[] componentsInChildren = GetComponentsInChildren<BucketImage>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].BucketName = slotmachineController.ActiveSlotmachineBucketMask;
                componentsInChildren[i].UpdateImage();
            }
            SetMessageMachineName();
        }

        /// <summary>
        /// Only stores the controller; the work that needs it happens in Init when the screen is
        /// shown, so SetUp must come before PushScreen.
        /// </summary>
        public void SetUp(SlotmachineController slotmachineController)
        {
            this.slotmachineController = slotmachineController;
        }

        public void OnBetMinusButtonClick()
        {
            LLogger.Current.Debug("[SlotScreen] OnBetMinusButtonClick");
            SlotUIManager.BetMinusAction();
        }

        public void OnBetPlusButtonClick()
        {
            LLogger.Current.Debug("[SlotScreen] OnBetPlusButtonClick");
            SlotUIManager.BetPlusAction();
        }

        public void OnBetMaxButtonClick()
        {
            LLogger.Current.Debug("[SlotScreen] OnBetMaxButtonClick");
            SlotUIManager.BetMaxAction();
        }

        public void OnSpinButtonClick()
        {
            LLogger.Current.Debug("[SlotScreen] OnSpinButtonClick");
            SlotUIManager.SpinStopAction();
        }

        public void OnBackToLobbyClick()
        {
            // The controller is switched to the lobby before the lobby screen is fetched and bound
            // to the same controller.
            slotmachineController.GoLobby();
            var screen = ScreensContainer.Get<LobbyScreenTest>("LobbyScreen");
            screen.SetUp(slotmachineController);
            ScreensContainer.Instance.PushScreen(screen);
        }
    }
}
