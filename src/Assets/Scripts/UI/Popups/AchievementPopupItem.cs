/*
 * Shows one achievement row in the achievements popup and handles collecting its reward. Init
 * stores the achievement id and the animation targets, then RefreshView reads progress, config and
 * user data from the achievements controller to fill the title, description, progress bar, reward
 * text and medals. OnEnable repeats the refresh once an id has been set. The reward text is a
 * string of marker letters followed by numbers, and the fly animation later finds each marker's
 * icon by that letter's position in the string. Collecting records the reward, applies it to
 * player storage, logs the event and plays a sound, then flies reward icons to a target and
 * refreshes the row when the animation ends.
 */
namespace Assets.Scripts.UI.Popups
{
    using Assets.Scripts.Game;
    using Assets.Scripts.Game.ApiModels.Data;
    using Assets.Scripts.UI.Sound;
    using UnityEngine;
    using UnityEngine.UI;
    using TalreBex;
    using TalreBex.AssetsManagment;
    using TalreBex.UI;
    using DG.Tweening;
    using UI.Utils;

    public class AchievementPopupItem : MonoBehaviour
    {
        [SerializeField] AchievementPopupItemMedalsWidget medalsWidget;

        [SerializeField] Text title;
        [SerializeField] Text description;
        [SerializeField] Text progressBarText;
        [SerializeField] ImageText2 rewardImageText;
        [SerializeField] Slider progressBar;
        [SerializeField] Image rewardsTextImage;

        [SerializeField] Button collectButton;
        [SerializeField] RectTransform thisRt;

        [SerializeField] Image background;
        [SerializeField] Image completedBackGround;
        [SerializeField] Image completedImage;

        /// <summary>
        /// Null until Init runs; OnEnable checks it to tell whether the row has been set up.
        /// </summary>
        string id;
        AchievementsPopup.Category category;
        /// <summary>
        /// A non-null rewardItem means a reward is ready to collect; it is cleared after the fly
        /// animation.
        /// </summary>
        AchievementsController.AchievementRewardItem currentReward;
        bool isFullyComplete;
        /// <summary>
        /// Built by RefreshView and read by AnimateFlyRewards and GetCharIndex, which use letter
        /// positions in it as child indices of rewardImageText.
        /// </summary>
        string rewardText;

        RectTransform rewardsFlyTarget;
        RectTransform animationLayer;

        public void OnEnable()
        {
            if (id != null)
            {
                RefreshView(false);
            }
        }

        public RectTransform Init(string id, AchievementsPopup.Category category, RectTransform rewardsFlyTarget, RectTransform animationLayer)
        {
            this.id = id;
            this.category = category;
            this.rewardsFlyTarget = rewardsFlyTarget;
            this.animationLayer = animationLayer;
            RefreshView(false);

            return thisRt;
        }

        /// <summary>
        /// Returns early when this object is inactive, so a hidden row keeps its old values until
        /// OnEnable refreshes it. Steps past the last configured title, description, x value or
        /// reward fall back to the last entry, so a fully rewarded achievement keeps showing its
        /// final step.
        /// </summary>
        public void RefreshView(bool animateMedals, bool showMedals = true)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            var progress = GameLogic.Instance.AchievementsController.GetAchievementProgress(id);
            var configData = GameLogic.Instance.AchievementsController.GetConfigById(id);
            var userData = GameLogic.Instance.AchievementsController.GetUserAchievementDataById(id);

            var stepNumber = userData.RewardObtained;
            // Keeps only the fractional part of progress: 2.3 gives 0.3. A whole number gives 0,
            // and the later branches set the bar to 1 when a reward is waiting or every reward has
            // been taken.
            var progressModule = Mathf.Repeat(progress, 1);
            
            //Title
            if (stepNumber < configData.Title.Count)
            {
                title.text = configData.Title[stepNumber];
            }
            else
            {
                title.text = configData.Title[configData.Title.Count - 1];
            }

            //Description
            if (stepNumber < configData.Description.Count)
            {
                description.text = configData.Description[stepNumber];
            }
            else
            {
                description.text = configData.Description[configData.Description.Count - 1];
            }

            // A small non-zero fill is raised to 0.1 so it stays visible: 0.05 becomes 0.1, while
            // 0.005 is left as is.
            if (progressModule > 0.01f && progressModule < 0.1f)
            {
                progressModule = 0.1f;
            }
            progressBar.value = progressModule;

            var xValue = 0;
            if (stepNumber < configData.XValues.Count)
            {
                xValue = configData.XValues[stepNumber];
            }
            else
            {
                xValue = configData.XValues[configData.XValues.Count - 1];
            }
            // Shows the raw count against the current step target, for example 7/10.
            progressBarText.text = userData.RawCount + "/" + xValue;

