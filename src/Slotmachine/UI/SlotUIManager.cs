using System;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using Slotmachine.Loby;
using Slotmachine.Logic.Models;
using UnityEngine;

namespace Slotmachine.UI
{
    /// <summary>
    /// Drives the slot screen: bets, the spin with its reels and animations, and the state the
    /// screen shows (SlotmahineState). The screen, as ISlotBehaviour, debits the bet, credits the
    /// win and shows warnings. Win amounts are the spin rewards, in bets, times the bet.
    /// </summary>
    public class SlotUIManager : MonoBehaviour
    {
        [SerializeField]
        public ReelsWidget ReelsWidget;

        [SerializeField]
        public SlotBaseAnimation WheelOfFortune;
        [SerializeField]
        public SlotBaseAnimation DealAnimation;
        [SerializeField]
        public SlotBaseAnimation JackpotAnimation;
        [SerializeField]
        public SlotBaseAnimation GoAgain;
        [SerializeField]
        public SlotBaseAnimation BigWinAnimation;
        [SerializeField]
        public SlotBaseAnimation MegaWinAnimation;
        [SerializeField]
        public SlotBaseAnimation SpecialFeatureAnimation;
        [SerializeField]
        public SlotBaseAnimation SpecialFeatureSummaryAnimation;
        [SerializeField]
        public TweenAnimationBehaviour GenericBigWinAnimation;

        [SerializeField]
        private SpinButtonBase spinButton;

        private ISlotBehaviour slotBehaviour;
        private Func<int> balance;
        private Func<int> level;
        /// <summary>
        /// Set from the spin request until the screen's spin-end work has finished, so a press in
        /// between stops the reels or the auto-spin instead of spinning again.
        /// </summary>
        private bool isSpinning;

        public SlotmachineController SlotmachineController { get; private set; }

        public SlotmachineState SlotmahineState { get; private set; }

        /// <summary>
        /// The bet starts at the machine's default for the balance; the reels and every animation
        /// present are initialised for the active machine.
        /// </summary>
        public void Init(SlotmachineController slotmachineController, ISlotBehaviour slotBehaviour, Func<int> balance, Func<int> level)
        {
            SlotmachineController = slotmachineController;
            this.slotBehaviour = slotBehaviour;
            this.balance = balance;
            this.level = level;
            SlotmahineState = new SlotmachineState();
            isSpinning = false;

            SlotmachineController.BetsController.SetDefaultBet(balance());

            ReelsWidget.Init(this);
            ReelsWidget.StateChanged += OnReelsWidgetStateChanged;

            SlotBaseAnimation[] animations = { WheelOfFortune, DealAnimation, JackpotAnimation, GoAgain, BigWinAnimation, MegaWinAnimation, SpecialFeatureAnimation, SpecialFeatureSummaryAnimation };
            foreach (SlotBaseAnimation animation in animations)
            {
                if (animation != null)
                {
                    animation.Init(this);
                }
            }

            if (spinButton != null)
            {
                spinButton.AutoSpinEnabled.AddListener(OnAutoSpinEnabled);
            }
        }

        /// <summary>
        /// May run more than once (on hide and on destroy); only the first call after Init acts.
        /// A spin already running still ends and pays, but no auto-spin follows.
        /// </summary>
        public void Destructor()
        {
            if (slotBehaviour == null)
            {
                return;
            }

            ReelsWidget.StateChanged -= OnReelsWidgetStateChanged;
            if (spinButton != null)
            {
                spinButton.AutoSpinEnabled.RemoveListener(OnAutoSpinEnabled);
            }

            SlotmahineState.IsAutoSpin = false;
            ISlotBehaviour behaviour = slotBehaviour;
            slotBehaviour = null;
            behaviour.OnDestructor();
        }

        public void BetMinusAction()
        {
            BetsControllercs betsController = SlotmachineController.BetsController;
            if (CheckBetChangeAllowed())
            {
                if (!betsController.SetBetLower())
                {
                    slotBehaviour.ShowWarningAboutLoverBetLimitHasReached(betsController.GetMinBet());
                }

                slotBehaviour.OnBetChange();
            }
        }

        public void BetPlusAction()
        {
            BetsControllercs betsController = SlotmachineController.BetsController;
            if (CheckBetChangeAllowed())
            {
                if (!betsController.SetBetHighter())
                {
                    slotBehaviour.ShowWarningAboutUpperBetLimitHasReached(betsController.GetMaxBet());
                }

                slotBehaviour.OnBetChange();
            }
        }

        /// <summary>
        /// Sets the highest allowed bet the balance covers.
        /// </summary>
        public void BetMaxAction()
        {
            if (CheckBetChangeAllowed())
            {
                SlotmachineController.BetsController.SetMaxBet(balance());
                slotBehaviour.OnBetChange();
            }
        }

        /// <summary>
        /// Starts a spin; during one it ends the auto-spin, or else stops the reels early.
        /// </summary>
        public void SpinStopAction()
        {
            if (!isSpinning)
            {
                Spin();
            }
            else if (SlotmahineState.IsAutoSpin)
            {
                SlotmahineState.IsAutoSpin = false;
                SetSpinButtonState(SpinButtonState.Stop);
            }
            else if (ReelsWidget.IsSpinRunning)
            {
                SlotmahineState.IsStopPressed = true;
                ReelsWidget.StopReels();
            }
        }

