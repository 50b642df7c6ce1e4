/*
 * Drives the shop's tab buttons: the selected tab's button is disabled, and clicking a tab closes
 * the top popup and opens the shop popup for that tab. Setting SelectedTabIndex reapplies the
 * enabled states at once.
 */
using JetBrains.Annotations;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop.Panels
{
    public class ShopTabWidget : MonoBehaviour
    {
        [SerializeField] private Button[] buttons;
        /// <summary>
        /// -1 means no tab is selected, so every button stays enabled.
        /// </summary>
        private int selectedTabIndex = -1;

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                Init();
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            Init();
            if (buttons == null)
                return;
            if (buttons.Length == 0)
                return;

            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                // Copying i into buttonId gives each listener its own index; a lambda over the
                // loop variable i would see its value after the loop ends.
                int buttonId = i;
                button.onClick.AddListener(() => OnCLick(buttonId));
                button.enabled = selectedTabIndex != i;
            }
        }

        private void Init()
        {
            if (buttons == null)
                return;
            if (buttons.Length == 0)
                return;

            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                button.enabled = selectedTabIndex != i;
            }
        }


        /// <summary>
        /// Indexes 0, 1 and 2 open the coins, bingo credits and boosters shop popups; any other
        /// index does nothing. The current top popup is closed before the new one is shown.
        /// </summary>
        private void OnCLick(int index)
        {
            if (index == 0)
            {
                PopupsContainer.Instance.CloseLastPopup();
                var coinsPopup = PopupsContainer.Instance.GetPopupByKey("shop_coins");
                coinsPopup.Show(false);
            }
            else if (index == 1)
            {
                PopupsContainer.Instance.CloseLastPopup();
                var bingoCreditsPopup = PopupsContainer.Instance.GetPopupByKey("shop_bingo_credits");
                bingoCreditsPopup.Show(false);
            }
            else if (index == 2)
            {
                PopupsContainer.Instance.CloseLastPopup();
                var boosterPopup = PopupsContainer.Instance.GetPopupByKey("shop_boosters");
                boosterPopup.Show(false);
            }
        }
    }
}