            // Defaults to the last reward; once every reward has been obtained, the bar and its
            // text show as complete and isFullyComplete is set.
            var reward = configData.Reward[configData.Reward.Count - 1];
            if (userData.RewardObtained < configData.Reward.Count)
            {
                reward = configData.Reward[userData.RewardObtained];
            }
            else
            {
                progressBar.value = 1.0f;
                progressBarText.text = "" + xValue + "/" + xValue;
                isFullyComplete = true;
            }

            
            if (reward != null)
            {
                // Each non-zero part adds a marker letter and its amount. Booster entries count
                // one each from the restriction list plus each specific booster's quantity, so 2
                // restriction entries and one specific booster of quantity 3 give "O5".
                rewardText = string.Empty;
                if (reward.Coins > 0)
                {
                    rewardText += "S"+TextFormatUtils.FormatNumber(reward.Coins);
                }

                if (reward.BingoCredits > 0)
                {
                    rewardText += "B"+TextFormatUtils.FormatNumber(reward.BingoCredits);
                }

                if (reward.BoostersRestriction != null && reward.BoostersRestriction.Count > 0 || reward.SpecificBoosters != null && reward.SpecificBoosters.Count>0)
                {
                    var amountHitsAndLikes = 0;
                    if (reward.BoostersRestriction != null && reward.BoostersRestriction.Count > 0)
                    {
                        amountHitsAndLikes += reward.BoostersRestriction.Count;
                    }

                    if (reward.SpecificBoosters != null && reward.SpecificBoosters.Count>0)
                    {
                        foreach (var boost in reward.SpecificBoosters)
                        {
                            amountHitsAndLikes += boost.Quantity;
                        }
                    }
                    rewardText += "O" + amountHitsAndLikes;
                }

                rewardImageText.SetText(rewardText);
            }

            // A waiting reward also shows a full bar, with the target used as both numbers.
            var availableReward = CheckAvalableReward();
            if (availableReward)
            {
                progressBar.value = 1.0f;
                progressBarText.text = "" + xValue + "/" + xValue;
            }

            if (showMedals)
            {
                ShowMedals(configData.IsTripple, animateMedals);
            }
        }

        /// <summary>
        /// The medal step comes from GetAchievementReward, not from RewardObtained.
        /// </summary>
        void ShowMedals(bool isTripple, bool animateMedals)
        {
            var rewardInfo = GameLogic.Instance.AchievementsController.GetAchievementReward(id);
            var stepNumber = rewardInfo.step;
            medalsWidget.ShowMedals(GameLogic.Instance.AchievementsController.GetMedalsColor(category), isTripple, animateMedals, stepNumber);
        }

        //Returns true if there was a reward to collect, if not - hides the Collect button
        bool CheckAvalableReward()
        {
            var rewardInfo = GameLogic.Instance.AchievementsController.GetAchievementReward(id);
            // A fully complete achievement switches the row to its completed look: the bar, reward
            // text and button are hidden, the completed background and image are shown, and the
            // description is recoloured.
            if (rewardInfo.isFullyComplete == true)
            {
                progressBar.gameObject.SetActive(false);
                rewardsTextImage.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(false);

                background.gameObject.SetActive(false);
                completedBackGround.gameObject.SetActive(true);

                description.color = new Color(127f / 255f, 135f / 255f, 130f / 255f);

                rewardImageText.gameObject.SetActive(false);
                completedImage.gameObject.SetActive(true);

                return false;
            }
            currentReward = rewardInfo;
            // Otherwise the collect button and the reward text image exclude each other, and the
            // button shows only when a reward item is waiting.
            var showButton = currentReward.rewardItem != null;
            rewardsTextImage.gameObject.SetActive(showButton == false);
            collectButton.gameObject.SetActive(showButton);
            return showButton;
        }

        /// <summary>
        /// Starts a fly animation for each marker present, with start delays of 1.4, 1.6 and 1.8 s
        /// so the reward kinds leave in turn. Only the last sequence started is returned, so a
        /// callback appended to it runs when that one ends; the result is null when rewardText
        /// holds no marker.
        /// </summary>
        public Sequence AnimateFlyRewards()
        {
            Sequence seq = null;
            if (rewardText.Contains("S"))
            {
                // The icon is found by using the marker's index in rewardText as a child index of
                // the text object, which matches only if that object has one child per character.
                var coinSprite = rewardImageText.Get<RectTransform>().GetChild(GetCharIndex('S')).GetComponentInChildren<Image>();
                var spriteParent = coinSprite.gameObject.GetComponent<RectTransform>();
                seq = AnimateReward(spriteParent, 6, 0.5f, 0.05f, 1.4f);
            }

            if (rewardText.Contains("B"))
            {
                var coinSprite = rewardImageText.Get<RectTransform>().GetChild(GetCharIndex('B')).GetComponentInChildren<Image>();
                var spriteParent = coinSprite.gameObject.GetComponent<RectTransform>();
                seq = AnimateReward(spriteParent, 6, 0.5f, 0.05f, 1.6f);
            }

            if (rewardText.Contains("O"))
            {
                var coinSprite = rewardImageText.Get<RectTransform>().GetChild(GetCharIndex('O')).GetComponentInChildren<Image>();
                var spriteParent = coinSprite.gameObject.GetComponent<RectTransform>();
                seq = AnimateReward(spriteParent, 6, 0.5f, 0.05f, 1.8f);
            }
            return seq;
        }

