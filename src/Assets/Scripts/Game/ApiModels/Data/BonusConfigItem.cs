/*
 * Named bonus entry from configuration, holding the RewardItem it grants.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class BonusConfigItem
    {
        public BonusConfigItem()
        {
        }

        public string Name
        {
            get; set;
        }

        public RewardItem Reward
        {
            get; set;
        }
    }
}
