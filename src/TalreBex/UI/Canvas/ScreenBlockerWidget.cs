/*
 * Drives a full-screen overlay made of three nested, reference-counted layers (a click blocker, a
 * fader and a spinner), whose add and remove handlers are bound to event-hub ids. Obscuring raises
 * the blocking add id, and a long-running process raises the obscuring add id, so one process
 * switches all three layers on and each remove mirrors its add. Popup and transition methods move
 * the overlay in sibling order and animate the fader's alpha with DOTween, running coroutines as
 * tasks on the Unity thread. OnReady completes in Start, once the fader image is cached.
 */
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.Event;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 1591
namespace TalreBex.UI.Canvas
{
	public class ScreenBlockerWidget : MonoBehaviour
	{
		public float FaderDefaultValue;
		public GameObject Blocker;
		public GameObject Fader;
		public GameObject Spinner;
		public UnitySWF.SWF.AnimationPlayer LoaderSWF;
		/// <summary>
		/// Counts of open requests per layer. A layer turns on when its count goes from 0 to 1 and
		/// turns off when the count returns to 0.
		/// </summary>
		private int screenBlockingActions;
		private int screenObscuringActions;
		private int longRuningProcesses;
		private EventDrivenComponent eventDrivenComponent = new EventDrivenComponent();
		private RectTransform rectTransform;
		private Image faderImage;
		private const float TransitionTime = 0.5f;
		/// <summary>
		/// Static, so OnReady can be awaited before any instance exists. OnDestroy swaps in a fresh
		/// source for the next widget.
		/// </summary>
		private static TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();
		/// <summary>
		/// Polled by ScreenTransitionStartAnimation, which keeps the spinner up until this becomes
		/// true.
		/// </summary>
		private bool isTransitionEnd;
		private Task screenTransitionStartTask;
		/// <summary>
		/// API instance of the singleton.
		/// </summary>
		public static ScreenBlockerWidget Instance { get; private set; }

		[UsedImplicitly]
		private void Awake()
		{
			// Starts with every layer hidden and every counter at zero, whatever state the prefab
			// was saved with.
			Reset();
			eventDrivenComponent.Initialize(this);
			Instance = this;
		}

		public static Task OnReady { get { return _tcs.Task; } }

		[UsedImplicitly]
		private void OnDestroy()
		{
			if (eventDrivenComponent != null) {
				eventDrivenComponent.Destroy();
				eventDrivenComponent = null;
			}
			_tcs = new TaskCompletionSource<object>();
		}

		[UsedImplicitly]
		private void Start()
		{
			rectTransform = GetComponent<RectTransform>();
			faderImage = Fader.GetComponent<Image>();
			// faderImage is assigned just above, so fade and transition methods are usable once
			// this task completes.
			_tcs.TrySetResult(null);
		}

		public void Reset()
		{
			Fader.SetActive(false);
			Spinner.SetActive(false);
			if (LoaderSWF != null && LoaderSWF.IsPlaying) {
				LoaderSWF.Stop();
			}
			Blocker.SetActive(false);
			longRuningProcesses = 0;
			screenBlockingActions = 0;
			screenObscuringActions = 0;
		}

		public void SetFaderTransperency(float alpha)
		{
			var fadeColor = faderImage.color;
			fadeColor.a = alpha;
			faderImage.color = fadeColor;
		}

		public Tween FadeInAnimation(float duration = TransitionTime)
		{
			SetFaderTransperency(0);
			return faderImage.DOFade(FaderDefaultValue, duration);
		}

		public Tween FadeOutAnimation(float duration = TransitionTime)
		{
			// Restoring FaderDefaultValue after fading to 0 leaves the fader at its default alpha
			// the next time it is shown.
			return faderImage.DOFade(0, duration).OnComplete(() => SetFaderTransperency(FaderDefaultValue));
		}

		#region screen blocker

		[UsedImplicitly]
		[EventListener("2000")]
		private void AddScreenBlockingAction()
		{
			screenBlockingActions++;
			// Nested requests only count. With two blocking actions, removing one leaves the count
			// at 1 and the blocker stays active.
			if (screenBlockingActions == 1) {
				Blocker.SetActive(true);
			}
		}

		[UsedImplicitly]
		[EventListener("2001")]
		private void RemoveScreenBlockingAction()
		{
			screenBlockingActions--;
			if (screenBlockingActions == 0) {
				Blocker.SetActive(false);
			}
		}

		[UsedImplicitly]
		[EventListener("2002")]
		private void AddScreenObscuringAction()
		{
			// Raises the id that AddScreenBlockingAction listens on, so obscuring also blocks
			// input. RemoveScreenObscuringAction raises the matching remove id.
			EventHub.Instance.RaiseEvent("2000");
			screenObscuringActions++;
			if (screenObscuringActions == 1) {
				Fader.SetActive(true);
			}
		}

		[UsedImplicitly]
		[EventListener("2003")]
		private void RemoveScreenObscuringAction()
		{
			screenObscuringActions--;
			EventHub.Instance.RaiseEvent("2001");
			if (screenObscuringActions == 0) {
				Fader.SetActive(false);
			}
		}

