/*
 * Base reward entry whose Collect completes immediately with True, and subclasses can override
 * Collect.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Helpers;

namespace Assets.Scripts.Game {
    public class CollectItem {
        public RewardItem Reward { get; set; }

        public virtual Task<BoolClass> Collect() {
            return Task.FromResult(BoolClass.True);
        }
    }
}
