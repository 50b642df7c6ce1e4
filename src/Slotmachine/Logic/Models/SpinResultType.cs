/*
 * Labels which kind of spin a result came from, numbered explicitly from 0 to 5.
 */
using System;

namespace Slotmachine.Logic.Models
{
    /// <summary>
    /// Type of spin.
    /// </summary>
    public enum SpinResultType
    {
        Spin = 0,
        FreeSpin = 1,
        Respin = 2,
        SpinTillLose = 3,
        MysteriousRespin = 4,
        GoAgain = 5
    }
}
