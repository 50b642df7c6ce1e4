/*
 * Gives reward item classes a shared read-only type and value.
 */
using Bingo;

namespace Bingo
{
    public interface IRewardItemDynamic
    {
        string type { get; }
        int value { get; }
    }
}
