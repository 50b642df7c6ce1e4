/*
 * Registers every BaseUI under this object once at Start. Each one is stretched to fill the
 * container, deactivated, appended to a list and, when it has a Key, indexed by that key. Lookups
 * go either through the key map or through an in-order scan of the list filtered by type and an
 * optional GameObject predicate. Prefabs instantiated at runtime go through the same registration.
 * OnInit completes after the first registration pass, so other code can wait for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TalreBex.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI.Canvas
{
	[Serializable]
	public class BaseUIContainer : MonoBehaviour
	{
		private CanvasGroup canvasGroup;
		private TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

		public Task OnInit
		{
			get
			{
				return tcs.Task;
			}
		}

		private readonly Dictionary<string, BaseUI> elementsMap = new Dictionary<string, BaseUI>();
		private readonly List<BaseUI> elementsList = new List<BaseUI>();

		[UsedImplicitly]
		protected virtual void Start()
		{
			// Prevents a second registration pass once initialization has completed.
			if (tcs.Task.IsCompleted)
				return;
			
			Init();
			tcs.TrySetResult(null);
		}

		[UsedImplicitly]
		protected virtual void OnDestroy()
		{
			elementsMap.Clear();
			elementsList.Clear();
			tcs = null;
		}

		[SerializeField]
		private GameObject[] prefabs;

		private void Init()
		{
			// canvasGroup is assigned last in Init, so a non-null value marks the pass as done.
			if (canvasGroup != null)
				return;

			ContentSizeFitter fitter = GetComponent<ContentSizeFitter>();
			HorizontalLayoutGroup layoutGroup = GetComponent<HorizontalLayoutGroup>();
			RectTransform containerRectTransform = GetComponent<RectTransform>();

			// The two layout components are switched off only when both are present, so they stop
			// resizing the container and its children after the stretching below.
			bool isNeedDisableLayouts = fitter && layoutGroup;
			if (isNeedDisableLayouts)
			{
				fitter.enabled = false;
				layoutGroup.enabled = false;
			}

			containerRectTransform.offsetMin = Vector2.zero;
			containerRectTransform.offsetMax = Vector2.zero;

			containerRectTransform.anchorMin = Vector2.zero;
			containerRectTransform.anchorMax = Vector2.one;

			containerRectTransform.pivot = new Vector2(0.5f, 0.5f);

			// Passing true includes inactive children, so elements that are hidden in the scene
			// are registered too.
			var elements = GetComponentsInChildren<BaseUI>(true);

			foreach (var element in elements)
			{
				InitUIElement(element);
			}

			canvasGroup = GetComponent<CanvasGroup>();
		}

		private void InitUIElement(BaseUI screen)
		{
			if (!string.IsNullOrEmpty(screen.Key))
			{
				// With a duplicate key, the later element replaces the earlier one in the map,
				// while both stay in the list.
				if (elementsMap.ContainsKey(screen.Key))
					TeldaRen.LLogger.Current.DebugFormat("[warn] screen container '{0}' already has key '{1}'", screen.name, screen.Key);

				elementsMap[screen.Key] = screen;
			}
			else
			{
				TeldaRen.LLogger.Current.DebugFormat("[warn] screen '{0}' hasn't key", screen.name);
			}

			elementsList.Add(screen);
			// Every registered element starts hidden and fills the container through zero offsets
			// and full anchors.
			screen.gameObject.SetActive(false);
			RectTransform childRectTransform = screen.GetComponent<RectTransform>();
			childRectTransform.anchoredPosition = Vector2.zero;
			childRectTransform.offsetMax = Vector2.zero;
			childRectTransform.offsetMin = Vector2.zero;

			childRectTransform.anchorMin = Vector2.zero;
			childRectTransform.anchorMax = Vector2.one;
		}

		private void DestroyUIElement(BaseUI uiElement)
		{
			if (uiElement != null)
			{
				// Unity destroys the object at the end of the frame, but it leaves both
				// collections at once.
				Destroy(uiElement.gameObject);

				// ReSharper disable once InvertIf
				if (!string.IsNullOrEmpty(uiElement.Key) && elementsMap.ContainsKey(uiElement.Key))
				{
					elementsMap.Remove(uiElement.Key);
				}

				elementsList.Remove(uiElement);
			}
		}

		public BaseUI GetUIElement([NotNull] string key)
		{
			// For duplicate keys this map lookup returns the last registered element; for an
			// unknown key it returns null.
			return elementsMap.ContainsKey(key) ? elementsMap[key] : null;
		}

		/// <summary>
		/// Constrained only to class, so an interface type can be requested; returns the first list
		/// element that passes the predicate and casts.
		/// </summary>
		public TUIBase GetUIElement<TUIBase>(Func<GameObject, bool> isMatchPrefabFunc = null) where TUIBase : class
		{
			for (int i = 0; i < elementsList.Count; i++)
			{
				if (isMatchPrefabFunc != null && !isMatchPrefabFunc(elementsList[i].gameObject))
				{
					continue;
				}

				var ui = elementsList[i] as TUIBase;

				if (ui != null)
				{
					return ui;
				}
			}

			return null;
		}

		public List<TUIBase> GetUIElements<TUIBase>() where TUIBase : BaseUI
		{
			var res = new List<TUIBase>();
			for (int i = 0; i < elementsList.Count; i++)
			{
				TUIBase vUIelements = elementsList[i] as TUIBase;

				if (vUIelements != null)
				{
					res.Add(vUIelements);
				}
			}

			return res;
		}

		/// <summary>
		/// Scans in registration order, so for a duplicate key this returns the first element,
		/// while the map lookup returns the last.
		/// </summary>
		public TUIBase GetUIElement<TUIBase>(string key, Func<GameObject, bool> isMatchPrefabFunc = null) where TUIBase : BaseUI
		{
			for (int i = 0; i < elementsList.Count; i++)
			{
				if (isMatchPrefabFunc != null && !isMatchPrefabFunc(elementsList[i].gameObject))
				{
					continue;
				}
				TUIBase ui = elementsList[i] as TUIBase;

				if (ui != null && ui.Key == key)
				{
					return ui;
				}
			}

			return null;
		}

		public List<TUIBase> GetUIElements<TUIBase>(string key) where TUIBase : BaseUI
		{
			List<TUIBase> vUiBaseslist = new List<TUIBase>();
			for (int i = 0; i < elementsList.Count; i++)
			{
				TUIBase vUIelements = elementsList[i] as TUIBase;

				if (vUIelements != null && vUIelements.Key == key)
				{
					vUiBaseslist.Add(vUIelements);
				}
			}

			return vUiBaseslist;
		}

		public void BlockInput()
		{
			// canvasGroup is set only by Init, so these depend on Start having run.
			canvasGroup.interactable = false;
		}

		public void UnblockInput()
		{
			canvasGroup.interactable = true;
		}

		public TUIBase InstatiateUIElement<TUIBase>(string key, Func<GameObject, bool> isMatchPrefabFunc = null) where TUIBase : BaseUI
		{
			GameObject prefab = prefabs.FindElement(go =>
			{
				if (isMatchPrefabFunc != null && !isMatchPrefabFunc(go))
				{
					return false;
				}

				TUIBase element = go.GetComponent<TUIBase>();
				return element != null && element.Key == key && StringHelpers.AreEqualWithNullEmpty(element.Key, key);
			});

			if (prefab != null)
			{
				GameObject popup = Instantiate(prefab);
				TUIBase childBase = popup.GetComponent<TUIBase>();
				// SetParent keeps the world transform, which can change local scale, hence the
				// reset to 1. InitUIElement then deactivates the element, so the caller must show
				// it.
				popup.transform.SetParent(gameObject.transform);

				popup.transform.localScale = new Vector3(1, 1, 1);
				InitUIElement(childBase);

				return childBase;
			}

			return null;
		}

		public TUIBase InstatiateUIElement<TUIBase>(Func<GameObject, bool> isMatchPrefabFunc = null) where TUIBase : BaseUI
		{
			GameObject prefab = prefabs.FindElement(go =>
			{
				if (isMatchPrefabFunc != null && !isMatchPrefabFunc(go))
				{
					return false;
				}

				TUIBase element = go.GetComponent<TUIBase>();
				return element != null;
			});

			if (prefab != null)
			{
				GameObject popup = Instantiate(prefab);
				TUIBase childBase = popup.GetComponent<TUIBase>();
				popup.transform.SetParent(gameObject.transform);

				popup.transform.localScale = new Vector3(1, 1, 1);
				InitUIElement(childBase);

				return childBase;
			}

			return null;
		}

		public TUIBase DestroyUIElement<TUIBase>(string key) where TUIBase : BaseUI
		{
			TUIBase uiElement = GetUIElement<TUIBase>(key);
			DestroyUIElement(uiElement);

			return null;
		}

		public TUIBase DestroyUIElement<TUIBase>() where TUIBase : BaseUI
		{
			TUIBase uiElement = GetUIElement<TUIBase>();
			DestroyUIElement(uiElement);

			return null;
		}
	}
}
