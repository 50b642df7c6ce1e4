/*
 * Shows one achievement category at a time in a shared scroll view by moving item transforms
 * between per-category holder objects and the scroll content. Init stores the three item lists,
 * parks all items in their holders, then forces a switch to currentCategory, which is the enum
 * default before any switch has run. Switch parks the previous category's items, moves the new
 * category's items into the content, sizes the content to fit them and scrolls back to the start.
 */
namespace Assets.Scripts.UI.Popups
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementCategorySwitcher : MonoBehaviour
    {
        [SerializeField] RectTransform bingoCategoryHolder;
        [SerializeField] RectTransform slotCategoryHolder;
        [SerializeField] RectTransform adventureCategoryHolder;

        [SerializeField] RectTransform content;
        [SerializeField] ScrollRect scrollRect;

        List<RectTransform> bingoCategoryItems;
        List<RectTransform> slotCategoryItems;
        List<RectTransform> adventureCategoryItems;

        AchievementsPopup.Category currentCategory;

        /// <summary>
        /// Switch reads these lists, so Init has to run before any Switch call.
        /// </summary>
        public void Init(List<RectTransform> bingoCategoryItems, List<RectTransform> slotCategoryItems, List<RectTransform> adventureCategoryItems)
        {
            this.bingoCategoryItems = bingoCategoryItems;
            this.slotCategoryItems = slotCategoryItems;
            this.adventureCategoryItems = adventureCategoryItems;

            HideAllCategories();
            // onInit set to true bypasses the same-category early return, because currentCategory
            // already equals the target at this point.
            Switch(currentCategory, true);
        }

        public void Switch(AchievementsPopup.Category category, bool onInit = false)
        {
            // Selecting the category that is already shown does nothing.
            if (currentCategory == category && onInit == false)
            {
                return;
            }

            HideCurrentCategory();
            currentCategory = category;

            List<RectTransform> currentCategoryList = null;

            switch (currentCategory)
            {
                case AchievementsPopup.Category.Bingo:
                    currentCategoryList = bingoCategoryItems;
                    break;
                case AchievementsPopup.Category.Slot:
                    currentCategoryList = slotCategoryItems;
                    break;
                case AchievementsPopup.Category.Adventure:
                    currentCategoryList = adventureCategoryItems;
                    break;
            }

            foreach (var item in currentCategoryList)
            {
                // SetParent keeps world scale by default, so the scale is reset to 1 after the
                // move into the content.
                item.SetParent(content);
                item.localScale = Vector2.one;
            }

            // Each item is taken as 251.5 units tall, so 4 items give a height of 1006; the width
            // is fixed at 459.
            var height = currentCategoryList.Count * 251.5f;

            content.sizeDelta = new Vector2(459, height);
            // (1,1) is the top-left end of the scroll range, so each switch starts at the top.
            scrollRect.normalizedPosition = Vector2.one;
        }

        /// <summary>
        /// Parks every item of all three categories in its holder, so no item is left in the
        /// content.
        /// </summary>
        void HideAllCategories()
        {
            foreach (var item in bingoCategoryItems)
            {
                item.SetParent(bingoCategoryHolder);
            }

            foreach (var item in slotCategoryItems)
            {
                item.SetParent(slotCategoryHolder);
            }

            foreach (var item in adventureCategoryItems)
            {
                item.SetParent(adventureCategoryHolder);
            }
        }

        /// <summary>
        /// Parks only the items of the category being left; the holders keep those items out of the
        /// content while another category is shown.
        /// </summary>
        private void HideCurrentCategory()
        {
            switch (currentCategory)
            {
                case AchievementsPopup.Category.Bingo:
                    foreach (var item in bingoCategoryItems)
                    {
                        item.SetParent(bingoCategoryHolder);
                    }
                    break;
                case AchievementsPopup.Category.Slot:
                    foreach (var item in slotCategoryItems)
                    {
                        item.SetParent(slotCategoryHolder);
                    }
                    break;
                case AchievementsPopup.Category.Adventure:
                    foreach (var item in adventureCategoryItems)
                    {
                        item.SetParent(adventureCategoryHolder);
                    }
                    break;
            }
        }
    }
}
