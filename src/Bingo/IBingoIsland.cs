/*
 * Lets callers read an island's rounds, active round, rooms manager and context, and drive it by
 * time through Update and Quit.
 */
using System.Collections.ObjectModel;
using Bingo; 
using Assets.Scripts.Game.ApiModels.Data;


namespace Bingo
{
  
    public interface IBingoIsland
    {
        bool IsActive { get; }
        ReadOnlyCollection<BingoRound> BingoRounds { get; }
        BingoRound ActiveBingoRound { get; }
        BingoRoomsManager BingoRoomsManager { get; }
        void Quit( long time );
        void Update( long time );
        IBingoContext BingoContext { get; }
    }
}
