/*
 * Collect entry that adds a Day number to the inherited reward.
 */
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Helpers;

namespace Assets.Scripts.Game {
    public class DailyBonusCollectItem : CollectItem {

        public int Day { get; set; }

       
    }
}
