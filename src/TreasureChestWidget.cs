/*
 * Runs a treasure chest popup: chooses the chest animation asset and the appear sound by chest
 * type, fans the rewards out onto an arc above a center point, then collects them. The expected
 * order is SetData, or SetRewardIrems to swap only the rewards, then Play for the idle loop and
 * sound, then the AnimateRewardsShow coroutine to spawn reward widgets and play the open
 * animation, then AnimateRewardsCollect, and finally ResetRewards or FreeDynamicResources.
 * Collection rewards are filtered out except the booster, and maxRewardValue scales each amount's
 * tween time. Loaded animation file paths are gathered in the static KeyList, which all widgets
 * share and which cache cleanup receives.
 */
using Assets.Scripts.UI.Sound;
using Bingo;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF;
using UnitySWF.SWF;

public class TreasureChestWidget : MonoBehaviour
{
    public AnimationPlayer chestAnimation;

    public RewardWidget rewardPrefab;

    public string chestWoodSwfPath;

    public string chestBronzeSwfPath;

    public string chestSilverSwfPath;

    public string chestGoldSwfPath;

    public string chestRainbowSwfPath;

    public RectTransform rewardCircleCenter;

    public RectTransform rewardCircleEdgePoint;

    private List<IRewardItemDynamic> rewards;

    /// <summary>
    /// Largest value among the filtered rewards, used as the divisor for tween times; it stays 0
    /// when there are no rewards or none has a positive value.
    /// </summary>
    private int maxRewardValue;

    private string treasureChestType;

    private Color customTextColor;

    private bool isCustomColor;

    // The interval between reward amount flights.
    public float rewardFlyInterval = 0.3f;

    // Interval of one reward amount to fly to the edge position.
    public float rewardFlyDuration = 0.8f;

    // The length of maximum time when tween reward amount.
    public float rewardAmountMaxTweenTime = 0.7f;

    // The start angle of reward circle.
    [Range(0f, Mathf.PI / 2)]
    public float rewardsStartAngle = Mathf.PI / 5;

    private List<RewardWidget> rewardWidgets = new List<RewardWidget>();

    /// <summary>
    /// Static, so it collects file paths from every widget instance; each path is added only once.
    /// </summary>
    public static List<string> KeyList = new List<string>();

    /// <summary>
    /// Returns one offset from the circle center per reward. Counts from 1 to 4 replace the given
    /// start angle; other counts keep it. The radius is the distance from the center point to the
    /// edge point, and angles are spread evenly from startAngle to PI minus startAngle. With 3
    /// rewards the start is 0.35π and the step is (π − 0.7π) / 2 = 0.15π, which gives angles of
    /// 0.35π, 0.5π and 0.65π; with a radius of 100, the middle one sits at (0, 100).
    /// </summary>
    private static List<Vector2> CalculateLocalCoordinatesOfRewards(RectTransform circleCenter, RectTransform circleEdge, float startAngle, int rewardsCount)
    {
        switch (rewardsCount)
        {
            case 1:
                startAngle = Mathf.PI / 2;
                break;
            case 2:
                startAngle = Mathf.PI * 0.35f;
                break;
            case 3:
                startAngle = Mathf.PI * 0.35f;
                break;
            case 4:
                startAngle = Mathf.PI / 4f;
                break;
            default:
                break;
        }
        List<Vector2> positions = new List<Vector2>(rewardsCount);

        float circleRadius = (circleEdge.localPosition - circleCenter.localPosition).magnitude;
        // A single reward gets no step and an angle of PI/2, straight above the center.
        float angleIncreament = rewardsCount > 1 ? (Mathf.PI - startAngle * 2) / (rewardsCount - 1) : 0;

        for (int i = 0; i < rewardsCount; ++i)
        {
            float currentAngle = startAngle + angleIncreament * i;
            float x = circleRadius * Mathf.Cos(currentAngle);
            float y = circleRadius * Mathf.Sin(currentAngle);
            positions.Add(new Vector2(x, y));
        }
        // After the reversal, index 0 is the largest angle, at the left end of the arc, and later
        // rewards move rightward.
        positions.Reverse();
        return positions;
    }