        /// <summary>
        /// Shows the win paid by the sub-spins up to spinIndex (none for -1), the jackpot included
        /// once a sub-spin up to there has won it.
        /// </summary>
        public void UpdateWinnerPaid(int spinIndex)
        {
            SlotmachineState state = SlotmahineState;
            float reward = 0;
            bool isJackpotPaid = false;
            for (int i = 0; i <= spinIndex; i++)
            {
                reward += state.SpinResult.Spins[i].Reward;
                isJackpotPaid |= state.SpinResult.Spins[i].IsWinJackpot;
            }

            state.WinAmountSubSpinCalculated = (spinIndex >= 0) ? (int)(state.SpinResult.Spins[spinIndex].Reward * state.Bet) : 0;
            state.ClearWinAmountProgress = (int)(reward * state.Bet);
            state.JackpotWinAmountProgress = isJackpotPaid ? state.JackpotWinAmount : 0;
            state.TotalWinAmountProgress = state.ClearWinAmountProgress + state.JackpotWinAmountProgress;
            slotBehaviour.OnWinChanged();
        }

        /// <summary>
        /// Recomputes the spin's win from the sub-spins' rewards, e.g. after the deal changed one.
        /// </summary>
        public void UpdateTotalWinCalculation()
        {
            SlotmachineState state = SlotmahineState;
            float reward = 0;
            foreach (SpinItemResult spin in state.SpinResult.Spins)
            {
                reward += spin.Reward;
            }

            state.RewardMultiplier = reward;
            state.ClearWinAmount = (int)(reward * state.Bet);
            state.TotalWinAmount = state.ClearWinAmount + state.JackpotWinAmount;
        }

        /// <summary>
        /// Bets can't change while the last spin keeps reels locked.
        /// </summary>
        private bool CheckBetChangeAllowed()
        {
            SpinResult lastSpinResult = SlotmahineState.SpinResult;
            if (lastSpinResult != null && lastSpinResult.LockReels.Count > 0)
            {
                slotBehaviour.ShowWarningAboutLockedReelsBetChange();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order: balance check, the spin from the controller, the bet debit (OnSpinGot), the reels
        /// and animations, then OnSpinEnded credits the win; a true result from it (a popup came
        /// up) ends the auto-spin, which otherwise spins again.
        /// </summary>
        private void Spin()
        {
            SlotmachineState state = SlotmahineState;
            int bet = SlotmachineController.BetsController.ActiveBet;
            if (!slotBehaviour.OnCheckAbleToMakeSpin(bet))
            {
                state.IsAutoSpin = false;
                SetSpinButtonState(SpinButtonState.Spin);
                return;
            }

            isSpinning = true;
            state.Bet = bet;
            state.SpinResult = SlotmachineController.MakeSpin(level());
            state.SessionSpinCount++;
            state.IsStopPressed = false;
            state.JackpotWinAmount = 0;
            state.FreeSpinsCountProgress = 0;
            state.NextSubSpin = null;
            UpdateTotalWinCalculation();
            UpdateWinnerPaid(-1);

            ISlotBehaviour behaviour = slotBehaviour;
            behaviour.OnSpinGot();
            if (!state.IsAutoSpin)
            {
                SetSpinButtonState(SpinButtonState.Stop);
            }

            ReelsWidget.SpinTask(state.SpinResult)
                .OkTaskResult(() =>
                {
                    state.WinInARow = (state.TotalWinAmount > 0) ? state.WinInARow + 1 : 0;
                    return behaviour.OnSpinEnded();
                })
                .OkVoid((BoolClass isPopupShown) =>
                {
                    if (isPopupShown)
                    {
                        state.IsAutoSpin = false;
                    }
                })
                .UCatchError("[SlotUIManager] Spin")
                .OkVoid(OnSpinFinished);
        }

        private void OnSpinFinished()
        {
            isSpinning = false;
            if (slotBehaviour == null)
            {
                return;
            }

            if (SlotmahineState.IsAutoSpin)
            {
                Spin();
            }
            else
            {
                SetSpinButtonState(SpinButtonState.Spin);
            }
        }

        /// <summary>
        /// After each sub-spin: what comes next, the free spins left, and the win paid so far.
        /// </summary>
        private void OnReelsWidgetStateChanged(object e)
        {
            SlotmachineState state = SlotmahineState;
            int spinIndex = ReelsWidget.SubSpinDoneCount - 1;
            int spinsCount = state.SpinResult.Spins.Count;

            state.NextSubSpin = (spinIndex + 1 < spinsCount) ? state.SpinResult.Spins[spinIndex + 1] : null;
            state.FreeSpinsCountProgress = 0;
            for (int i = spinIndex + 1; i < spinsCount; i++)
            {
                if (state.SpinResult.Spins[i].Type == SpinResultType.FreeSpin)
                {
                    state.FreeSpinsCountProgress++;
                }
            }

            UpdateWinnerPaid(spinIndex);
            slotBehaviour.OnSubSpinEnded();
        }

        private void OnAutoSpinEnabled()
        {
            SlotmahineState.IsAutoSpin = true;
            if (!isSpinning)
            {
                Spin();
            }
        }

        private void SetSpinButtonState(SpinButtonState state)
        {
            if (spinButton != null)
            {
                spinButton.SetButtonState(state);
            }
        }
    }
}
