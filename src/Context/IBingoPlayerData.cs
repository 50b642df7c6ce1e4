/*
 * Player level, booster counts keyed by name, and removal of a booster by key.
 */
using System.Collections.Generic;

namespace Context
{
    public interface IBingoPlayerData
    {
        int Level { get; }
        Dictionary<string, int> BoosterBalance { get; }
        void RemoveBooster( string key );
    }
}
