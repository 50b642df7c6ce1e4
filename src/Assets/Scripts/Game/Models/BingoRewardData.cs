/*
 * Plain data for a bingo reward: one reward item plus a payout list per finishing place, each
 * payout listing treasure chest types with their reward items. TreasureReward sits in the global
 * Bingo namespace, hence the global:: qualifiers.
 */
using Assets.Scripts.Game.ApiModels.Data;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Models {
    public class BingoRewardData
    {
        public BingoRewardData()
        {
        }

        public RewardItem Reward { get; set; }
        public List<PayoutReward> PayoutRewards { get; set; }
    }
    public class PayoutReward
    {
        public PayoutReward() {
        }

        public int Place { get; set; }
        public List<global::Bingo.TreasureReward> TreasureChests { get; set; }
    }
}

namespace Bingo {
    public class TreasureReward
    {
        public TreasureReward()
        {
        }

        public string TreasureChestType{ get; set; }
        public List<global::Bingo.BingoTreasureChestRewardItem> Rewards { get; set; }
    }
}
