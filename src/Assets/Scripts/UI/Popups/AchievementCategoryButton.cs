/*
 * A category tab in the achievements popup that shows either its selected or its unselected view,
 * each view with its own copy of the achievement count text.
 */
namespace Assets.Scripts.UI.Popups
{
    using UnityEngine;
    using UnityEngine.UI;
    using TalreBex.UI;

    public class AchievementCategoryButton : MonoBehaviour
    {
        [SerializeField] GameObject selectedView;
        [SerializeField] GameObject unselectedView;

        [SerializeField] ImageText2 selectedViewAchievementAmount;
        [SerializeField] ImageText2 unselectedViewAchievementAmount;

        public AchievementsPopup.Category Category;

        /// <summary>
        /// Both views get the same text, so the count stays the same when the tab toggles.
        /// </summary>
        public void InitAmounts(string amount)
        {
            selectedViewAchievementAmount.SetText(amount);
            unselectedViewAchievementAmount.SetText(amount);
        }

        public void Select()
        {
            selectedView.SetActive(true);
            unselectedView.SetActive(false);
        }

        public void Unselect()
        {
            selectedView.SetActive(false);
            unselectedView.SetActive(true);
        }
    }
}
