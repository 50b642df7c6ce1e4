/*
 * Shows one booster icon per entry of Keys, each with its icon, background sprite and count. Keys,
 * icons, backs and Values are parallel arrays read by the same index. SetBalance and AddBalance
 * fill Values from a key-to-count dictionary and then pass the key count to the base class's
 * SetCount. The CreateOutput and UpdateElement overrides build or refresh each icon from those
 * arrays.
 */
#region

using System.Collections.Generic;
using Assets.Scripts.Game.Bingo.Boosters;
using Assets.Scripts.UI.Shop.Panels.Items;
using TalreBex;
using TalreBex.UI;
using UnityEngine;

#endregion

namespace Assets.Scripts.UI.Components {
    public class BoosterBalanceWidget : HorizontalSync<BoosterIcon> {
        /// <summary>
        /// The order sets each booster's index into icons, backs and Values.
        /// </summary>
        public static string[] Keys = new string[] {
            "free_spot_booster",
            "golden_bag_booster",
            "extra_coins_booster",
            "double_free_spot_booster",
            "double_xp_booster",
            "instant_booster",
            "collection_booster",
            "anti_cooldown_booster"
        };

        [SerializeField]
        BoosterIcon prefab;
        [SerializeField]
        Sprite[] icons;
        [SerializeField]
        Sprite[] backs;
        [SerializeField]
        public int[] Values;

        protected override BoosterIcon CreateOutput(int index) {
            var item = Instantiate(prefab);
            item.name = BoostersKeys.Keys[index];
            // Parented without keeping its world position, so the icon takes its local layout
            // under this widget.
            item.transform.SetParent(transform, false);
            item.Init(BoostersKeys.Keys[index], icons[index], backs[index]);
            // A count is set only when Values has an entry at this index.
            if(Values != null && Values.Length > index) {
                item.SetValue(Values[index]);
            }
            return item;
        }

        protected override BoosterIcon FindElement(Transform transform, int index) {
            return transform.GetComponent<BoosterIcon>();
        }

        protected override void OnDeleteElement(BoosterIcon output, int index) { }

        protected override void UpdateElement(BoosterIcon output, int index) {
            // If any of the three arrays is too short for this index, this logs which ones and
            // leaves the icon unchanged.
            if(index > BoostersKeys.Keys.Length - 1
                || index > icons.Length - 1
                || index > backs.Length - 1) {
                var log = string.Empty;
                if (index > BoostersKeys.Keys.Length - 1)
                {
                    log += "index = " + index + " " + "BoostersKeys.Keys.Length - 1 = " + (BoostersKeys.Keys.Length - 1);
                }

                if (index > icons.Length - 1)
                {
                    log += "index = " + index + " " + "icons.Length - 1  = " + (icons.Length - 1);
                }

                if (index > backs.Length - 1)
                {
                    log += "index = " + index + " " + "backs.Length - 1  = " + (backs.Length - 1);
                }

                TeldaRen.LLogger.Current.Error("[Booster balance] index out of range. " + log);

                return;
            }

            output.Init(BoostersKeys.Keys[index], icons[index], backs[index]);
            if(Values != null && Values.Length > index) {
                output.SetValue(Values[index]);
            }
        }

        #region API
        public void SetBalance(Dictionary<string, int> value) {
            // Starts from all zeros, so boosters missing from the dictionary, or a null
            // dictionary, show 0.
            Values = new int[Keys.Length];
            if(value != null) {
                for(var i = 0; i < Keys.Length; i++) {
                    if(value.ContainsKey(Keys[i])) {
                        Values[i] += value[Keys[i]];
                    }
                }
            }
            SetCount(Keys.Length);
        }

        public void AddBalance(Dictionary<string, int> value) {
            // Adds onto the current counts: Values[0] of 2 plus {free_spot_booster: 3} gives 5;
            // Values must already hold an entry for each key.
            if(value != null) {
                for(var i = 0; i < Keys.Length; i++) {
                    if(value.ContainsKey(Keys[i])) {
                        Values[i] += value[Keys[i]];
                    }
                }
            }
            SetCount(Keys.Length);
        }
        #endregion
    }
}
