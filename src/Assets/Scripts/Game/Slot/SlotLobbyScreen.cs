/*
 * Lobby screen listing slot machines as island items in the shared IslandsScroller, with currency,
 * level, achievement and settings controls around them. CreateRooms clones the hidden item prefab
 * once per entry in the controller's Lobby and hands the clones' RectTransforms to the scroller.
 * The screen lifecycle hooks drive the rest. Showing rebuilds the rooms, resets the settings
 * panel, initialises the views and starts lobby music, while hiding hides the scroller and fast
 * panel and stops the music. The settings button slides the currency panel aside, waits for the
 * settings popup to close and slides it back.
 */
using Assets.Scripts.UI;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Screens;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.UI;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using System.Collections.Generic;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;
using BaseScreen = TalreBex.UI.Canvas.BaseScreen;

namespace Assets.Scripts.Game.Slot
{
    public class SlotLobbyScreen : BaseScreen
    {
        [SerializeField]
        SlotLobbyItem slotLobbyItemPrefab;

        [Header("Currency panel")]
        [SerializeField]
        RectTransform currencyPanelRT;
        [SerializeField]
        Button settingsButton;
        [SerializeField]
        LevelView levelView;
        [SerializeField]
        CurrencyView coinsView;
        [SerializeField]
        GoToLobbyButton goToLobbyButton;
        [SerializeField]
        StarsSlotLobby starsSlotLobby;

        [SerializeField]
        Image achievementCountIndicator;
        [SerializeField]
        Text achievementCountIndicatorText;

        SlotmachineController slotmachineController;
        SettingsPopup settingPanel;

        private IslandsScroller IslandsScroller => IslandsScroller.Instance;

        [UsedImplicitly]
        private void OnEnable()
        {
            // When SetSlotContentPosition reports false, the scroller falls back to its beginning.
            bool res = IslandsScroller.SetSlotContentPosition();
            if(!res)
                IslandsScroller.ScrollToBegin();
        }

        protected override void Awake()
        {
            base.Awake();

            settingsButton.onClick.AddListener(OnSettingsButtonClicked);
            // The settings popup is fetched once here and reused on every show and by the settings
            // button handlers.
            settingPanel = ScreensContainer.Get<SettingsPopup>("Settings");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            settingsButton.onClick.RemoveListener(OnSettingsButtonClicked);
        }

        protected override void OnShowing()
        {
            base.OnShowing();

            UpdateAchievementIndicators();

            CreateRooms(GameLogic.Instance.SlotmachineController);

            IslandsScroller.Show();

            // The fast panel is optional; Unity's object bool check skips it when no child has
            // one.
            var lfp = GetComponentInChildren<LobbyFastPanel>();
            if(lfp)
            {
                lfp.CheckState();
            }

            // The settings panel is reset to its hidden state on every show, with the hidden wood
            // panel offset set to -450 before SetHidedState is called.
            settingPanel.SetTop();
            settingPanel.IsFullyHidedAndAnchor = false;
            settingPanel.GoToState(HidableState.Hided);
            settingPanel.hidedWoodPanelX = -450f;
            settingPanel.SetHidedState();

            coinsView.Init();
            levelView.Init();
            levelView.SetManualy();

            SoundManger.Instance.PlayLobbyBackgroundMusic();

            goToLobbyButton.AnimateAppear();

            starsSlotLobby.AnimateStars();
        }

        protected override void OnShown()
        {
            JoeInLobby.Instance.SetPositionForSlotLobby();
            JoeInLobby.Instance.Init();

            base.OnShown();
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            IslandsScroller.Hide();
        }

        protected override void OnHided()
        {
            var lfp = GetComponentInChildren<LobbyFastPanel>();
            if(lfp)
            {
                lfp.Hide();
            }

            base.OnHided();

            levelView.HideIfActive();
            SoundManger.Instance.StopLobbyBackgroundMusic();
        }

        public SlotLobbyItem Create()
        {
            // Instantiate copies the prefab's active flag, which CreateRooms turns off, so each
            // clone has to be activated here.
            SlotLobbyItem obj = Instantiate(slotLobbyItemPrefab);
            obj.gameObject.SetActive(true);
            
            return obj;
        }

        public void CreateRooms(SlotmachineController slotmachineController)
        {
            // Deactivating the template keeps the prefab object itself hidden while its clones are
            // shown.
            slotLobbyItemPrefab.gameObject.SetActive(false);
            this.slotmachineController = slotmachineController;

            List<RectTransform> list = new List<RectTransform>();
            // One item is created per Lobby entry, in order, and the resulting list is passed to
            // the scroller through SetItems.
            for (int i = 0; i < slotmachineController.Lobby.Count; i++)
            {
                LobbyConfigItem item = slotmachineController.Lobby[i];
                var createdItem = Create();
                createdItem.Init(item);
                list.Add(createdItem.GetComponent<RectTransform>());
            }

            IslandsScroller.SetItems(list, true);
        }

        public void OnBackToBingoLobby()
        {
            GameLogic.Instance.GoToLobby();
        }

        public void UpdateAchievementIndicators()
        {
            var newAchievementsCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCount();
            // The badge is shown only for a positive count; zero or less hides it and leaves the
            // old text in place.
            if(newAchievementsCount > 0)
            {
                achievementCountIndicator.gameObject.SetActive(true);
                achievementCountIndicatorText.text = newAchievementsCount.ToString();
            }
            else
            {
                achievementCountIndicator.gameObject.SetActive(false);
            }
        }

        void OnSettingsButtonClicked()
        {
            levelView.HideIfActive();
            // Slides the currency panel to x = -250 over half a second, and the settings popup
            // opens only when that tween completes.
            currencyPanelRT.DOAnchorPosX(-250, 0.5f).OnComplete(ShowAndWaitHideSettings);
        }

        void ShowAndWaitHideSettings()
        {
            // After the popup hides, the panel slides back to x = 0 over the same half second.
            settingPanel.ShowAndWaitHide().OkVoid(MoveSettingsBackToStart);
        }

        void MoveSettingsBackToStart()
        {
            currencyPanelRT.DOAnchorPosX(0, 0.5f);
        }
    }
}
