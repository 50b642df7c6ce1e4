/*
 * Serializable data for the chest link UI: chest and reward settings keyed by type strings, and
 * inputs naming a chest type with its rewards. Inputs are matched to settings by comparing those
 * strings exactly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    [Serializable]
    public class TreasureChestLinkSettings
    {
        public string TreasureChestType;
        public Sprite TreasureChestOpened;
        public Sprite TreasureChestClosed;
        /// <summary>
        /// TreasureChestLink.Init applies these two offsets as the opened image's local position,
        /// with z set to 0.
        /// </summary>
        public float TreasureChestOpenedOffsetX;
        public float TreasureChestOpenedOffsetY;
    }

    [Serializable]
    public class TreasureChestLinkRewardSettings
    {
        public string RewardType;
        public Sprite Icon;
    }

    [Serializable]
    public class TreasureChestInput
    {
        public string TreasureChestType;
        public TreasureChestRewardItemInput[] Rewards;
    }

    [Serializable]
    public class TreasureChestRewardItemInput
    {
        public string RewardType;
        public int Value;
    }
}
