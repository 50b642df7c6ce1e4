using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Newtonsoft.Json;

namespace Bingo
{
    /// <summary>
    /// Column letters in card order; as ints B is 0 and O is 4.
    /// </summary>
    public enum BingoColors
    {
        B,
        I,
        N,
        G,
        O

    }

    /// <summary>
    /// Round timing uses long milliseconds. CardsCountLottery takes a player count, such as the one
    /// PlayersCountLottery returns for the same time.
    /// </summary>
    public interface IBingoContext
    {
        long GetNextRoundStartTimeMilliseconds(long time);
        int PlayersCountLottery(long time);
        int CardsCountLottery(int playersCount);

        BingoRoundConfigProvider GetBingoRoundConfig(int cardsCount, int playerBoughtCardsCount);
        void RoundDiscard();
        bool IsFullControllEnabled { get; }
        List<string> GetBonusSpotSpawn(int cardsCount);
        BingoDaubReward GetBingoDaubReward(List<string> activeAffects, string spotType);
        /// <summary>
        /// removeList and disableList default to null, so either may be omitted; GetBoostersSpawn
        /// takes the same pair.
        /// </summary>
        List<string> GetAvailableBoosters(List<string> removeList = null, List<string> disableList = null);
        BingoRoundCardReward GetWinBingoReward(int place, int cardIndex);
        BoosterSpawnItem GetBoostersSpawn(List<string> removeList = null, List<string> disableList = null);
        List<bool> GetBoosterHits(string boosterName);
        void RemoveBooster(string key);
        
        int DaubsPerBoosterSpawn { get; }
        int CooldownBallCalls { get; }
        int AntiCooldownBallCalls { get; } 
        int BadBingoLimit { get; }
        BingoBoosterReward GetCollectionBingoBoosterUseReward(string boosterName);

        bool IsDaubAlertOn { get; }
        int DaubAlertBallCount { get; }

    }

}
