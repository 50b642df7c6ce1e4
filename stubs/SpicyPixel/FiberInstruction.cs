// Replacement for SpicyPixel.Threading's fiber instructions (the library is not here): what a
// fiber yields runs as a wait of the stand-in engine's frame loop.
using System;
using UnityEngine;

namespace SpicyPixel.Threading
{
    /// <summary>An instruction a fiber yields to its scheduler.</summary>
    public class FiberInstruction : YieldInstruction
    {
        /// <summary>Lets the other fibers run: the fiber goes on at the next frame.</summary>
        public static readonly FiberInstruction YieldToAnyFiber = new FiberInstruction();

        protected FiberInstruction()
        {
        }
    }

    /// <summary>Waits that many seconds of (simulated) game time.</summary>
    public sealed class YieldForSeconds : FiberInstruction
    {
        private readonly float seconds;

        public YieldForSeconds(float seconds)
        {
            this.seconds = seconds;
        }

        internal override Func<bool> Waiter()
        {
            var end = Time.time + seconds;
            return () => Time.time < end;
        }
    }
}
