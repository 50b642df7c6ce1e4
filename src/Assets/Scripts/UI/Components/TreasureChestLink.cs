/*
 * Shows one chest with a closed image, an opened image and a list of its reward items that fades
 * in when the chest opens. Init comes first: it stores the chest type as the key, applies both
 * sprites at native size, offsets the opened image and hands the reward settings to the reward
 * list. SetData then filters the rewards, feeds them to the list and hides the list by setting its
 * canvas group alpha to 0. SetData builds items that are matched against the settings Init
 * supplied. OpenChest swaps the images, activates the list, fades it in and marks the chest
 * opened.
 */
using DG.Tweening;
using TalreBex.Helpers;
using TalreBex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class TreasureChestLink : MonoBehaviour
    {
        [SerializeField]
        private Image treasureClosed;

        [SerializeField]
        private Image treasureOpened;

        [SerializeField]
        private TreasureChestLinkRewardItems treasureChestLinkRewardItems;

        [SerializeField]
        private TreasureChestInput input;

        [SerializeField]
        private RectTransform treasureChestRewardsRt;

        [SerializeField]
        private CanvasGroup treasureChestRewardsCg;

        /// <summary>
        /// Only OpenChest sets this, and nothing here resets it; TreasureChestLinks reads it
        /// through IsOpened so that Open and OpenAll skip chests that are already open.
        /// </summary>
        private bool isOpened;

        private string key;

        public bool IsOpened => isOpened;
        public void Init (TreasureChestLinkSettings settings, TreasureChestLinkRewardSettings[] rewardSettings)
        {
            key = settings.TreasureChestType;
            treasureClosed.sprite = settings.TreasureChestClosed;
            treasureOpened.sprite = settings.TreasureChestOpened;
            treasureClosed.SetNativeSize();
            treasureOpened.SetNativeSize();
            treasureOpened.rectTransform.localPosition = new Vector3(settings.TreasureChestOpenedOffsetX, settings.TreasureChestOpenedOffsetY, 0);
            treasureChestLinkRewardItems.Settings = rewardSettings;
        }

        public void SetData(TreasureChestInput input)
        {
            var items = new List<TreasureChestRewardItemInput>();
            foreach (var el in input.Rewards)
            {
                // A reward is dropped when its type contains "collection_" anywhere, unless it is
                // exactly "collection_booster"; for example "collection_card" is skipped, while
                // "collection_booster" and "coins" are kept.
                if (el.RewardType.Contains("collection_")&&(el.RewardType != "collection_booster"))
                {
                    continue;
                }
                else
                {
                    items.Add(el);
                }
            }
            // A new input object holds the filtered rewards, so the caller's Rewards array is left
            // as it was; ToArray never yields null, so count is just the filtered length, 0 when
            // nothing survives.
            var resultInput = new TreasureChestInput();
            resultInput.TreasureChestType = input.TreasureChestType;
            resultInput.Rewards = items.ToArray();
            var count = resultInput.Rewards == null ? 0 : resultInput.Rewards.Length;
            treasureChestLinkRewardItems.Inputs = resultInput.Rewards;
            treasureChestLinkRewardItems.SetCount(count);
            this.input = resultInput;
            // When no canvas group is wired, one is added on the list object; its alpha of 1 is
            // overwritten with 0 just below.
            if (treasureChestRewardsCg == null)
            {
                treasureChestRewardsCg = treasureChestLinkRewardItems.gameObject.AddComponent<CanvasGroup>();
                treasureChestRewardsCg.alpha = 1.0f;
                treasureChestRewardsCg.blocksRaycasts = true;
                treasureChestRewardsCg.interactable = true;
            }
            treasureChestRewardsCg.alpha = 0f;
        }

        public void OpenChest()
        {
            treasureClosed.gameObject.SetActive(false);
            treasureOpened.gameObject.SetActive(true);
            treasureChestLinkRewardItems.gameObject.SetActive(true);
            // The fade runs over one second from the alpha of 0 set in SetData, while isOpened
            // becomes true at once rather than when the fade ends.
            treasureChestRewardsCg.DOFade(1f, 1.0f);
            isOpened = true;
        }
    }
}
