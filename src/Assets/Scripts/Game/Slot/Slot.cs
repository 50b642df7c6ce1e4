/*
 * Static entry points that move the game between the slot lobby, new-room unlock popups and
 * individual slot machines, each returning a Task chained through TaskHelpersThen. SetUp passes
 * the fetched game configuration and the player's rigged progress to the shared
 * SlotmachineController. The other methods then use that controller for lobby items and machine
 * loading. Unlocked rooms are offered one popup at a time, and accepting one leads into GoToSlot,
 * which shows a transitional download screen before the slot screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Screens;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.Storage;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using UnityEngine;

namespace Assets.Scripts.Game.Slot
{
	public class Slot
	{
		public static Task
			SetUp()
		{
			GameConfigurationData gameConfiguration = GameLogic.Instance.AppFetcher.GameConfiguration;
			SlotmachineController slotmachineController = GameLogic.Instance.SlotmachineController;
			SlotConfig config = new SlotConfig
			{
				Lobby = gameConfiguration.SlotmachineLobby,
				Bets = gameConfiguration.Bets,
				Version = gameConfiguration.Version,
				RiggedSettings = gameConfiguration.RiggedSettings
			};
			PlayerStat playerStat = new PlayerStat
			{
				IsRiggedComplete = GameLogic.Instance.AppFetcher.PlayerData.IsRiggedComplete,
				RiggedCount = GameLogic.Instance.AppFetcher.PlayerData.RiggedCount
			};
			return slotmachineController.SetConfig(config, playerStat);
		}

		
		
		public static Task
			GoToSlotLobby()
		{
			// Two chained steps: first the lobby state is refreshed, unused assets are unloaded
			// and the controller switches to the lobby; then the entry is tracked and the lobby
			// screen is built and pushed.
			return TaskHelpersThen.OkVoid(TaskHelpersThen.OkVoid(TaskBuilder.Ready, delegate ()
			{
				TalreBex.BucketStorageUI.BucketStorageManager.Instance.Refresh();
				GameLogic.Instance.SetSettingsOnLobby();
				Resources.UnloadUnusedAssets();
				GameLogic.Instance.SlotmachineController.GoLobby();
			}, null), delegate ()
			{
				EventTrackingManager.LobbyEntered("slot");
				SlotLobbyScreen screen = ScreensContainer.Get<SlotLobbyScreen>("Screen.SlotLobby");
				screen.CreateRooms(GameLogic.Instance.SlotmachineController);
				ScreensContainer.Instance.PushScreen(screen);
			}, null);
		}

		public static Task<BoolClass>
			GoToNewUnlockedRooms(List<LobbyConfigItem> newUnlockedItems)
		{
			// Null or empty input resolves to false at once, which is also where the recursion
			// ends once every offered room has been declined.
			if(newUnlockedItems == null||newUnlockedItems.Count == 0)
			{
				return Task.FromResult<BoolClass>(false);
			}
			// The list is consumed from the front and changed in place. Example: for [A, B, C],
			// declining A removes it and recurses on [B, C]; accepting B enters that slot, clears
			// the list and passes true up to the caller.
			return TaskHelpersThen.OkTaskResult<BoolClass, BoolClass>(
				GoToNewUnlockedRoom(newUnlockedItems[0]), delegate(Task<BoolClass> task)
				{
					if (task.Result)
					{
						newUnlockedItems.Clear();
						return task;
					}
					newUnlockedItems.RemoveAt(0);
					return GoToNewUnlockedRooms(newUnlockedItems);
				}, null);
		}

		private static Task<BoolClass>
			GoToNewUnlockedRoom(LobbyConfigItem room)
		{
			Assets.Scripts.UI.Popups.UnlockedPopup unlockPopup = PopupsContainer.Get<Assets.Scripts.UI.Popups.UnlockedPopup>("Popup.UnlockedRoom");
			unlockPopup.SetData(room);
			return TaskHelpersThen.OkTaskResult<BoolClass>(unlockPopup.ShowAndWaitHidePopup(), delegate ()
			{
				// Only an Ok press enters the room, and true is produced after GoToSlot's task, so
				// the caller stops offering further rooms.
				if(unlockPopup.ButtonPressed == PopupResult.Ok)
				{
					return TaskHelpersThen.OkResult<BoolClass>(GoToSlot(room),
						()=>
						{
							return true;
						}, null);
				}

				return Task.FromResult<BoolClass>(false);
			}, null);
		}

		public static Task
			GoToSlot(LobbyConfigItem lobbyItem)
		{
			SlotmachineController slotmachineController = GameLogic.Instance.SlotmachineController;
			TransitionalScreen transitionalScreen = ScreensContainer.Get<TransitionalScreen>("Screen.Transitional");
			DownloadBucketProgress progress = new DownloadBucketProgress();
			transitionalScreen.SetDownloadProgress(progress);
			ScreensContainer.Instance.PushScreen(transitionalScreen);
			// The progress object is shared with the transitional screen. The order is: load the
			// machine, let the transitional screen complete and end, and only then push the slot
			// screen set up with the controller.
			return TaskHelpersThen.OkVoid(TaskHelpersThen.OkTaskVoid(slotmachineController.LoadSlotmachine(lobbyItem, progress), () => transitionalScreen.CompleteAndWaitEnd()), delegate ()
			{
				SlotScreen screen = ScreensContainer.Get<SlotScreen>("Screen.Slot");
				screen.SetUp(slotmachineController);
				ScreensContainer.Instance.PushScreen(screen);
			}, null);
		}
	}
}
