/*
 * Result popup shown after a bingo round. SetData checks the reward and records achievements. It
 * applies the round and chest rewards to the player, resets every animation widget, and starts a
 * coroutine that reveals XP, coins, bingo credits, boosters, collections and chests in turn. Once
 * that stage is reached, the close button appears and an upward swipe closes the popup. The chest
 * buttons forward to the chests animation, which decides when the popup may close.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Assets.Scripts.Game.Models;
using Assets.Scripts.UI.BingoRoundResult;
using Assets.Scripts.UI.Sound;

using Bingo;

using Context;
using Context.Collections;

using DG.Tweening;

using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class GameResultPopup : BasePopup
    {
        /// <summary>
        /// Full-screen layer faded in before the chests tab; SetData hides it so each result starts
        /// without it.
        /// </summary>
        [SerializeField]
        private Image bgOnTopOfAll;

        [Header("Reward")]
        [SerializeField]
        private RectTransform scrollPanelRT;
        [SerializeField]
        private WoodenPanel woodenPanel;
        [SerializeField]
        private Button closeButton;

        [Header("TreasureChestWidget")]
        [SerializeField]
        private GameObject treasureChestsTab;

        [Header("Animations")]
        [SerializeField]
        private BingoRoundResultXpAnimation xpAnimation;
        [SerializeField]
        private BingoRoundResultCoinsAnimation coinsAnimation;
        [SerializeField]
        private BingoRoundResultBingoCeditsAnimation bingoCeditsAnimation;
        [SerializeField]
        private BingoRoundResultBoostersAnimation boostersAnimation;
        [SerializeField]
        private BingoRoundResultChestsAnimation chestsAnimation;

        private BingoRewardData rewardData;
        /// <summary>
        /// SetData resets this to false right before its check, so the rewards are applied during
        /// that call.
        /// </summary>
        private bool existCollectionInChest = false;

        /// <summary>
        /// Touch start, touch end and their difference, kept between frames so a swipe can span
        /// several Update calls.
        /// </summary>
        private Vector2 firstPressPos = Vector2.zero;
        private Vector2 secondPressPos = Vector2.zero;
        private Vector2 currentSwipe = Vector2.zero;

        /// <summary>
        /// Only the first touch is examined each frame.
        /// </summary>
        public void Update()
        {
            
            if (Input.touches.Length > 0)
            {
                Touch t = Input.GetTouch(0);
                DetectSwipe(t);
            }
        }
        /// <summary>
        /// Throws if the data or its Reward is null, which later code relies on when it reads
        /// Reward without checks.
        /// </summary>
        public void SetData(BingoRewardData data, List<CollectionsSpawnProbabilityData> collections, bool isDoubleXpUsed = false)
        {
            existCollectionInChest = false;

            this.rewardData = data;
            if (this.rewardData == null || this.rewardData.Reward == null)
            {
                throw new Exception("'rewardData' or 'rewardData.Reward' is null");
            }

            
            // A round with exactly four payout entries adds one step to the four-bingos
            // achievement.
            if (data.PayoutRewards.Count == 4)
            {
                GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoWin4BingosInOneRoundXTimes);
            }

            // Each chest in each payout adds one step to the achievement keyed by that chest's
            // type.
            foreach (var rew in data.PayoutRewards)
            {
                foreach (var treasure in rew.TreasureChests)
                {
                    GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.ExplorationWinXTreasureChestByTypeAlias, treasure.TreasureChestType);
                }
            }

           
            // Runs before the rewards are applied, so the booster widget starts from the balance
            // held before this round's boosters.
            boostersAnimation.SetStartPosition(GameLogic.Instance.PlayerStorage.BoosterBalance);
            woodenPanel.SetReward(rewardData.Reward.Collections, collections);

            
            if (!existCollectionInChest)
            {
                ApplyAllRewardsToPlayer(data);
            }

            
            bgOnTopOfAll.gameObject.SetActive(false);
            woodenPanel.SetStartPosition();
            treasureChestsTab.SetActive(false);
            // Puts the scroll panel at y = 47, the same height the boosters step later animates it
            // to.
            scrollPanelRT.anchoredPosition = new Vector2(0, 47);
            xpAnimation.SetStartPosition(isDoubleXpUsed);
            coinsAnimation.SetStartPosition();
            bingoCeditsAnimation.SetStartPosition();
            chestsAnimation.SetStartPosition(rewardData.PayoutRewards);

            StartCoroutine(AnimationController());
        }

        /// <summary>
        /// Returns true as soon as any payout has a non-null chest list, even an empty one, without
        /// looking inside the chests; a null or empty payout list gives false.
        /// </summary>
        public bool IsExistCollectionInChest(List<PayoutReward> payoutRewards)
        {
            bool result = false;
            if (payoutRewards != null)
            {
                for (int i = 0; i < payoutRewards.Count; i++)
                {
                    PayoutReward payoutReward = payoutRewards[i];
                    if (payoutReward.TreasureChests != null)
                    {
                        return true;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Hides the close button, then awaits each stage in order. The chest stage is started but
        /// not awaited, so the close button returns while the chests are still fading in.
        /// </summary>
        private IEnumerator AnimationController()
        {
            closeButton.gameObject.SetActive(false);
            closeButton.interactable = false;

            yield return xpAnimation.Animate(rewardData.Reward.Experience);
            yield return coinsAnimation.Animate(rewardData.Reward.Coins);
            yield return bingoCeditsAnimation.Animate(rewardData.Reward.BingoCredits);

            bool isNeedAnimateBoosters = rewardData.Reward != null && rewardData.Reward.Boosters != null &&
                                         rewardData.Reward.Boosters.Count > 0;
            if (isNeedAnimateBoosters)
            {
                // Shows the boosters tab, slides the panel back to y = 47, plays the boosters,
                // holds for 2 seconds, then hides all tabs before the collections step.
                yield return woodenPanel.ShowBoostersTab().WaitForCompletion();
                yield return DOTween.Sequence()
                    .Append(scrollPanelRT.DOAnchorPosY(47, 0.5f))
                    .WaitForCompletion();
                yield return boostersAnimation.Animate(rewardData.Reward.Boosters);
                yield return new WaitForSeconds(2f);
                yield return woodenPanel.HideAllTabs().WaitForCompletion();
            }

            // && binds tighter than ||, so this reads as a non-empty Collections list, or else any
            // payout carrying a chest list.
            bool isExistCollectionReward = rewardData.Reward.Collections != null &&
                                           rewardData.Reward.Collections.Count > 0 ||
                                           IsExistCollectionInChest(rewardData.PayoutRewards);
            if (isExistCollectionReward)
            {
                yield return woodenPanel.ShowCollectionsTab().WaitForCompletion();
            }

            bool isExistChestRewards = rewardData.PayoutRewards != null && rewardData.PayoutRewards.Count > 0;
            if (isExistChestRewards)
            {
                // Alpha starts at 0 so the layer can fade to opaque over 1 s while the panel and
                // wooden panel slide down over 0.5 s. When the fade completes, it plays the sound,
                // shows the tab and starts the chests.
                bgOnTopOfAll.color = new Color(1f, 1f, 1f, 0f);
                bgOnTopOfAll.gameObject.SetActive(true);
                scrollPanelRT.DOAnchorPosY(-28, 0.5f);
                woodenPanel.GetComponent<RectTransform>().DOAnchorPosY(-748, 0.5f);
                bgOnTopOfAll.DOFade(1, 1f).OnComplete(() =>
                {
                    PlaySoundResultPanel2Open();
                    treasureChestsTab.SetActive(true);
                    chestsAnimation.Animate(rewardData.PayoutRewards);
                });
            }

            closeButton.gameObject.SetActive(true);
            closeButton.interactable = true;
        }

        /// <summary>
        /// Builds fixed sample data: one payout at place 2 with a wooden chest (100 coins, 3 of
        /// collection_el_1), and a round reward of 102 XP, 101 coins, 100 credits, four booster
        /// kinds and one rare collection item.
        /// </summary>
        private BingoRewardData FakeData()
        {
            return new BingoRewardData()
            {
                PayoutRewards = new List<PayoutReward>()
                {
                    new PayoutReward()
                    {
                        Place = 2,
                        TreasureChests = new List<TreasureReward>()
                        {
                            new TreasureReward()
                            {
                                TreasureChestType = "wooden",
                                Rewards = new List<BingoTreasureChestRewardItem>()
                                    {
                                        new BingoTreasureChestRewardItem()
                                        {
                                            type = "coins",
                                            value = 100
                                        },
                                        new BingoTreasureChestRewardItem()
                                        {
                                            type = "collection_el_1",
                                            value = 3
                                        }
                                    }
                            }
                        }
                    }
                },
                Reward = new RewardItem()
                {
                    Experience = 102,
                    Coins = 101,
                    BingoCredits = 100,
                    Boosters = new Dictionary<string, int>()
                    {
                        { "collection_booster", 2 },
                        { "double_free_spot_booster", 1 },
                        { "extra_coins_booster", 3 },
                        { "double_xp_booster", 3 }
                    },
                    Collections = new List<CollectionUserType>()
                    {
                        new CollectionUserType()
                        {
                            Id = "collection_el_1",
                            Count = 1,
                            Quality = "rare"
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Six sample collection entries, all "rare" with probability 1.0.
        /// </summary>
        private List<CollectionsSpawnProbabilityData> FaleCollectionSet()
        {
            return new List<CollectionsSpawnProbabilityData>()
            {
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_1",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_2",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_3",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_4",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_5",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
                new CollectionsSpawnProbabilityData()
                {
                    collection_name = "collection_el_6",
                    collection_quality = "rare",
                    description = "desc",
                    probability = 1.0

                },
            };
        }

        public void OnOpenButtonPress()
        {
            chestsAnimation.RunOpenAnimation(false);
        }

        public void OnOpenAllButtonPress()
        {
            chestsAnimation.RunOpenAllnimation();
        }

        public void OnCollectButtonPress()
        {
            StartCoroutine(Collect());
        }

        /// <summary>
        /// Waits for the chests collect coroutine and closes only if the chests animation reports
        /// it is ready; otherwise the popup stays open for more collecting.
        /// </summary>
        private IEnumerator Collect()
        {
            yield return chestsAnimation.Collect();
            if (chestsAnimation.IsReadyToClose)
            {
                OnOkButtonPress();
            }
        }

        /// <summary>
        /// Applies the round reward, then turns each chest's reward list into a reward item and
        /// applies that too. Every positive credit amount feeds the earn-credits achievement, and
        /// each reward is tracked as "roundReward" or "treasureChest". Chests that are null or have
        /// no rewards are skipped.
        /// </summary>
        private void ApplyAllRewardsToPlayer(BingoRewardData data)
        {
            GameLogic.Instance.PlayerStorage.ApplyReward(data.Reward);

            if (data.Reward != null && data.Reward.BingoCredits > 0)
            {
                GameLogic.Instance.AchievementsController.ApplyAchievementProgress(data.Reward.BingoCredits, AchievementKeys.BingoEarnXBingoCredits);
            }

            EventTrackingManager.Reward(data.Reward, "roundReward");

            if (data.PayoutRewards != null)
            {
                foreach (var elem in data.PayoutRewards)
                {
                    if (elem.TreasureChests != null)
                    {
                        foreach (var chest in elem.TreasureChests)
                        {
                            if (chest != null && chest.Rewards != null && chest.Rewards.Count > 0)
                            {
                                RewardItem chestReward = ContextLogic.GetRewardItemFromTreasureChest(chest.Rewards);
                                GameLogic.Instance.PlayerStorage.ApplyReward(chestReward);
                                if (chestReward != null && chestReward.BingoCredits > 0)
                                {
                                    GameLogic.Instance.AchievementsController.ApplyAchievementProgress(chestReward.BingoCredits, AchievementKeys.BingoEarnXBingoCredits);
                                }

                                EventTrackingManager.Reward(chestReward, "treasureChest");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unity screen y grows upward, so y &gt; 0 after normalising means an upward swipe, and
        /// |x| &lt; 0.5 keeps it within 30 degrees of vertical.
        /// </summary>
        void DetectSwipe(Touch t)
        {

            if (t.phase == TouchPhase.Began)
            {
                firstPressPos = new Vector2(t.position.x, t.position.y);
            }
            if (t.phase == TouchPhase.Ended)
            {
                secondPressPos = new Vector2(t.position.x, t.position.y);
                currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                float swipeTotalDelta = 0.1f;
                
                // Length is relative to screen height; on a 1920-pixel-tall screen the swipe must
                // exceed 192 pixels to pass the 0.1 threshold.
                float swipeDelta = currentSwipe.magnitude / Screen.height;

                currentSwipe.Normalize();

                if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                {
                    bool fireSwapDepth = swipeTotalDelta < swipeDelta;
                    // Swipe-to-close works only once the close button is active, meaning the
                    // reveal sequence has reached its end.
                    if (closeButton.gameObject.activeSelf && fireSwapDepth)
                    {
                        OnCloseButtonPress();
                    }
                }
            }
        }

        /// <summary>
        /// Plays the first open sound before the base showing logic runs.
        /// </summary>
        protected override void OnShowing()
        {
            PlaySoundResultPanel1Open();
            base.OnShowing();
        }

        /// <summary>
        /// The sound key is resolved to a path through the sound manager and played as an effect;
        /// the second open sound below works the same way.
        /// </summary>
        private void PlaySoundResultPanel1Open()
        {
            string key = "ResultPanel.1Open";
            string path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private void PlaySoundResultPanel2Open()
        {
            string key = "ResultPanel.2Open";
            string path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}
