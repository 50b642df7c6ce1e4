/*
 * Builds one chest link per input under this object and opens the links on request. InitElements
 * destroys any earlier links, then creates a link for each input from the first settings entry
 * with the same chest type and passes all reward settings along. Open opens the first active link
 * that is not yet open. OpenAll opens every such link. Both log under the "chest" tag when some
 * link is left unopened.
 */
using TalreBex.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class TreasureChestLinks : MonoBehaviour
    {
        [SerializeField]
        private TreasureChestLink prefab;

        [SerializeField]
        private TreasureChestLinkSettings[] settings;

        [SerializeField]
        private TreasureChestLinkRewardSettings[] rewardSettings;

        /// <summary>
        /// Can hold nulls for inputs that failed to build, so list position i still matches
        /// inputs[i]; Open and OpenAll skip null entries.
        /// </summary>
        private List<TreasureChestLink> treasureChestLinks = new List<TreasureChestLink>();

        public TreasureChestInput[] inputs;

        public void InitElements(TreasureChestInput[] inputs)
        {
            this.inputs = inputs;
            // DestroyImmediate removes the old links at once, so they are no longer under this
            // transform when the new links are parented.
            if (treasureChestLinks.Count > 0)
            {
                foreach (var el in treasureChestLinks)
                {
                    if (el != null)
                        DestroyImmediate(el.gameObject);
                }
            }
            treasureChestLinks.Clear();
            for(int i =0;i<inputs.Length;i++)
            {
                treasureChestLinks.Add(CreateTreasureChestLink(i));
            }
        }

        private TreasureChestLink CreateTreasureChestLink(int index)
        {
            var input = inputs.GetByIndex(index);
            if (input == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("inputs not valid. index {0}", index);
                return null;
            }
            var setting = settings.GetFirstByMatch(el => el != null && el.TreasureChestType == input.TreasureChestType);
            if (setting == null)
            {
                TeldaRen.LLogger.Current.DebugFormat("settings or inputs not valid. index {0}. cant find setting for input", index);
                return null;
            }
            var output = GameObject.Instantiate(prefab);
            
            output.transform.SetParent(transform, false);
            output.name = string.Format("{0}_{1}", index, setting.TreasureChestType);
            // Init has to run before SetData, because SetData builds reward items that look up the
            // reward settings that Init hands to the link.
            output.Init(setting, rewardSettings);
            output.SetData(input);
            return output;
        }

        public void Open()
        {
            var opened = false;
            foreach (var el in treasureChestLinks)
            {
                // activeSelf checks only the link's own active flag, not whether its parents are
                // active.
                if (el != null && el.gameObject.activeSelf && !el.IsOpened)
                {
                    el.OpenChest();
                    opened = true;
                    break;
                }
            }
            if (!opened)
                TeldaRen.LLogger.Current.DebugTag("chest", "Small chest not opened");
        }

        public void OpenAll()
        {
            // all counts every entry, nulls included, while opened counts only the links opened in
            // this call. With three links of which one was already open, all ends at 3 and opened
            // at 2, so the final log fires.
            var all = 0;
            var opened = 0;
            foreach (var el in treasureChestLinks)
            {
                if (el != null && el.gameObject.activeSelf && !el.IsOpened)
                {
                    el.OpenChest();
                    opened++;
                }
                else
                {
                    // The counts in this message are the totals so far, before the null entry
                    // itself is counted.
                    if (el == null)
                        TeldaRen.LLogger.Current.DebugTag("chest", "Small chest is NULL (total: " + all + "; opened: " + opened + " )");
                }
                all++;
            }
            if (opened != all)
                TeldaRen.LLogger.Current.DebugTag("chest", "Small chest not opened (total: " + all + "; opened: " + opened + " )");
        }
    }
}
