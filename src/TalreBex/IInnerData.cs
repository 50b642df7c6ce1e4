/*
 * Versioned, aliased data holding a list of resource items.
 */
using System.Collections.Generic;

namespace TalreBex
{
    public interface IInnerData
    {
        int Version { get; }
        string Alias { get; }
        List<ResourceItemData> Resources { get; }
    }
}
