/*
 * Drives the achievements popup. It builds one item per active achievement from the game
 * configuration, groups the items into bingo, slot and adventure categories, and shows
 * per-category and overall completion counts plus new-achievement badges. RefreshView is the main
 * entry point: on first use it runs Init, which creates the item lists, then it updates counts and
 * badges and redraws items. Category buttons set currentCategory and go through OnCategoryChanged,
 * which highlights the chosen button, passes the category to categorySwitcher and refreshes every
 * item. The strings bingoRound, slots and exploration are the keys shared by the configuration's
 * MetaType and the achievements controller queries.
 */
namespace Assets.Scripts.UI.Popups
{
    using Assets.Scripts.Game.ApiModels.Data;
    using Assets.Scripts.UI.Sound;
    using TalreBex;
    using TalreBex.AssetsManagment;
    using TalreBex.UI;
    using TalreBex.UI.Canvas;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementsPopup : BasePopup
    {
        [SerializeField]
        private AchievementCategoryButton bingoButtonView;
        [SerializeField]
        private AchievementCategoryButton slotButtonView;
        [SerializeField]
        private AchievementCategoryButton adventureButtonView;
        [SerializeField]
        private ImageText2 totalAchievementsCompleteText;
        [SerializeField]
        private AchievementCategorySwitcher categorySwitcher;
        [SerializeField]
        private AchievementPopupItem itemPrefab;
        [SerializeField]
        private RectTransform rewardsFlyTarget;
        [SerializeField]
        private RectTransform animationLayer;
        [SerializeField]
        private GameObject slotsIndicatorSmall;
        [SerializeField]
        private GameObject slotsIndicatorBig;
        [SerializeField]
        private GameObject bingoIndicatorSmall;
        [SerializeField]
        private GameObject bingoIndicatorBig;
        [SerializeField]
        private GameObject adventureIndicatorSmall;
        [SerializeField]
        private GameObject adventureIndicatorBig;
        [SerializeField]
        private Text slotsIndicatorTextSmall;
        [SerializeField]
        private Text slotsIndicatorTextBig;
        [SerializeField]
        private Text bingoIndicatorTextSmall;
        [SerializeField]
        private Text bingoIndicatorTextBig;
        [SerializeField]
        private Text adventureIndicatorTextSmall;
        [SerializeField]
        private Text adventureIndicatorTextBig;
        /// <summary>
        /// These lists are created only in Init, so every method that walks allItems needs Init to
        /// have run.
        /// </summary>
        private List<AchievementPopupItem> allItems;
        private List<AchievementPopupItem> bingoItems;
        private List<AchievementPopupItem> slotItems;
        private List<AchievementPopupItem> explorationItems;
        /// <summary>
        /// Defaults to Bingo, the enum's first value, until a category button or other code changes
        /// it.
        /// </summary>
        public Category currentCategory;
        private bool isInited;

        /// <summary>
        /// Redraws the selected category before the base show logic. Since allItems exists only
        /// after Init, RefreshView or Init must run before the popup is shown.
        /// </summary>
        protected override void OnShown()
        {
            this.OnCategoryChanged();
            base.OnShown();
        }

        /// <summary>
        /// Sorts the configuration's own list in place by Position, so items are created, and their
        /// rects collected, in display order. Inactive entries are skipped. When the configuration
        /// is null, the error is logged and the lists stay unset.
        /// </summary>
        public void Init()
        {
            List<AchievementConfigType> achievementData = GameLogic.Instance.AppFetcher.GameConfiguration.AchievementData;
            if (achievementData == null)
            {
                TeldaRen.LLogger.Current.Error(new object[] { "[AchievementPopup] The achievement config was null!" });
            }
            else
            {
                List<RectTransform> bingoRatio = new List<RectTransform>();
                List<RectTransform> slotsRatio = new List<RectTransform>();
                List<RectTransform> adventureRatio = new List<RectTransform>();
                this.allItems = new List<AchievementPopupItem>();
                this.bingoItems = new List<AchievementPopupItem>();
                this.slotItems = new List<AchievementPopupItem>();
                this.explorationItems = new List<AchievementPopupItem>();
                achievementData.Sort(delegate (AchievementConfigType x, AchievementConfigType y) {
                    return x.Position.CompareTo(y.Position);
                });
                foreach (AchievementConfigType type in achievementData)
                {
                    if (type.IsActive)
                    {
                        // The item is added to allItems before its MetaType is checked. An
                        // unrecognised MetaType therefore leaves an instantiated item that is
                        // refreshed with the rest but never has Init called and belongs to no
                        // category list.
                        AchievementPopupItem item = UnityEngine.Object.Instantiate<AchievementPopupItem>(this.itemPrefab);
                        this.allItems.Add(item);
                        Category category = Category.Adventure;
                        switch (type.MetaType)
                        {
                            case "bingoRound":
                                category = Category.Bingo;
                                // Each item's Init returns a RectTransform; these are collected
                                // per category and passed together to categorySwitcher.Init.
                                bingoRatio.Add(item.Init(type.Id, category, this.rewardsFlyTarget, this.animationLayer));
                                this.bingoItems.Add(item);
                                break;

                            case "slots":
                                category = Category.Slot;
                                slotsRatio.Add(item.Init(type.Id, category, this.rewardsFlyTarget, this.animationLayer));
                                this.slotItems.Add(item);
                                break;

                            case "exploration":
                                category = Category.Adventure;
                                adventureRatio.Add(item.Init(type.Id, category, this.rewardsFlyTarget, this.animationLayer));
                                this.explorationItems.Add(item);
                                break;
                        }
                    }
                }
                this.categorySwitcher.Init(bingoRatio, slotsRatio, adventureRatio);
            }
        }

        /// <summary>
        /// isInited is set after the first Init even if the configuration was null, so Init is
        /// attempted only once. Each category label reads earned/total: 3 earned of 10 bingo steps
        /// gives 3/10. The overall label sums all three, so 3/10, 5/12 and 2/8 give 10/30. Items
        /// are refreshed here and again inside OnCategoryChanged.
        /// </summary>
        public void RefreshView()
        {
            if (!this.isInited)
            {
                this.Init();
                this.isInited = true;
            }
            this.RefreshAchievementIndicators();
            int bingoTotal = GameLogic.Instance.AchievementsController.GetTotalAchievementStepsForType("bingoRound");
            int slotsTotal = GameLogic.Instance.AchievementsController.GetTotalAchievementStepsForType("slots");
            int explorationTotal = GameLogic.Instance.AchievementsController.GetTotalAchievementStepsForType("exploration");
            int bingoCount = GameLogic.Instance.AchievementsController.GetUserAchievementCountByType("bingoRound");
            int slotsCount = GameLogic.Instance.AchievementsController.GetUserAchievementCountByType("slots");
            int explorationCount = GameLogic.Instance.AchievementsController.GetUserAchievementCountByType("exploration");
            int total = (bingoTotal + slotsTotal) + explorationTotal;
            int completed = (bingoCount + slotsCount) + explorationCount;
            this.bingoButtonView.InitAmounts(bingoCount + "/" + bingoTotal);
            this.slotButtonView.InitAmounts(slotsCount + "/" + slotsTotal);
            this.adventureButtonView.InitAmounts(explorationCount + "/" + explorationTotal);
            this.totalAchievementsCompleteText.SetText(completed + "/" + total);
            this.RefreshAllItems();
            this.OnCategoryChanged();
        }

        public void RefreshAllItems()
        {
            foreach (AchievementPopupItem item in this.allItems)
            {
                item.RefreshView(false, true);
            }
        }

        /// <summary>
        /// Order: buttons first, then the switcher gets the current category, then all items
        /// redraw, not only those of that category.
        /// </summary>
        public void OnCategoryChanged()
        {
            this.SwitchView();
            this.categorySwitcher.Switch(this.currentCategory, false);
            this.RefreshAllItems();
        }

        private void SwitchView()
        {
            switch (this.currentCategory)
            {
                case Category.Bingo:
                    this.bingoButtonView.Select();
                    this.slotButtonView.Unselect();
                    this.adventureButtonView.Unselect();
                    break;

                case Category.Slot:
                    this.bingoButtonView.Unselect();
                    this.slotButtonView.Select();
                    this.adventureButtonView.Unselect();
                    break;

                case Category.Adventure:
                    this.bingoButtonView.Unselect();
                    this.slotButtonView.Unselect();
                    this.adventureButtonView.Select();
                    break;
            }
        }

        /// <summary>
        /// Each category button handler sets the category, redraws, then plays the tab-click sound.
        /// </summary>
        public void OnBingoCategoryButton()
        {
            this.currentCategory = Category.Bingo;
            this.OnCategoryChanged();
            this.PlaySoundCategoryClick();
        }

        public void OnSlotCategoryButton()
        {
            this.currentCategory = Category.Slot;
            this.OnCategoryChanged();
            this.PlaySoundCategoryClick();
        }

        public void OnAdventureCategoryButton()
        {
            this.currentCategory = Category.Adventure;
            this.OnCategoryChanged();
            this.PlaySoundCategoryClick();
        }

        /// <summary>
        /// Both badge sizes for a category are shown exactly when its new count is above zero. The
        /// text is only written in that case, so a hidden badge keeps its last number.
        /// </summary>
        public void RefreshAchievementIndicators()
        {
            int newBingoCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCountForCategory("bingoRound");
            int newSlotsCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCountForCategory("slots");
            int newExplorationCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCountForCategory("exploration");
            this.bingoIndicatorBig.SetActive(newBingoCount > 0);
            this.bingoIndicatorSmall.SetActive(newBingoCount > 0);
            this.slotsIndicatorBig.SetActive(newSlotsCount > 0);
            this.slotsIndicatorSmall.SetActive(newSlotsCount > 0);
            this.adventureIndicatorBig.SetActive(newExplorationCount > 0);
            this.adventureIndicatorSmall.SetActive(newExplorationCount > 0);
            if (newBingoCount > 0)
            {
                this.bingoIndicatorTextSmall.text = newBingoCount.ToString();
                this.bingoIndicatorTextBig.text = newBingoCount.ToString();
            }
            if (newSlotsCount > 0)
            {
                this.slotsIndicatorTextSmall.text = newSlotsCount.ToString();
                this.slotsIndicatorTextBig.text = newSlotsCount.ToString();
            }
            if (newExplorationCount > 0)
            {
                this.adventureIndicatorTextSmall.text = newExplorationCount.ToString();
                this.adventureIndicatorTextBig.text = newExplorationCount.ToString();
            }
        }

        /// <summary>
        /// Resolves the tab-click sound path and plays it as an effect.
        /// </summary>
        private void PlaySoundCategoryClick()
        {
            string key = "General.BuyPanelTabClick";
            string path = LSingleton<SoundManger>.Instance.GetPath(key);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
        }

        /// <summary>
        /// Selects which button is highlighted and what categorySwitcher is given. Items get their
        /// category from the MetaType mapping in Init.
        /// </summary>
        public enum Category
        {
            Bingo,
            Slot,
            Adventure
        }
    }
}
