/*
 * Keeps a stack of BaseUI screens in which only the top one is shown, and exposes static lookups
 * that resolve through the current Instance. Awake registers the instance, Start completes
 * OnReady, and OnDestroy clears the instance. The static getters return null when no container
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
	/// <summary>
	/// container to manage <see cref="BaseUI"/> screens
	/// </summary>
	[Serializable]
	[RequireComponent(typeof (CanvasGroup))]
	public class ScreensContainer : BaseUIContainer
	{
		public static ScreensContainer Instance { get; private set; }

		private static TaskCompletionSource<object> Tcs = new TaskCompletionSource<object>();

		/// <summary>
		/// Before any container registers, this is the shared static task. Afterwards it is the
		/// instance's own OnInit.
		/// </summary>
		public static Task OnReady { get { return Instance == null ? Tcs.Task : Instance.OnInit; } }

		private readonly Stack<BaseUI> screenStack = new Stack<BaseUI>();

		[UsedImplicitly]
		private void Awake()
		{
			if (Instance != this) {
				Instance = this;
			}
			else if (Instance != null) {
				Instance.OnDestroy();
			}
		}

		[UsedImplicitly]
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (Instance == this) {
				Instance = null;
				// The next container signals again.
				if (Tcs.Task.IsCompleted) {
					Tcs = new TaskCompletionSource<object>();
				}
			}
		}

		[UsedImplicitly]
		protected override void Start()
		{
			base.Start();
			// Completes the task that was handed out through OnReady while Instance was null.
			Tcs.TrySetResult(null);
		}

		public BaseUI GetCurrentScreen()
		{
			if (screenStack.Count > 0) {
				return screenStack.Peek();
			}
			return null;
		}

		public void PushScreen(BaseUI newScreen)
		{
			// The previous screen is hidden but not popped, so PopScreen can show it again.
			if (screenStack.Count > 0) {
				var prevScreen = screenStack.Peek();
				prevScreen.Hide();
			}
			screenStack.Push(newScreen);
			newScreen.Show();
		}

		public void PushScreen(string key)
		{
			PushScreen(Get(key));
		}

		public void PopScreen()
		{
			// Needs at least two screens on the stack, because Stack.Pop and Stack.Peek throw
			// InvalidOperationException on an empty stack.
			var prevScreen = screenStack.Pop();
			prevScreen.Hide();

			var newScreen = screenStack.Peek();
			newScreen.Show();
		}

		public void ReplaceScreen(BaseUI newScreen)
		{
			// Swaps only the top screen and leaves the ones below untouched. Requires a non-empty
			// stack.
			var prevScreen = screenStack.Pop();
			prevScreen.Hide();

			screenStack.Push(newScreen);
			newScreen.Show();
		}

		public void ReplaceScreen(string key)
		{
			ReplaceScreen(Get(key));
		}

		public new static BaseUI Get(string key)
		{
			if (Instance != null) {
				return Instance.GetPopupByTemplate(key);
			}
			// ReSharper disable once ExpressionIsAlwaysNull
			return null;
		}

		public new static TPopup Get<TPopup>(string key) where TPopup : BaseUI
		{
			var go = Get(key);
			return go as TPopup;
		}

		BaseUI GetPopupByTemplate(string key)
		{
			return GetUIElement(key);
		}

		/// <summary>
		/// delete a View
		/// </summary>
		/// <typeparam name="TPopup">the View component in the prefab</typeparam>
		/// <param name="key">name of the element</param>
		public static void DestroyScreen<TPopup>(string key) where TPopup : BaseUI
		{
			if (Instance != null) {
				Instance.DestroyUIElement<TPopup>(key);
			}
		}

		public static TPopup GeScreen<TPopup>(string key) where TPopup : BaseUI
		{
			if (Instance != null) {
				var component = Instance.GetUIElement<TPopup>(key);
				if (component == null) {
					// Falls back to creating the element when none is found, so callers get either
					// the existing instance or a new one.
					component = Instance.InstatiateUIElement<TPopup>(key);
				}
				return component;
			}
			return null;
		}
	}
}
