using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Models;
using Bingo;
using TalreBex.Helpers;
using UnityEngine;

namespace Assets.Scripts.UI.BingoRoundResult
{
    /// <summary>
    /// The round's treasure chests, one widget each in payout order: they appear, open one by one
    /// or all at once, and their rewards are collected. Chests beyond the widgets are not shown.
    /// </summary>
    public class BingoRoundResultChestsAnimation : MonoBehaviour
    {
        [SerializeField] private TreasureChestWidget[] chests;

        private int chestsCount;
        private int openedCount;
        private int collectedCount;

        /// <summary>
        /// True once every chest shown has been opened and collected.
        /// </summary>
        public bool IsReadyToClose
        {
            get { return collectedCount >= chestsCount; }
        }

        public void SetStartPosition(List<PayoutReward> payoutRewards)
        {
            var treasures = new List<TreasureReward>();
            foreach (var payout in payoutRewards)
            {
                if (payout.TreasureChests != null)
                {
                    treasures.AddRange(payout.TreasureChests);
                }
            }

            chestsCount = System.Math.Min(treasures.Count, chests.Length);
            openedCount = 0;
            collectedCount = 0;
            for (var i = 0; i < chests.Length; i++)
            {
                chests[i].gameObject.SetActive(false);
                if (i < chestsCount)
                {
                    chests[i].ResetRewards();
                    chests[i].SetData(treasures[i].TreasureChestType, treasures[i].Rewards.CastList<IRewardItemDynamic>());
                }
            }
        }

        public void Animate(List<PayoutReward> payoutRewards)
        {
            for (var i = 0; i < chestsCount; i++)
            {
                chests[i].gameObject.SetActive(true);
                chests[i].Play();
            }
        }

        /// <summary>
        /// Opens the next closed chest, or every closed chest when all is set.
        /// </summary>
        public void RunOpenAnimation(bool all)
        {
            do
            {
                if (openedCount >= chestsCount)
                {
                    return;
                }
                StartCoroutine(chests[openedCount++].AnimateRewardsShow());
            } while (all);
        }

        public void RunOpenAllnimation()
        {
            RunOpenAnimation(true);
        }

        /// <summary>
        /// Collects the opened chests one after another.
        /// </summary>
        public IEnumerator Collect()
        {
            while (collectedCount < openedCount)
            {
                yield return chests[collectedCount++].AnimateRewardsCollect();
            }
        }
    }
}