        /// <summary>
        /// Makes count copies of the sprite, each placed on the sprite, moved to the animation
        /// layer and hidden, then shown and flown to rewardsFlyTarget over flyTime. Flights start
        /// at timeBeforeStart plus i times timeBetweenFlights: with 6 copies, 0.05 s spacing and a
        /// 1.4 s start, they leave at 1.4 through 1.65 s and the last arrives at 2.15 s. All copies
        /// are destroyed when the sequence completes.
        /// </summary>
        public Sequence AnimateReward(RectTransform parent, int count, float flyTime, float timeBetweenFlights, float timeBeforeStart)
        {
            var clones = new System.Collections.Generic.List<RectTransform>();
            var seq = DOTween.Sequence();
            var delay = 0f;
            var go = parent.gameObject;
            for (int i = 0; i < count; ++i)
            {
                var clone = Instantiate(go);
                if (i == 0)
                {
                    // After the first copy, later copies are made from that copy rather than from
                    // the original sprite.
                    go = clone;
                }
                var cloneRt = clone.GetComponent<RectTransform>();
                // Parenting to the sprite with a zero anchored position places the copy on the
                // sprite; the next SetParent keeps that world position by default under the
                // animation layer.
                cloneRt.SetParent(parent);
                cloneRt.localScale = Vector2.one;
                cloneRt.anchoredPosition = Vector2.zero; 

                cloneRt.SetParent(animationLayer);
                cloneRt.localScale = Vector2.one;

                clones.Add(cloneRt);

                cloneRt.gameObject.SetActive(false);
                seq.InsertCallback(timeBeforeStart + delay, () =>
                {
                    cloneRt.gameObject.SetActive(true);
                });
                seq.Insert(timeBeforeStart + delay, cloneRt.DOMove(rewardsFlyTarget.position, flyTime));
                delay += timeBetweenFlights;
            }

            seq.OnComplete(() =>
            {
                foreach (var obj in clones)
                {
                    DestroyImmediate(obj.gameObject);
                }
            });
            return seq;
        }

        /// <summary>
        /// Returns the index of the first occurrence of the letter, or 0 when it is absent; the
        /// callers reach it only after Contains has found the letter.
        /// </summary>
        private int GetCharIndex(char bukva)
        {
            var index = 0;
            for (int i = 0; i < rewardText.Length; i++)
            {
                if (rewardText[i] == bukva)
                {
                    index = i;
                    return index;
                }
            }
            return index;
        }

        public void OnCollectButtonClick()
        {
            // Collecting needs a pending reward item; without one, only an error is logged.
            if (currentReward.rewardItem != null)
            {
                GameLogic.Instance.AchievementsController.RewardCollected(id);
                var rewarded = GameLogic.Instance.PlayerStorage.ApplyAchievementReward(currentReward.rewardItem);

                PlaySoundAchievemntUnlocked();

                var configData = GameLogic.Instance.AchievementsController.GetConfigById(id);
                var userData = GameLogic.Instance.AchievementsController.GetUserAchievementDataById(id);
                // Index of the collected step, taken as RewardObtained minus one after
                // RewardCollected has run.
                var index = userData.RewardObtained - 1;

                EventTrackingManager.Achievement(configData, index, true, rewarded);

                // The button is hidden at once so it cannot be pressed again during the animation.
                collectButton.gameObject.SetActive(false);
                GameLogic.Instance.AchievementsController.UpdateAllAchievementIndicators();
                ShowMedals(GameLogic.Instance.AchievementsController.GetConfigById(id).IsTripple, true);

                // When the fly sequence ends, the pending reward is cleared and the row is
                // refreshed without redrawing the medals, since ShowMedals has already run with
                // animation.
                AnimateFlyRewards().AppendCallback(() =>
                {
                    currentReward.rewardItem = null;
                    CheckAvalableReward();
                    RefreshView(true, false);
                });
            }
            else
            {
                UnityEngine.Debug.LogError("[AchievementPopupItem] Reward to collect was null!");
            }
        }

        void PlaySoundAchievemntUnlocked()
        {
            var soundPath = "General.AchievementUnlocked";
            // The sound key is turned into an audio path through SoundManger before the effect is
            // played.
            var audioPath = SoundManger.Instance.GetPath(soundPath);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(audioPath);
        }
    }
}
