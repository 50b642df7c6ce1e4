/*
 * Queues achievement notices and animates a banner's vertical position in and out, one notice at a
 * time, showing the title and the medal image for its color and step. InitAndPlay adds an item to
 * itemsToShow and starts it only when no DOTween sequence is running. The sequence's completion
 * callback removes the finished item and calls InitAndPlay for the next queued one with autoCall
 * set, so that item is not queued twice. Awake must run first, since it creates the queue.
 */
namespace Assets.Scripts.UI.Popups
{
    using Assets.Scripts.UI.Sound;
    using DG.Tweening;
    using TalreBex;
    using TalreBex.AssetsManagment;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementTooltip : MonoBehaviour
    {
        /// <summary>
        /// Points at the tooltip that last ran Awake; itemsToShow is created in the same branch.
        /// </summary>
        public static AchievementTooltip Instance;
        [SerializeField]
        private Image[] blueMedals;
        [SerializeField]
        private Image[] greenMedals;
        [SerializeField]
        private Image[] redMedals;
        [SerializeField]
        private RectTransform thisRt;
        [SerializeField]
        private Text title;
        private Sequence seq;
        private RectTransform globalObjectRt;
        private List<TooltipItem> itemsToShow;

        private void Awake()
        {
            if (Instance != this)
            {
                Instance = this;
                this.itemsToShow = new List<TooltipItem>();
            }
        }

        /// <summary>
        /// The banner is moved to the front among its siblings on every call, even when the item is
        /// only queued. All medals are switched off first so that only one shows. Index choice: a
        /// triple uses step - 1, so step 3 shows index 2, while step 0 or less logs an error and
        /// falls back to 0. A single medal uses index 3.
        /// </summary>
        public void InitAndPlay(TooltipItem item, bool autoCall = false)
        {
            if (this.globalObjectRt == null)
            {
                this.globalObjectRt = base.GetComponent<RectTransform>();
            }
            this.globalObjectRt.SetAsLastSibling();
            if (!autoCall)
            {
                this.itemsToShow.Add(item);
            }
            if (this.seq == null)
            {
                this.TurnOfAllMedals();
                this.title.text = item.achievementTitle;
                Image[] medals = null;
                switch (item.color)
                {
                    case AchievementPopupItemMedalsWidget.MedalColor.Green:
                        medals = this.greenMedals;
                        break;

                    case AchievementPopupItemMedalsWidget.MedalColor.Blue:
                        medals = this.blueMedals;
                        break;

                    case AchievementPopupItemMedalsWidget.MedalColor.Red:
                        medals = this.redMedals;
                        break;

                    default:
                        break;
                }
                int medalIndex = 0;
                if (item.isTripple)
                {
                    if (item.step <= 0)
                    {
                        medalIndex = 0;
                        TeldaRen.LLogger.Current.Error(new object[] { "[AchievementTooltip] could not be step less then 1!" });
                    }
                    else
                    {
                        medalIndex = item.step - 1;
                    }
                }
                else
                {
                    medalIndex = 3;
                }
                medals[medalIndex].gameObject.SetActive(true);
                this.Animate(item);
            }
        }

        private void TurnOfAllMedals()
        {
            foreach (Image image in this.blueMedals)
            {
                image.gameObject.SetActive(false);
            }
            foreach (Image image in this.greenMedals)
            {
                image.gameObject.SetActive(false);
            }
            foreach (Image image in this.redMedals)
            {
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Any running sequence is completed, and the banner is reset to its hidden y of -118,
        /// before a new sequence is built. Timeline: rise to y 5 over 0.4s, settle to 0 by 0.5s,
        /// hold until 1.5s, bump back to 5 by 1.6s, then slide down to -118 by 2.0s.
        /// </summary>
        public void Animate(TooltipItem item)
        {
            if (this.seq != null)
            {
                this.seq.Complete();
                this.thisRt.anchoredPosition = new Vector2(0f, -118f);
            }
            this.seq = DOTween.Sequence();
            this.seq.Insert(0f, this.thisRt.DOAnchorPosY(5f, 0.4f, false));
            this.seq.Insert(0.4f, this.thisRt.DOAnchorPosY(0f, 0.1f, false));
            this.seq.Insert(1.5f, this.thisRt.DOAnchorPosY(5f, 0.1f, false));
            // Remove matches by reference, so this must be the same TooltipItem instance that was
            // queued; afterwards the new head of the queue is shown.
            this.seq.Insert(1.6f, this.thisRt.DOAnchorPosY(-118f, 0.4f, false)).OnComplete(delegate {
                this.seq = null;
                this.thisRt.anchoredPosition = new Vector2(0f, -118f);
                this.itemsToShow.Remove(item);
                if (this.itemsToShow.Count > 0)
                {
                    this.InitAndPlay(this.itemsToShow[0], true);
                }
            });
        }

        /// <summary>
        /// Resolves the sound path for the unlock key and plays it as an effect.
        /// </summary>
        private void PlaySoundAchievemntUnlocked()
        {
            string key = "General.AchievementUnlocked";
            string path = LSingleton<SoundManger>.Instance.GetPath(key);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }

        /// <summary>
        /// Data for one notice. For a triple medal, step should be at least 1.
        /// </summary>
        public class TooltipItem
        {
            public string achievementTitle;
            public AchievementPopupItemMedalsWidget.MedalColor color;
            public bool isTripple;
            public int step;

            public TooltipItem(string achievementTitle, AchievementPopupItemMedalsWidget.MedalColor color, bool isTripple, int step)
            {
                this.achievementTitle = achievementTitle;
                this.color = color;
                this.isTripple = isTripple;
                this.step = step;
            }
        }
    }
}
