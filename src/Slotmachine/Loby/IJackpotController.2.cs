using TalreBex;

namespace Slotmachine.Loby
{
    /// <summary>
    /// Exposes only the timer; no jackpot amount is part of this contract.
    /// </summary>
    public interface IJackpotController
    {
        ITimer Timer { get; }
    }
}