		#endregion

		#region long running process blocker

		[UsedImplicitly]
		[EventListener("2004")]
		private void AddLongRuningProcess()
		{
			EventHub.Instance.RaiseEvent("2002");
			longRuningProcesses++;
			if (longRuningProcesses == 1) {
				Spinner.SetActive(true);

				if (LoaderSWF != null) {
					LoaderSWF.Play();
				}
				rectTransform.SetAsLastSibling();
			}
		}

		[UsedImplicitly]
		[EventListener("2005")]
		private void RemoveLongRuningProcess()
		{
			longRuningProcesses--;
			EventHub.Instance.RaiseEvent("2003");

			if (longRuningProcesses == 0) {
				Spinner.SetActive(false);

				if (LoaderSWF != null) {
					LoaderSWF.Stop();
				}
				// Places the overlay second to last: with 5 children it moves to index 3, leaving
				// one sibling above it.
				rectTransform.SetSiblingIndex(rectTransform.parent.childCount - 2);
			}
		}

		#endregion

		#region popup handler

		[UsedImplicitly]
		[EventListener("2006")]
		private void OnPopupAppeared(float alpha = 0.8f)
		{
			// The default alpha is 0.8. The raised id is the one AddScreenObscuringAction listens
			// on, so the fader is activated through the obscuring count.
			SetFaderTransperency(alpha);
			EventHub.Instance.RaiseEvent("2002");
			rectTransform.SetAsLastSibling();
		}

		[UsedImplicitly]
		[EventListener("2007")]
		private void OnPopupDisappeared()
		{
			// Steps the overlay one place down in sibling order rather than to a fixed index.
			rectTransform.SetSiblingIndex(rectTransform.GetSiblingIndex() - 1);
			EventHub.Instance.RaiseEvent("2003");
			Resources.UnloadUnusedAssets();
		}
		#endregion

		#region screen transitions API
		
		public Task ScreenTransitionStartTask()
		{
			isTransitionEnd = false;
			rectTransform.SetAsLastSibling();
			Fader.SetActive(true);
			// The task is kept so that ScreenTransitionEndTask can wait for the fade-in to finish.
			screenTransitionStartTask = UnityThread.Factory.StartNew(ScreenTransitionStartAnimation());
			return screenTransitionStartTask;
		}

		public Task ScreenTransitionEndTask()
		{
			var prevTask = screenTransitionStartTask ?? Task.FromResult(default(object));
			// Set before waiting, so the start coroutine leaves its loop and prevTask can
			// complete.
			isTransitionEnd = true;
			Fader.SetActive(true);
			return prevTask.OkTaskVoid(() => UnityThread.Factory.StartNew(ScreenTransitionEndAnimation()));
		}

		public void EndScreenTransition()
		{
			isTransitionEnd = true;
		}

		public Task WhiteTransitionStart()
		{
			return UnityThread.Factory.StartNew(WhiteTransitionStartIenumerator());
		}

		public Task WhiteTransitionEnd()
		{
			return UnityThread.Factory.StartNew(WhiteTransitionEndIenumerator());
		}

		IEnumerator WhiteTransitionStartIenumerator()
		{
			Fader.SetActive(true);
			// Fades from white at alpha 0 to alpha 1. WhiteTransitionEndIenumerator restores black
			// at FaderDefaultValue.
			faderImage.color = new Color(1f, 1f, 1f, 0f);
			yield return faderImage.DOFade(1f, 0.5f).WaitForCompletion();
		}

		IEnumerator WhiteTransitionEndIenumerator()
		{
			yield return faderImage.DOFade(0f, 0.5f).WaitForCompletion();
			Fader.SetActive(false);
			faderImage.color = new Color(0f, 0f, 0f, FaderDefaultValue);
		}

		IEnumerator ScreenTransitionStartAnimation()
		{
			faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, 0f);
			yield return faderImage.DOFade(1f, 0.5f).WaitForCompletion();
			Spinner.SetActive(true);
			if (LoaderSWF != null) {
				LoaderSWF.Play();
			}
			// Yields every tick until EndScreenTransition or ScreenTransitionEndTask sets the
			// flag.
			while (!isTransitionEnd) {
				yield return FiberInstruction.YieldToAnyFiber;
			}
			Spinner.SetActive(false);
			if (LoaderSWF != null) {
				LoaderSWF.Stop();
			}

		}

		IEnumerator ScreenTransitionEndAnimation()
		{
			faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, 1f);
			yield return faderImage.DOFade(0f, 0.5f).WaitForCompletion();
			Fader.SetActive(false);
			// Keeps the current RGB and resets only the alpha, to the default, for the next use.
			faderImage.color = new Color(faderImage.color.r, faderImage.color.g, faderImage.color.b, FaderDefaultValue);
		}
		#endregion

		/// <summary>
		/// click handler on faders. Closes the last popup in the stack if the popups container exists
		/// </summary>
		public void OnFaderPressed()
		{
			if (PopupsContainer.Instance != null) {
				PopupsContainer.Instance.CloseLastPopup();
			}
		}

	}
}