    public void SetData(string treasureChestType, List<IRewardItemDynamic> rewardItemDynamics)
    {
        this.treasureChestType = treasureChestType;
        var items = new List<IRewardItemDynamic> ();
        for (int i = 0; i < rewardItemDynamics.Count; i++)
        {
            var el = rewardItemDynamics[i];
            // StartsWith is used here, whereas SetRewardIrems and TreasureChestLink use Contains,
            // so a type with "collection_" in the middle is kept by this method but dropped by
            // those.
            if (el.type.StartsWith("collection_") && (el.type != "collection_booster"))
            {
                continue;
            }
            else
            {
                items.Add(el);
            }
        }
        rewards = items;

        string path;
        // An unknown type falls back to the wooden animation and logs an error.
        switch (treasureChestType)
        {
            case "wooden":
                path = chestWoodSwfPath;
            break;

            case "bronze":
                path = chestBronzeSwfPath;
            break;

            case "silver":
                path = chestSilverSwfPath;
            break;

            case "gold":
                path = chestGoldSwfPath;
            break;

            case "rainbow":
                path = chestRainbowSwfPath;
            break;

            default:
                path = chestWoodSwfPath;
                TeldaRen.LLogger.Current.Error("Bingo GRP Chest Error: Unknown chest type: " + treasureChestType);
            break;
            }

            // A loaded asset's file path is recorded for later cache cleanup; a null asset is
            // still passed to the animation player.
            var asset = (FileAsset)Resources.Load(path, typeof(FileAsset));
            if (asset != null && !KeyList.Contains(asset.FilePath))
            {
                KeyList.Add(asset.FilePath);
            }
            chestAnimation.SetData(asset, "idle");
            // The idle animation is loaded but held stopped until Play starts it looping.
            chestAnimation.IsPlaying = false;
            chestAnimation.Stop();

            // The maximum is taken after filtering, so dropped collection rewards do not affect
            // the tween scale.
            maxRewardValue = 0;
            foreach (IRewardItemDynamic currentRewardItemDynamic in rewards)
            {
                maxRewardValue = Mathf.Max(maxRewardValue, currentRewardItemDynamic.value);
            }
        }

        /// <summary>
        /// Replaces only the rewards and the maximum; the chest type and the animation from SetData
        /// stay as they were.
        /// </summary>
        public void SetRewardIrems(List<IRewardItemDynamic> rewardIremDynamics)
        {
            var items = new List<IRewardItemDynamic>();
            foreach (var el in rewardIremDynamics)
            {
                if (el.type.Contains("collection_") && (el.type != "collection_booster"))
                {
                    continue;
                }
                else
                {
                    items.Add(el);
                }
            }
            rewards = items;
            maxRewardValue = 0;
            foreach (IRewardItemDynamic currentRewardItemDynamic in rewards)
            {
                maxRewardValue = Mathf.Max(maxRewardValue, currentRewardItemDynamic.value);
            }
        }

        public void Play()
        {
            PlaySoundBoxAppear(treasureChestType);
            chestAnimation.Play("idle", true);
        }

        public void SetCustomTextColor(Color color)
        {
            customTextColor = color;
            isCustomColor = true;
        }

