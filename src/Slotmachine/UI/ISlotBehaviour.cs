/*
 * Callbacks a slot controller makes into its view: change notifications, bet-limit warnings
 * returned as awaitable tasks, and spin checks and results.
 */
using TalreBex.Helpers;
using System;
using System.Threading.Tasks;

namespace Slotmachine.UI
{
    public interface ISlotBehaviour
    {
        #region Events
        void OnWinChanged();
        void OnSubSpinEnded();
        void OnBetChange();
        #endregion
        #region Warning messageers
        Task ShowWarningAboutLoverBetLimitHasReached(Int32 minBet);
        Task ShowWarningAboutUpperBetLimitHasReached(Int32 maxBet);
        Task ShowWarningAboutLockedReelsBetChange();
        #endregion

        #region Controller API
        /// <summary>
        /// Returns whether a spin costing priceForSpin may start.
        /// </summary>
        Boolean OnCheckAbleToMakeSpin(int priceForSpin);
        void OnSpinGot();
        /// <summary>
        /// Asynchronous, with the result wrapped in a BoolClass rather than a plain bool.
        /// </summary>
        Task<BoolClass> OnSpinEnded();
        /// <summary>
        /// Destructor.
        /// </summary>
        void OnDestructor();
        #endregion
    }
}
