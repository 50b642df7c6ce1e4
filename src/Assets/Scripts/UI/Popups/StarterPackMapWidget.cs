/*
 * Lobby widget that polls the popup instance supplied by Init every frame through Update. While
 * the instance reports a fast-link button, the holder is shown with its animation and a countdown;
 * otherwise the holder is hidden. OnButtonPress opens that popup through the popups manager, under
 * the same condition.
 */
using System;
using Assets.Scripts.Game.Popups;

using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Popups
{
	public class StarterPackMapWidget : MonoBehaviour, IFastLobbyButton
	{
		public string Type { get { return string.Empty; } }
		public string Template { get { return string.Empty; } }
		public PopupInstance PopupInstance { get {  return popupInstance; } }
		
		[SerializeField] private Text timerText;
		[SerializeField] private AnimationPlayer animationPlayer;
		[SerializeField] private RectTransform holderRt;
		[SerializeField] private RectTransform titleImageRt;
		
		private PopupInstance popupInstance;
		
		[UsedImplicitly]
		private void Update()
		{
			UpdateState();
		}
		
		public void Init(PopupInstance popupInstance)
		{
			this.popupInstance = popupInstance;
		}

		public void UpdateState()
		{
			// Before Init, nothing is shown or changed.
			if (popupInstance == null)
				return;

			var hasFastLink = popupInstance.IsHasFastLinkButton();
			
			if (hasFastLink)
			{
				// The animation start and the title choice happen only on the hidden-to-shown
				// change, not every frame. The title image appears only for config type
				// "starter_pack".
				if (!holderRt.gameObject.activeSelf)
				{
					holderRt.gameObject.SetActive(true);
					animationPlayer.Play();

					var type = popupInstance.Config.Type;
					titleImageRt.gameObject.SetActive(type == "starter_pack");
				}

				var secondsLeft = popupInstance.SecondsLeft();
				var timeSpan = TimeSpan.FromSeconds(secondsLeft);
				// Whole days are counted into the hours. 90000 seconds (25 hours) therefore displays as
				// "25:00:00".
				var format = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
				timerText.text = format;
			}
			else
			{
				// Stopping the animation before deactivating mirrors the start step above, and it
				// runs once per shown-to-hidden change.
				if (holderRt.gameObject.activeSelf)
				{
					animationPlayer.Stop();
					holderRt.gameObject.SetActive(false);
				}
			}
		}

		public void OnButtonPress()
		{
			if (popupInstance == null)
				return;

			var hasFastLink = popupInstance.IsHasFastLinkButton();
			
			if (hasFastLink)
			{
				GameLogic.Instance.PopupsManager
					.GetPopup(popupInstance)
					.Show();
			}
		}
	}
}
