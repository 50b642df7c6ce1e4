/*
 * Drives the slot machine screen. SetUp hands it a SlotmachineController. When the screen is
 * shown, it loads the machine's sounds and initializes SlotUIManager with itself as the
 * ISlotBehaviour callback target. It also points bucket images and the jackpot widget at the
 * active machine. SlotUIManager then calls back on bet, win, spin start and spin end, and the
 * screen charges the bet, credits winnings, sends a spin summary and chains level-up, unlock and
 * coin popups. Input is blocked from showing until fully shown, and from spin end until that popup
 * chain finishes; hiding tears down the UI manager and slot audio.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using Slotmachine.UI;
using UnityEngine;
using UnityEngine.UI;
using AudioType = TalreBex.AssetsManagment.AudioType;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.Slot
{
	public class SlotScreen : BaseScreen, ISlotBehaviour
	{
		[SerializeField]
		public SlotUIManager SlotUIManager;
	
		[HeaderAttribute("Setting panel UI")]
		[SerializeField]
		private LevelView levelView;
		[SerializeField]
		private CurrencyView coinsView;
		[SerializeField]
		private RectTransform currencyPanelRT;
		[SerializeField]
		private Button settingsButton;
		[SerializeField]
		private Button arrowButton;
	
		[HeaderAttribute("Slot UI Elements")]
		[SerializeField]
		private BetWidget betWidget;
		[SerializeField]
		private WinWidget winWidget;
		[SerializeField]
		private InfoWidget infoWidget;
		[SerializeField]
		private JackpotWidget jackpotWidget;
		[SerializeField]
		private PaytableWidget paytableWidget;
		[SerializeField]
		private Button minusBetButton;
		[SerializeField]
		private Button plusBetButton;
		[SerializeField]
		private Button maxBetButton;
		[SerializeField]
		private SpinButton spinButton;
		[SerializeField]
		private CanvasGroup screenCanvasGroup;
		[SerializeField]
		private Image achievementCountIndicator;
		[SerializeField]
		private Text achievementCountIndicatorText;
	
		/// <summary>
		/// Set only by the max-bet button, cleared by the minus and plus buttons and by each Init,
		/// and passed to the spin summary event.
		/// </summary>
		private bool isMaxBet;
	
		/// <summary>
		/// Assigned by SetUp; Init returns without doing anything while this is null, so SetUp has
		/// to run before the screen is shown.
		/// </summary>
		private Slotmachine.Loby.SlotmachineController slotmachineController;
		
		protected override void Awake()
		{
			base.Awake();
		
			// Listeners added here are removed in OnDestroy, so each button has one handler for
			// the life of the screen.
			settingsButton.onClick.AddListener(OnSettingsButtonClicked);
			arrowButton.onClick.AddListener(GoToSlotLobbyClicked);
		}
	
		protected override void OnDestroy()
		{
			base.OnDestroy();
		
			settingsButton.onClick.RemoveListener(OnSettingsButtonClicked);
			arrowButton.onClick.RemoveListener(GoToSlotLobbyClicked);
		
			// SlotUIManager.Destructor also runs in OnHided, so a screen that is hidden and then
			// destroyed reaches it from both places.
			SlotUIManager.Destructor();
		}

		protected override void OnShowing()
		{
			JoeInLobby.Instance.TurnOff();
			// Input stays blocked from here until OnShown re-enables it, covering the time Init
			// spends loading sounds and configuring widgets.
			screenCanvasGroup.interactable = false;
			
			base.OnShowing();
			
			// Runs after base.OnShowing, and does nothing unless SetUp has supplied a controller.
			Init();
		
			UpdateAchievementIndicators();
		}
	
		protected override void OnShown()
		{
			base.OnShown();
			levelView.Init();
			levelView.SetManualy();
			coinsView.Init();

			screenCanvasGroup.interactable = true;
		}
		
		protected override void OnHided()
		{
			base.OnHided();
			levelView.HideIfActive();
		
			SlotUIManager.Destructor();
		
			// Stops the ambience loop that Init's sound-loading callback starts on this same audio
			// instance key.
			AudioGlobalManager.GetAudioInstance("slotmachine.background").Stop();
			AudioManagerSimple.Instance.ClearAudios();
		}

		private void OnSettingsButtonClicked()
		{
			levelView.HideIfActive();
			// Slides the currency panel to x = -250 over 0.5 s and opens the settings popup only
			// when that tween completes; MoveSettingsBackToStart returns the panel to 0 once the
			// popup hides.
			currencyPanelRT.DOAnchorPosX(-250, 0.5f).OnComplete(ShowAndWaitHideSettings);
		}
		
		private void GoToSlotLobbyClicked()
		{
			// The task from GoToSlotLobby is passed to UCatchError with the tag "arrow.onClick",
			// so a failure in the async navigation is handled there.
			ErrorHandlerHelpers.UCatchError(Slot.GoToSlotLobby(), "arrow.onClick");
		}

		private void ShowAndWaitHideSettings()
		{
			SettingsPopup popup = ScreensContainer.Get<SettingsPopup>("Settings");
			popup.hidedWoodPanelX = -450;
			popup.ShowAndWaitHide().OkVoid(MoveSettingsBackToStart);
		}

		private void MoveSettingsBackToStart()
		{
			currencyPanelRT.DOAnchorPosX(0, 0.5f);
		}

		public void OnWinChanged()
		{
			// Passes the progressive total win rather than TotalWinAmount, so the widget can count
			// up as sub-spins add to it.
			winWidget.UpdateValue(SlotUIManager.SlotmahineState.TotalWinAmountProgress);
		}

		public void OnSubSpinEnded()
		{
			SlotmachineState slotUIManagerSlotmahineState = SlotUIManager.SlotmahineState;
			
			// The info widget always shows the remaining free-spin count; when none remain, the
			// else branch falls back to the machine-name message.
			infoWidget.UpdateValue(slotUIManagerSlotmahineState.FreeSpinsCountProgress);
			
			if (slotUIManagerSlotmahineState.FreeSpinsCountProgress > 0)
			{
				string infoSlotmachineName = string.Empty;
				
				if (slotUIManagerSlotmahineState.SpinResult.Multiplier != 0)
				{
					infoSlotmachineName = string.Format("multiplier X{0}", slotUIManagerSlotmahineState.SpinResult.Multiplier);
				}
			}
			else
			{
				SetMessageMachineName();
			}

			OnWinChanged();
		}

		public void OnBetChange()
		{
			betWidget.UpdateValue(slotmachineController.BetsController.ActiveBet);
		}
		
		public Task ShowWarningAboutLoverBetLimitHasReached(int minBet)
		{
			return TaskBuilder.Ready;
		}

		public Task ShowWarningAboutUpperBetLimitHasReached(int maxBet)
		{
			return TaskBuilder.Ready;
		}

		public Task ShowWarningAboutLockedReelsBetChange()
		{
			return TaskBuilder.Ready;
		}

		/// <summary>
		/// Example: a balance of 100 and a price of 150 gives -50, so the buy panel opens scrolled
		/// to its "shop_coins" anchor and the spin is refused. A price equal to the balance gives 0
		/// and is allowed.
		/// </summary>
		public bool OnCheckAbleToMakeSpin(int priceForSpin)
		{
			PlayerStorage player = GameLogic.Instance.PlayerStorage;
			if (player.CoinsBalance - priceForSpin < 0)
			{
				BasePopup popup = GameLogic.Instance.InitPopup("BuyPanel");
				popup.Show(true).OkTaskVoid(() => (popup as BuyPanelPopup).MoveToAnchor("shop_coins", false));
				return false;
			}

			return true;
		}

		public void OnSpinGot()
		{
			PlayerStorage player = GameLogic.Instance.PlayerStorage;

			SlotmachineState slotState = SlotUIManager.SlotmahineState;
			RewardItem reward = new RewardItem();
			// The bet is charged as a negative coin reward, and experience comes from the same
			// bet. With SlotCoinPerExpPoint 10, a bet of 250 gives -250 coins and 25 XP, with the
			// fraction truncated. A configured value of zero or below is replaced by 1, which
			// avoids dividing by zero and makes XP equal to the bet.
			reward.Coins = -slotState.Bet;
			float coinsForPoint = Context.ContextLogic.GameConfiguration.SlotCoinPerExpPoint;
			if (coinsForPoint <= 0)
			{
				coinsForPoint = 1;
			}
			reward.Experience = (int) (slotState.Bet / coinsForPoint);
			player.ApplyReward(reward);
		}
		
		public Task<BoolClass> OnSpinEnded()
		{
			// Input stays blocked for the whole post-spin chain below and is re-enabled only in
			// its final step.
			screenCanvasGroup.interactable = false;
			
			PlayerStorage player = GameLogic.Instance.PlayerStorage;
			
			SlotmachineState slotState = SlotUIManager.SlotmahineState;
			Slotmachine.Logic.Slotmachine slotmachine = slotmachineController.ActiveSlotmachine;
			// A spin counts as rigged when the spin result reports at least one rigged spin; the
			// machine's rigged group and name go into the summary alongside it.
			bool riggedSpin = slotState.SpinResult.RiggedSpinsDone > 0;
			string riggedGroup = slotmachine.RawConfigData.RiggedGroup;
			string riggedName = slotmachine.RawConfigData.RiggedName;

			EventTrackingManager.SpinSummary(slotState.IsAutoSpin, slotState.IsStopPressed, slotState.Bet, slotState.TotalWinAmount, isMaxBet, riggedSpin, riggedGroup, riggedName, slotState.JackpotWinAmount);
			
			RewardItem reward = new RewardItem();
			reward.Coins = slotState.TotalWinAmount;
			
			player.ApplyReward(reward);

			if (reward.Coins > 0)
			{
				GameLogic.Instance.AchievementsController.ApplyAchievementProgress(reward.Coins, AchievementKeys.SlotsEarnXCoins);
			}
			
			// Background music drops to half volume while the popup chain runs and is restored to
			// full volume in its last step.
			AudioGlobalManager.Instance.SetLocalVolumeValue(AudioType.Background, 0.5f);
		
			// Popup state for the ReachLevelX trigger is captured before the level-up screens run
			// and is handed to OpenPopups after them.
			Dictionary<string, object> state =
				GameLogic.Instance.PopupsManager.GetState(new List<string> { PopupsManagerTriggers.ReachLevelX });
			
			// The chain runs in this order: level-up screens, then ReachLevelX popups, then newly
			// unlocked bingo rooms, then newly unlocked slot rooms, then SlotCoinsBelowX popups. A
			// true result skips the next unlock step and clears its pending list. That true result
			// is passed on, so it also skips and clears the slot unlocks after it.
			return GameLogic.Instance.GoToLevelUps(player.LevelController.LelelUpItems)
				.OkTaskResult(() => GameLogic.Instance.PopupsManager.OpenPopups(PopupsManagerTriggers.ReachLevelX, state))
				.OkTaskResult(task =>
				{
					if(task.Result)
					{
						player.BingoUnlockController.NewUnlockedItems.Clear();
						return task;
					}
					return GameLogic.Instance.GoToNewUnlockedRooms(player.BingoUnlockController.NewUnlockedItems);
				})
				.OkTaskResult(task =>
				{
					if(task.Result)
					{
						player.SlotUnlockController.NewUnlockedItems.Clear();
						return task;
					}
					return Slot.GoToNewUnlockedRooms(player.SlotUnlockController.NewUnlockedItems);
				})
				.OkTaskResult(task =>
				{
					var r = task.Value;
					return GameLogic.Instance.PopupsManager.OpenPopups(PopupsManagerTriggers.SlotCoinsBelowX, null);
				})
				.OkTaskResult(task =>
				{
					AudioGlobalManager.Instance.SetLocalVolumeValue(AudioType.Background, 1.0f);
					screenCanvasGroup.interactable = true;
					return task;
				});
		}

		public void OnDestructor()
		{
		}

		private void SetMessageMachineName()
		{
			List<Slotmachine.Loby.Models.LobbyConfigItem> slotmachines = slotmachineController.Lobby;

			Slotmachine.Loby.Models.LobbyConfigItem activeMachine = slotmachines.FindElement(t =>
				t.Alias == slotmachineController.ActiveSlotmachine.Alias);

			int index = slotmachines.IndexOf(activeMachine);

			string infoSlotmachineName = activeMachine.Name;
		}
		
		/// <summary>
		/// Loads sounds, wires SlotUIManager to this screen and resets the bet, image, jackpot,
		/// message and paytable views for the active machine.
		/// </summary>
		private void Init()
		{
			if (slotmachineController == null)
			{
				return;
			}
			
			// Sounds load asynchronously from the active machine's bucket. The ambience loop
			// starts only if the screen is still active when loading finishes, and load errors go
			// to UCatchError.
			AudioManagerSimple.Instance.InitSounds(new List<string>
			{
				"slot_machine_button_click", "spin_1", "spin_2", "reels_stop", 
				"special_feature_announcement", "special_feature_spin", "small_win",
				"big_win", "mega_win", "anticipation_mode", "high_paying_symbol",
				"in_game_ambience"
			}, slotmachineController.ActiveSlotmachineBucketMask).OkVoid(() =>
			{
				if (gameObject.activeSelf)
				{
					AudioClip audio = AudioManagerSimple.Instance.GetCMSClip(new []{ "in_game_ambience" });
					AudioGlobalManager.GetAudioInstance("slotmachine.background").Play(
						audio, 
						AudioType.Background,
						0, true, 0f, 1.0f, null
						);
				}
			}).UCatchError("[AudioManagerSimple] Init");

			// Balance and level are passed as getters, so SlotUIManager reads the player's live
			// values each time rather than values captured at Init.
			SlotUIManager.Init(slotmachineController, this,
				() => GameLogic.Instance.PlayerStorage.CoinsBalance,
				() => GameLogic.Instance.PlayerStorage.Level);
			
			OnBetChange();
			
			// Passing true includes inactive children, so images that are hidden now also switch
			// to the active machine's bucket.
			BucketImage[] images = GetComponentsInChildren<BucketImage>(true);
			for (int i = 0; i < images.Length; ++i)
			{
				images[i].BucketName = slotmachineController.ActiveSlotmachineBucketMask;
				images[i].UpdateImage();
			}

			jackpotWidget.Init(slotmachineController.ActiveSlotmachine.Alias);
			
			SetMessageMachineName();
			isMaxBet = false;
			paytableWidget.SetClosedState();
		}

		public void SetUp(Slotmachine.Loby.SlotmachineController slotmachineController)
		{
			this.slotmachineController = slotmachineController;
		}

		public void UpdateAchievementIndicators()
		{
			int newComplitedAchievementsCount = GameLogic.Instance.AchievementsController.GetNewAchievementsCount();

			// The badge is shown only for a positive count; zero hides it and leaves the old text
			// in place.
			if (newComplitedAchievementsCount > 0)
			{
				achievementCountIndicator.gameObject.SetActive(true);
				achievementCountIndicatorText.text = newComplitedAchievementsCount.ToString();
			}
			else
			{
				achievementCountIndicator.gameObject.SetActive(false);
			}
		}

		public void OnBetMinusButtonClick()
		{
			SlotUIManager.BetMinusAction();
			isMaxBet = false;
		}
        
		public void OnBetPlusButtonClick()
		{
			SlotUIManager.BetPlusAction();
			isMaxBet = false;
		}
        
		public void OnBetMaxButtonClick()
		{
			SlotUIManager.BetMaxAction();
			isMaxBet = true;
		}
		
		public void OnSpinButtonClick()
		{
			SlotUIManager.SpinStopAction();
		}

		public void OnBackToLobbyClick()
		{
			// The controller returns to lobby state before the lobby screen builds its rooms from
			// it and is pushed.
			slotmachineController.GoLobby();
			
			SlotLobbyScreen lobbyScreen = ScreensContainer.Get<SlotLobbyScreen>("Screen.SlotLobby");
			lobbyScreen.CreateRooms(slotmachineController);
			ScreensContainer.Instance.PushScreen(lobbyScreen);
		}
	}
}
