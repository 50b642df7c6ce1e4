using DG.Tweening;
using SpicyPixel.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
	/// <summary>
	/// base class for "on/off" behaviour, uses <see cref="Task"/> in Animation methods.
	/// </summary>
	public class ShowBehaviour : MonoBehaviour
	{
		private Task showTask;
		private Task hideTask;
		/// <summary>
		/// Null until the first Show, so WaitHide or the wait methods throw before that. It is
		/// recreated on each show cycle so that waiters complete on that cycle's Hide.
		/// </summary>
		private TaskCompletionSource<object> hideSource;
		
		protected ShowStateType showState = ShowStateType.Hide;

		/// <summary>
		/// is element visible
		/// </summary>
		public ShowStateType ShowState { get { return showState; } }

		private Task DelayTask(float delay)
		{
			return UnityThread.Factory.StartNew(DelayCoroutine(delay));
		}

		private IEnumerator DelayCoroutine(float delay)
		{
			yield return new WaitForSeconds(delay);
		}

		/// <summary>
		/// method to show the object
		/// </summary>
		public Task Show()
		{
			// States go Hide, OnShowing, Visible, OnHidding, then Hide again. A repeat call during
			// a transition returns the running task. Reversing mid-transition returns a faulted
			// task instead.
			if (showState == ShowStateType.OnShowing) {
				return showTask;
			}
			if (showState == ShowStateType.Visible) {
				return Task.FromResult(default(object));
			}
			if (showState == ShowStateType.OnHidding) {
				return new Exception("ShowBehaviour. Show on Hidding").ToTask();
			}
			hideSource = new TaskCompletionSource<object>();
			showState = ShowStateType.OnShowing;
			OnShowing();
			return showTask = ShowAnimation().OkVoid(() =>
			{
				showState = ShowStateType.Visible;
				OnShown();
			});
		}

		public Task ShowAndWaitHide(float autoHideTime = -1)
		{
			// Completes when the element is hidden, not when it is shown. With autoHideTime <= 0
			// it waits for some other caller to Hide.
			return Show().OkVoid(() =>
			{
				if (autoHideTime > 0) {
					// The Hide task is not observed here, so a failed auto-hide goes unreported.
					DelayTask(autoHideTime).OkVoid(() => Hide());
				}
			})
			.OkTaskVoid(() => hideSource.Task);
			
		}
		
		public Task HideAndWait(float autoShowTime = -1)
		{
			return Hide().OkVoid(() =>
			{
				if (autoShowTime > 0) {
					DelayTask(autoShowTime).OkVoid(() => Show());
				}
			})
			.OkTaskVoid(() => hideSource.Task);
		}

		public Task WaitHide()
		{
			return hideSource.Task;
		}

		public Task WaitTransitionEnd()
		{
			if (showState == ShowStateType.OnShowing) {
				return showTask;
			}
			if (showState == ShowStateType.OnHidding) {
				return hideTask;
			}
			return Task.FromResult(default(object));
		}

		/// <summary>
		/// method to hide the object
		/// </summary>
		public Task Hide()
		{
			if (showState == ShowStateType.OnHidding) {
				return hideTask;
			}
			if (showState == ShowStateType.Hide) {
				return Task.FromResult(default(object));
			}
			if (showState == ShowStateType.OnShowing) {
				return new Exception("ShowBehaviour. Hide on Showing").ToTask();
			}
			showState = ShowStateType.OnHidding;
			OnHiding();
			return hideTask = HideAnimation().OkVoid(() =>
			{
				// State is set before OnHided so the override sees Hide. An exception from OnHided
				// faults the waiters instead of escaping the continuation.
				showState = ShowStateType.Hide;
				try {
					OnHided();
					hideSource.TrySetResult(null);
				}
				catch (Exception e) {
					hideSource.TrySetException(e);
				}
			});
		}

		#region Template -> Hides/Shows the element

		/// <summary>
		/// called on the start of <see cref="Show"/>
		/// </summary>
		protected virtual void OnShowing() { }
		/// <summary>
		/// called on the end of <see cref="Show"/>
		/// </summary>
		protected virtual void OnShown() { }
		/// <summary>
		/// called on the start of <see cref="Hide"/>
		/// </summary>
		protected virtual void OnHiding() { }
		/// <summary>
		/// called on the end of <see cref="Hide"/>
		/// </summary>
		protected virtual void OnHided() { }
		/// <summary>
		/// called in <see cref="Show"/> and must return task of show animation
		/// </summary>
		protected virtual Task ShowAnimation()
		{
			return Task.FromResult(default(object));
		}
		/// <summary>
		/// called in <see cref="Hide"/> and must return task of hide animation
		/// </summary>
		protected virtual Task HideAnimation()
		{
			return Task.FromResult(default(object));
		}
		#endregion
	}
}
