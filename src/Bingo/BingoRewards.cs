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

    /// <summary>
    /// One round's settings drawn by the context when the round starts. CardsCount counts the
    /// other players' cards; CardResults holds one outcome per player card, in card order.
    /// </summary>
    public class BingoRoundConfigProvider
    {
        public int BingoLastWinBall { get; set; }
        public int CallsIntervalMilliseconds { get; set; }
        public int CardsCount { get; set; }
        public bool IsFullControllEnabled { get; set; }
        public int PlayerCardCount { get; set; }
        public int TotalBingosWinLimit { get; set; }
        public List<BingoCardRestrictionWin> CardResults { get; set; }
    }

    /// <summary>
    /// The outcome drawn for one player card. Places are 1-based; position_with_booster is the place
    /// reached when win_booster_name is used, and lose_miss_cells_count the cells a losing card
    /// leaves uncalled by the round's last win ball.
    /// </summary>
    public class BingoCardRestrictionWin
    {
        public string win_booster_name { get; set; }
        public bool is_win_with_booster { get; set; }
        public bool is_win_without_booster { get; set; }
        public bool is_full_controll_enabled { get; set; }
        public int position { get; set; }
        public int position_with_booster { get; set; }
        public int lose_miss_cells_count { get; set; }
    }

    /// <summary>
    /// What one daub gives: the daub's own items and those of the bonus spot on the cell, if any.
    /// </summary>
    public class BingoDaubReward
    {
        public List<BingoDaubRewardItem> DaubRewards { get; set; }
        public List<BingoSpotRewardItem> SpotsReward { get; set; }
    }

    public class BingoDaubRewardItem : Context.RewardItem, IRewardItemDynamic
    {
    }

    public class BingoSpotRewardItem : Context.BonusSpots.SpotRewardItem, IRewardItemDynamic
    {
    }

    public class BingoBoosterRewardItem : Context.RewardItem, IRewardItemDynamic
    {
    }

    public class BingoTreasureChestRewardItem : Context.TreasureChest.TreasureChestRewardItem, IRewardItemDynamic
    {
    }

    public class BingoBoosterReward
    {
        public string BoosterName { get; set; }
        public List<BingoBoosterRewardItem> Rewards { get; set; }
    }

    public class BingoCardPayoutItem
    {
        public string treasure_chest_type { get; set; }
        public int count { get; set; }
        public int additional_value { get; set; }
    }

    /// <summary>
    /// A winning card's chests: TreasureChestRewardItems[i] holds the contents of
    /// CardPayoutRewards[i].
    /// </summary>
    public class BingoRoundCardReward
    {
        public int Place { get; set; }
        public bool IsFullControl { get; set; }
        public List<BingoCardPayoutItem> CardPayoutRewards { get; set; }
        public List<List<BingoTreasureChestRewardItem>> TreasureChestRewardItems { get; set; }
    }

    /// <summary>
    /// Everything a round gave the player, collected when the player leaves it.
    /// </summary>
    public class BingoRoundReward
    {
        public List<BingoBoosterReward> BoosterReward { get; set; }
        public List<BingoDaubReward> DaubsReward { get; set; }
        public List<BingoRoundCardReward> CardsReward { get; set; }
    }

    /// <summary>
    /// A drawn booster and, per spot it places, whether that spot lands on a cell whose ball comes.
    /// </summary>
    public class BoosterSpawnItem
    {
        public string BoosterName { get; set; }
        public List<bool> IsHits { get; set; }
    }
}
