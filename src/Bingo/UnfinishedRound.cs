namespace Bingo
{
    /// <summary>
    /// A round the player left before its end, for rejoining later. Rejoining is not implemented
    /// (BingoRound.ReJoin throws), so BingoRoomsManager never records one.
    /// </summary>
    public class UnfinishedRound
    {
    }
}
