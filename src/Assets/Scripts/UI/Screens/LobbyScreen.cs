/*
 * Runs the bingo lobby screen's show and hide steps on top of BaseScreen's hooks. Each show counts
 * the visit, builds one room view per configured bingo room into the shared islands scroller, and
 * gates the slot button by the first lobby slot's required level. It then chains the bonus, ad,
 * popup and tutorial tasks. The first show after login uses the Login trigger and later shows use
 * BackToLobby, while a first session skips ads and popups. Showing starts the scroller, fast panel
 * and lobby music; hiding reverses them and closes a visible Settings popup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.Game.Slot;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Sound;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Screens
{
	public class LobbyScreen : BaseScreen
	{
		/// <summary>
		/// Resolves to the scroller singleton on every access, so the screen holds no reference of
		/// its own.
		/// </summary>
		private IslandsScroller IslandsScroller
		{
			get { return IslandsScroller.Instance; }
		}

		/// <summary>
		/// Incremented once per OnShown; a value above 1 selects the BackToLobby triggers instead
		/// of Login.
		/// </summary>
		public int VisitedCount { get; set; }
        public bool IsLogin { get; set; } 

        [SerializeField]
		private BingoRoomView roomPrefab;

		[Header("GoToSlotButton")]
		[SerializeField]
		private Button goToSlotButton;

		[SerializeField]
		private Text goToSlotButtonText;

		[SerializeField]
		private Tutorial tutorial;
	    [SerializeField]
	    private GoToLobbyButton goToLobbyButton;

        [UsedImplicitly]
		private void OnEnable()
		{
			IslandsScroller.SetContentPosition(); 
		}

		public void Update()
		{
		}

        protected override void OnShown()
		{
		    VisitedCount++;
		    GameLogic.Instance.FreebiesController.CheckFreebies();
            base.OnShown();
            CreateRooms();

			JoeInLobby.Instance.SetPositionForBingoLobby();
			JoeInLobby.Instance.Init();

			var pd = GameLogic.Instance.PlayerStorage;
			var lobbyConfig = GameLogic.Instance.SlotmachineController.Lobby;
			// Example: if the first lobby slot is not featured, has RequiredLevels 10 and the
			// player is at Level 4, the button is disabled and reads "From Level 10" on three
			// lines. At Level 10, or for a featured slot, the label hides and the button works.
			if (pd != null && lobbyConfig != null && lobbyConfig.Count > 0)
			{
				if (!Context.ContextLogic.IsFeaturedSlot(lobbyConfig[0].Alias) &&
				    lobbyConfig[0].RequiredLevels > pd.Level)
				{
					goToSlotButtonText.text = "From\nLevel\n" + lobbyConfig[0].RequiredLevels;
					goToSlotButtonText.gameObject.SetActive(true);
					goToSlotButton.interactable = false;
				}
				else
				{
					goToSlotButtonText.gameObject.SetActive(false);
					goToSlotButton.interactable = true;
				}
			}

			if (!GameApp.Auther.PlayerAuthData.IsFirstSession)
			{
			    IsLogin = false;
                if (VisitedCount > 1)
				{
					TeldaRen.LLogger.Current.DebugTag("AdvertisementManager", "BackToLobby TRIGGER ADS");
					// Each step runs after the previous task succeeds; the tutorial starts only if
					// the screen is not hidden or hiding by then, otherwise a completed true task
					// ends the chain.
					ErrorHandlerHelpers.UCatchError(
						GameLogic.FacebookConnectBonuses()
							.OkTaskVoid(() => DeltaDNA.Singleton<AdvertisementManager>.Instance.AdTask(AdvertisementTrigger.BackToLobby))
							.OkTaskVoid(() => GameLogic.Instance.PopupsManager.OpenPopups(PopupsManagerTriggers.BackToLobby, null))
							.OkTaskVoid(() => showState != ShowStateType.Hide && showState != ShowStateType.OnHidding ? tutorial.Run() : Task.FromResult((BoolClass)true)),
						"[PopupsManager]");
				}
				else
				{
					TeldaRen.LLogger.Current.DebugTag("AdvertisementManager", "Login TRIGGER ADS");
					ErrorHandlerHelpers.UCatchError(
						GameLogic.FacebookConnectBonuses()
							.OkTaskVoid(() => DeltaDNA.Singleton<AdvertisementManager>.Instance.AdTask(AdvertisementTrigger.Login))
							.OkTaskVoid(() => GameLogic.Instance.PopupsManager.OpenPopups(PopupsManagerTriggers.Login, null))
							.OkTaskVoid(() => showState != ShowStateType.Hide && showState != ShowStateType.OnHidding ? tutorial.Run() : Task.FromResult((BoolClass)true)),
						"[PopupsManager]");
				}
			}
			else
			{
				// First session: no ad or popup steps, only the bonus task followed by the
				// tutorial.
				GameLogic
					.FacebookConnectBonuses()
					.OkTaskVoid(() => showState != ShowStateType.Hide && showState != ShowStateType.OnHidding ? tutorial.Run() : Task.FromResult((BoolClass)true))
					.UCatchError("[PopupsManager]");
			}
		}

		public void CreateRooms()
		{
			var tempIndex = 0;
			var items = new List<RectTransform>();
			// Ids are the room's position in the config list, starting at 0.
			foreach (BingoLobbyConfigItem room in GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby)
			{
				var roomView = Instantiate(roomPrefab);
				roomView.Id = tempIndex;
				roomView.Init(room);
				items.Add(roomView.GetComponent<RectTransform>());
				tempIndex++;
			}

			IslandsScroller.SetItems(items, false);
		}

		protected override void OnShowing()
		{
			IslandsScroller.Show();
            var lobbyFastPanel = GetComponentInChildren<LobbyFastPanel>();
		    if (lobbyFastPanel)
		    {
		        lobbyFastPanel.CheckState();
		    }
			LSingleton<SoundManger>.Instance.PlayLobbyBackgroundMusic();
			base.OnShowing();
		    goToLobbyButton.AnimateAppear();
		}

		protected override void OnHided()
		{
			IslandsScroller.Hide();
            tutorial.Hide();
			LSingleton<SoundManger>.Instance.StopLobbyBackgroundMusic();
			CheckSettingsPanelState();
            var lobbyFastPanel = GetComponentInChildren<LobbyFastPanel>();
            if (lobbyFastPanel)
                lobbyFastPanel.Hide();
			base.OnHided();
		}

		/// <summary>
		/// Forces a visible Settings popup straight to its hidden state; a missing popup is
		/// ignored.
		/// </summary>
		private void CheckSettingsPanelState()
		{
			var settings = ScreensContainer.Get<SettingsPopup>("Settings");
			if (settings == null)
				return;

			if (settings.ShowState == ShowStateType.Visible)
			{
				settings.SetHidedState();
			}
		}
	}
}
