/*
 * Shows the entry dev menu with three buttons that open the console, general and bingo dev menus
 * through DevPanel. Each button then hides this menu, so only the chosen submenu stays open. The
 * panels are instantiated under this menu's own RectTransform on first show, and Init builds the
 * buttons once.
 */
namespace Assets.Scripts.UI.Dev
{
    using System;
    using TalreBex.DynamicLayout;
    using TalreBex.UI.Canvas;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainDevMenu : BaseUI
    {
        public MainDevMenu()
        {
            IsGameObjectSetActiveState = true;
            IsBlockWhileAnimated = true;
        }

        private InspectorScrollPanels inspectorScrollPanels;

        [SerializeField]
        private InspectorScrollPanels inspectorScrollPanelsPrfab;

        protected override void OnShowing()
        {
            base.OnShowing();
            transform.SetAsLastSibling();
            // Null means the buttons are not built yet, so Init runs on the first show only.
            if (inspectorScrollPanels == null)
            {
                inspectorScrollPanels = InspectorScrollPanels.InstantiateFromPrefab(inspectorScrollPanelsPrfab, GetComponent<RectTransform>());
                Init();
            }
        }

        private void Init()
        {
            var buttons = new System.Collections.Generic.Dictionary<string, Action>
            {
                {
                    "Console",
                    () =>
                    {
                        // The submenu is opened before this menu hides itself.
                        DevPanel.Instance.Open<ConsoleDevMenu>();
                        Hide();
                    }
                },
                {
                    "Common",
                    () =>
                    {
                        DevPanel.Instance.Open<GeneralDevMenu>();
                        Hide();
                    }
                },
                {
                    "Bingo",
                    () =>
                    {
                        DevPanel.Instance.Open<BingoSimulateDevMenu>();
                        Hide();
                    }
                },
            };

            // Buttons are added to one panel in the dictionary's enumeration order, and each
            // listener invokes its own captured action.
            var panel = inspectorScrollPanels.AddInspectorPanel();
            foreach (var pair in buttons)
            {
                var action = pair.Value;
                var button = panel.AddButton();
                var unityButton = button.GetComponent<Button>();
                unityButton.onClick.AddListener(() => { action(); });
                var buttonText = button.GetComponentInChildren<Text>();
                buttonText.text = pair.Key;
            }
        }
    }
}