        public IEnumerator AnimateRewardsShow()
        {
            StopSoundBoxWaitingToOpen();
            PlaySoundBoxOpen();
            List<Vector2> positions = CalculateLocalCoordinatesOfRewards(rewardCircleCenter, rewardCircleEdgePoint, rewardsStartAngle, rewards.Count);
            for (int i = 0; i < rewards.Count; i++)
            {
                var rewardWidget = GameObject.Instantiate(rewardPrefab);
                if (isCustomColor)
                {
                    rewardWidget.amountText.color = customTextColor;
                }
                rewardWidget.gameObject.layer = gameObject.layer;
                RectTransform rewardWidgetTransform = rewardWidget.GetComponent<RectTransform>();
                rewardWidgetTransform.SetParent(rewardCircleCenter, false);
                rewardWidgetTransform.localPosition = new Vector3(0f, -10f, 0f);
                rewardWidget.SetData(rewards[i]);
                // Each flight starts i × rewardFlyInterval later, and its amount tween lasts in
                // proportion to value / max; with the default maximum of 0.7 seconds, values of 50
                // and 100 give 0.35 and 0.7 seconds.
                rewardWidget.Animate(positions[i], rewardFlyDuration, rewardFlyInterval * i, rewardAmountMaxTweenTime * ((float)rewards[i].value / (float)maxRewardValue));
                rewardWidgets.Add(rewardWidget);
            }
            chestAnimation.Play("openBox", true);
            // With the defaults and 3 rewards, the wait is 3 × (0.8 + 0.3) − 0.3 = 3.0 seconds.
            yield return new WaitForSeconds(rewards.Count * (rewardFlyDuration + rewardFlyInterval) - rewardFlyInterval);
        }

        public void ResetRewards()
        {
            // Immediate destruction clears the widgets within the same frame, and the chest then
            // returns to its idle loop.
            foreach (var rewardWidget in rewardWidgets)
            {
                DestroyImmediate(rewardWidget.gameObject);
            }
            rewardWidgets.Clear();
            if (chestAnimation != null)
            {
                chestAnimation.Play("idle", true);
            }
        }

        public IEnumerator AnimateRewardsCollect()
        {
            PlaySoundCollectBoxRewards();
            for (int i = 0; i < rewardWidgets.Count; i++)
            {
                if (rewardWidgets[i] != null)
                {
                    // rewards must keep the order and length it had when AnimateRewardsShow built
                    // rewardWidgets, because the two lists are indexed together here.
                    rewardWidgets[i].Collect(rewardAmountMaxTweenTime * ((float)rewards[i].value / (float)maxRewardValue));
                }
            }

            if (rewardWidgets.Count > 0 && rewardWidgets[0] != null)
            {
                // The wait is the first widget's animation length plus the longest amount tween,
                // which any reward's scaled tween cannot exceed.
                yield return new WaitForSeconds(rewardWidgets[0].AnimationLength + rewardAmountMaxTweenTime);
            }
            else
            {
                yield return null;
            }
        }       

        public void FreeDynamicResources()
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every child is reached.
            rewardWidgets = new List<RewardWidget>();
            for (int i = 0; i < rewardCircleCenter.childCount; i++)
            {
                Destroy(rewardCircleCenter.GetChild(i).gameObject);
            }
            SWFAnimationUtils.FreeAnimationResources(chestAnimation);
            Cache.Instance.ClearUnusedDataList(KeyList);
            Resources.UnloadUnusedAssets();
        }

        private void PlaySoundBoxOpen()
        {
            var key = "Box.BoxOpen";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true);
        }

        private void PlaySoundCollectBoxRewards()
        {
            var key = "Box.CollectBoxRewards";
            var path = SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true);
        }

        private void StopSoundBoxWaitingToOpen()
        {
        }

        /// <summary>
        /// Maps the chest type to an appear sound key, falling back to the wooden sound with an
        /// error log, and plays the clip through the "general.popupappear" audio instance.
        /// </summary>
        private void PlaySoundBoxAppear(string treasureChestType)
        {
            string key;
            switch (treasureChestType)
            {
                case "wooden":
                    key = "Box.WoodenBoxAppear";
                    break;

                case "bronze":
                    key = "Box.BronzeBoxAppear";
                    break;

                case "silver":
                    key = "Box.SilverBoxAppear";
                    break;

                case "gold":
                    key = "Box.GoldenBoxAppear";
                    break;

                case "rainbow":
                    key = "Box.RainbowBoxAppear";
                    break;

                default:
                    key = "Box.WoodenBoxAppear";
                    TeldaRen.LLogger.Current.Error("Unknown chest type: " + treasureChestType);
                    break;
            }
            var path = SoundManger.Instance.GetPath(key);
            AudioClip clip = AudioGlobalManager.Instance.Audio.GetAudioClip(path);
            AudioGlobalManager.GetAudioInstance("general.popupappear").Play(clip);
        }
    }
