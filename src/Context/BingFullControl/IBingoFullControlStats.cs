/*
 * Exposes a settable list of BingoFullControlStatItem entries.
 */
using System.Collections.Generic;

namespace Context.BingFullControl
{
    public interface IBingoFullControlStats
    {
        List <BingoFullControlStatItem> BingoFullControl { get; set; }
    }
}
