/*
 * Versioned, aliased resource list with a flag allowing inner data to load.
 */
using System.Collections.Generic;

namespace TalreBex
{
    public interface ILinkData
    {
        string Alias { get; }
        bool IsAbleToLoadInnerData { get; }
        int Version { get; }
        List<ResourceItemData> Resources { get; }
    }  
}
