/*
 * Announces a newly unlocked room. SetData takes either a bingo or a slot lobby config, sets the
 * room name, and points the bucket image at that room's logo in the matching bucket. Showing plays
 * the unlock sound first, and hiding clears the name and releases the image.
 */
using System;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.UI.Canvas;
using Slotmachine.Loby.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
	public class UnlockedPopup : BasePopup
	{
		[SerializeField] private Text roomText;
		[SerializeField] private BucketImage bucketImage;

		protected override void OnHided()
		{
			base.OnHided();
			this.roomText.text = string.Empty;
			this.bucketImage.UnsubscribeAndClean();
		}

		public void SetData(object unclockData)
		{
			// A null value or any other type falls through to the exception below.
			if (unclockData is BingoLobbyConfigItem)
			{
				var bingoUnlockConfig = unclockData as BingoLobbyConfigItem;

				roomText.text = bingoUnlockConfig.Name;

				// Bingo icon names are built from the alias, so alias "x" loads
				// "ui_collection_icon_x" from the bingo links bucket.
				bucketImage.ImageName = String.Format("ui_collection_icon_{0}", bingoUnlockConfig.Alias);
				bucketImage.BucketName = GameLogic.Instance.AppFetcher.BingoStorage.LinksBucketListName;
				bucketImage.UpdateImage();
				bucketImage.UpdateOnChange = true;
			}
			else if (unclockData is LobbyConfigItem)
			{
				LobbyConfigItem slotUnlockConfig = unclockData as LobbyConfigItem;

				roomText.text = slotUnlockConfig.Name;

				// Slot logos use a name that the slot controller resolves from a fixed prefix and
				// the alias.
				bucketImage.ImageName = GameLogic.Instance.SlotmachineController.GetBucketItemNameForLobbyItem("slot_island_unlock_logo", slotUnlockConfig.Alias);
				bucketImage.BucketName = GameLogic.Instance.SlotmachineController.LobbyBucketListName;
				bucketImage.UpdateImage();
				bucketImage.UpdateOnChange = true;
			}
			else
			{
				throw new Exception("not valid input");
			}
		}

		protected override void OnShowing()
		{
			PlaySoundLevelUp();
			base.OnShowing();
		}

		private void PlaySoundLevelUp()
		{
			string pathLevelUpClip = SoundManger.Instance.GetPath("General.UnlockContent");
			var clip = AudioGlobalManager.Instance.Audio.GetAudioClip(pathLevelUpClip);

			var sound = AudioGlobalManager.GetAudioInstance("general.popupappear");
			sound.Play(clip, TalreBex.AssetsManagment.AudioType.Effect);
		}
	}
}
