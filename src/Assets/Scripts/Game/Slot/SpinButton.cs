/*
 * Animated spin button with Spin, Stop and Auto skins. A tap (pointer down then up on the button)
 * raises StateChanged. In Spin state, a downward drag at least 20 pixels from the press point
 * pulls the button down, switches to Auto and raises AutoSpinEnabled. SetButtonState sets the
 * interactivity of the linked canvas groups, the screen-sleep setting and the sprite, and
 * TweenToStart springs the button back. IsPointerDown, CurrentState and both events come from
 * SpinButtonBase.
 */
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using TalreBex.Helpers;
using Slotmachine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Game.Slot
{
	public class SpinButton : SpinButtonBase
	{
		/// <summary>
		/// These groups are made interactable only in Spin state and are locked in Stop and Auto.
		/// </summary>
		[SerializeField]
		private CanvasGroup[] canvasGroups;

		[SerializeField]
		private RectTransform wholeButton;
		[SerializeField]
		private RectTransform spring;
		[SerializeField]
		private Button spinButton;
		[SerializeField]
		private Sprite spinNormal;
		[SerializeField]
		private Sprite stopNormal;
		[SerializeField]
		private Sprite autoNormal;
		[SerializeField]
		private Sprite spinPress;
		[SerializeField]
		private Sprite stopPress;
		[SerializeField]
		private Sprite autoPress;

		private float offsetY;
		private Vector2 tempPos;
		private const float distanceY = 0.4f;

		/// <summary>
		/// Kept so a new spring-back or a drag can kill the running tween before changing position
		/// and scale.
		/// </summary>
		private Sequence tweenToStart;

		private void OnButtonClick()
		{
			if (StateChanged != null)
			{
				StateChanged.Invoke();
			}
		}

		public override void SetButtonState(SpinButtonState state)
		{
			CurrentState = state;
			
			switch (state)
			{
				case SpinButtonState.Spin:
					foreach (CanvasGroup buttonState in canvasGroups)
					{
						buttonState.interactable = true;
					}

					// Spin and Stop let the device sleep; Auto keeps it awake through
					// SetAutoButtonView.
					DeviceHelper.SetScreenNeverSleep(false);
					spinButton.image.sprite = spinNormal;
					TweenToStart();
					break;

				case SpinButtonState.Stop:
					foreach (CanvasGroup buttonState in canvasGroups)
					{
						buttonState.interactable = false;
					}

					DeviceHelper.SetScreenNeverSleep(false);
					spinButton.image.sprite = stopNormal;
					// The click sound plays on entering Stop, not on entering Spin or Auto.
					AudioManagerSimple.Instance.PlayCMSClip("slot_machine_button_click");
					TweenToStart();
					break;

				case SpinButtonState.Auto:
					foreach (CanvasGroup buttonState in canvasGroups)
					{
						buttonState.interactable = false;
					}

					SetAutoButtonView(true);
					break;
			}

			UpdateSpinButtonSkin();
		}

		private void TweenToStart()
		{
			StopTween();
			tweenToStart = DOTween.Sequence();

			// The three tweens are joined, so they run together for 0.2 s: the button returns to y
			// 2.8 and the spring returns to scale 1.
			tweenToStart.Join(wholeButton.DOAnchorPosY(2.8f, 0.2f).SetEase(Ease.InOutBounce));
			tweenToStart.Join(spring.DOScaleX(1, 0.2f).SetEase(Ease.InOutBounce));
			tweenToStart.Join(spring.DOScaleY(1, 0.2f).SetEase(Ease.InOutBounce));
		}

		private void StopTween()
		{
			if (tweenToStart != null)
			{
				tweenToStart.Kill();
				tweenToStart = null;
			}
		}

		public override void SetAutoButtonView(bool highlighted)
		{
			// Keeps the device screen awake during auto-spin and shows the auto sprite.
			DeviceHelper.SetScreenNeverSleep(true);
			spinButton.image.sprite = autoNormal;
		}

		[UsedImplicitly]
		private void Start()
		{
			SetButtonState(SpinButtonState.Spin);
		}

		public void OnDrag(BaseEventData e)
		{
			// Drags count only while a press that began on the button is held and the state is
			// Spin.
			if (!IsPointerDown || CurrentState != SpinButtonState.Spin)
			{
				return;
			}

			PointerEventData pointerEventData = (PointerEventData) e;
			// Only a downward move in this event (negative delta y) can trigger auto-spin.
			if (pointerEventData.delta.y >= 0)
			{
				return;
			}
			
			// The distance is measured from the original press point, so 25 pixels passes this
			// check and 15 returns.
			float fullPressDist = Vector2.Distance(pointerEventData.pressPosition, pointerEventData.position);

			if (fullPressDist < 20f)
			{
				return;
			}

			// Kills any spring-back, then snaps the button to y -25 and squashes the spring to 0.8
			// by 1.5.
			StopTween();
			Vector3 newPos =
				new Vector3(wholeButton.localPosition.x, -25f, wholeButton.localPosition.z);
			wholeButton.localPosition = newPos;
			spring.localScale = new Vector2(0.8f, 1.5f);

			// Clearing the press here stops the coming pointer-up from also firing StateChanged as
			// a tap.
			IsPointerDown = false;
			SetButtonState(SpinButtonState.Auto);

			if (AutoSpinEnabled != null)
			{
				AutoSpinEnabled.Invoke();
			}
		}

		public void OnPointerDown(BaseEventData e)
		{
			IsPointerDown = true;
			UpdateSpinButtonSkin();
		}

		public void OnPointerUp(BaseEventData e)
		{
			if (IsPointerDown)
			{
				IsPointerDown = false;
				OnButtonClick();
				UpdateSpinButtonSkin();
			}
		}

		public void OnPointerExit(BaseEventData e)
		{
			// Leaving the button cancels the press, so releasing outside it does not count as a
			// click.
			IsPointerDown = false;
			
			// In Auto the button stays in its pulled-down pose instead of springing back.
			if (CurrentState != SpinButtonState.Auto)
			{
				TweenToStart();
			}

			UpdateSpinButtonSkin();
		}

		private void UpdateSpinButtonSkin()
		{
			switch (CurrentState)
			{
				case SpinButtonState.Spin:
					spinButton.image.sprite = IsPointerDown ? spinPress : spinNormal;
					break;
				
				case SpinButtonState.Stop:
					spinButton.image.sprite = IsPointerDown ? stopPress : stopNormal;
					break;
				
				case SpinButtonState.Auto:
					spinButton.image.sprite = IsPointerDown ? autoPress : autoNormal;
					break;
			}
		}
	}
}
