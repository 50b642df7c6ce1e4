/*
 * Collect entry with no members beyond the inherited reward and Collect.
 */
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Helpers;


namespace Assets.Scripts.Game {
    public class FbJoinBonusCollectItem : CollectItem {

    }
}
