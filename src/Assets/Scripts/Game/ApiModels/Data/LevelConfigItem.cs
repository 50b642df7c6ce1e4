/*
 * One level entry from configuration: the level number, its experience value and the reward for
 * it.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class LevelConfigItem
    {
        public LevelConfigItem()
        {
        }

        public int Level
        {
            get; set;
        }

        public int Experience
        {
            get; set;
        }

        public RewardItem Reward
        {
            get; set;
        }
    }
}
