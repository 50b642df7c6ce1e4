/*
 * Keeps a list of reward item views in step with the Inputs array, through the creation, lookup,
 * update and delete hooks it overrides from VerticalSync. Each input is paired with the first
 * Settings entry whose RewardType equals the input's. TreasureChestLink assigns Settings in Init
 * and Inputs in SetData before it calls SetCount. An input that has no matching setting is logged
 * and gets no view.
 */
using TalreBex.Helpers;
using TalreBex.UI;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class TreasureChestLinkRewardItems : VerticalSync<TreasureChestLinkRewardItem>
    {
        [SerializeField]
        private TreasureChestLinkRewardItem prefab;

        public TreasureChestLinkRewardSettings[] Settings;

        public TreasureChestRewardItemInput[] Inputs;

        protected override TreasureChestLinkRewardItem CreateOutput(int index)
        {
            // When no input comes back for this index, nothing is created and null is returned.
            var input = Inputs.GetByIndex(index);
            if (input == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("inputs not valid. index {0}", index);
                return null;
            }
            // Matching is by exact string; null settings entries are skipped, and if two entries
            // share a type, the first one wins.
            var setting = Settings.GetFirstByMatch(el => el != null && el.RewardType == input.RewardType);
            if (setting == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("settings or inputs not valid. index {0}. cant find setting for input", index);
                return null;
            }
            var output = GameObject.Instantiate(prefab);
            // Names look like "0_coins", the index followed by the reward type.
            output.name = string.Format("{0}_{1}", index, setting.RewardType);
            // Passing false keeps the prefab's local layout under the list rather than its world
            // position.
            output.transform.SetParent(transform, false);
            output.Init(setting);
            output.SetData(input);
            return output;
        }

        protected override TreasureChestLinkRewardItem FindElement(Transform transform, int index)
        {
            // The parameter hides the component's own transform, so the lookup runs on the element
            // passed in.
            return transform.GetComponent<TreasureChestLinkRewardItem>();
        }

        protected override void OnDeleteElement(TreasureChestLinkRewardItem output, int index)
        {

        }

        /// <summary>
        /// Runs the same input and setting lookups as CreateOutput on an existing view; if either
        /// lookup fails, the view keeps its previous icon and data.
        /// </summary>
        protected override void UpdateElement(TreasureChestLinkRewardItem output, int index)
        {
            if (output == null)
            {
                return;
            }
            var input = Inputs.GetByIndex(index);
            if (input == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("inputs not valid. index {0}", index);
                return;
            }
            var setting = Settings.GetFirstByMatch(el => el != null && el.RewardType == input.RewardType);
            if (setting == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("settings or inputs not valid. index {0}. cant find setting for input", index);
                return;
            }
            output.Init(setting);
            output.SetData(input);
        }
    }

}
