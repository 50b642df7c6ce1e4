/*
 * A reward item for bonus spots that adds nothing to RewardItem.
 */
namespace Context.BonusSpots
{
    public class SpotRewardItem : RewardItem
    {
        
    }
}
