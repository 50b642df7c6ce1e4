/*
 * Keeps a reusable pool of item views under ItemContainer inside a ScrollRect. Fill hides every
 * child and instantiates only as many extra prefab copies as the data needs. It then activates the
 * first data.Count children and passes each to the init callback with its data item. Surplus
 * children stay hidden for reuse, and RemoveAt only deactivates, so ItemsCount counts hidden
 * children too.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI {
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollList : MonoBehaviour {
		public RectTransform ItemContainer;
		private ScrollRect mScrollRect;

		/// <summary>
		/// Counts all children, active or hidden.
		/// </summary>
		public int ItemsCount {
			get { return ItemContainer.childCount; }
		}

		[UsedImplicitly]
		private void Awake() {
			mScrollRect = GetComponent<ScrollRect>();
		}

		public void AddElement(Transform element) {
			element.SetParent(ItemContainer, false);
		}

		public void Fill<TData, TElement>(List<TData> data, TElement prefab, Action<TElement, TData> initFunction)
			where TElement : MonoBehaviour {
			Clear();
			// For example, 3 children and 5 data items instantiate 2 more; 5 children and 3 items
			// create none and leave the last 2 hidden.
			if (data.Count > ItemsCount) {
				var countNewItems = data.Count - ItemsCount;
				for (var i = 0; i < countNewItems; ++i) {
					var ins = DefaultInstantiate(prefab);
					AddElement(ins.Transform);
				}
			}

			for (var i = 0; i < data.Count; ++i) {
				ItemContainer.GetChild(i).gameObject.SetActive(true);
				// GetComponent<TElement> is called on each child, so every child used here needs a
				// TElement.
				initFunction(ItemContainer.GetChild(i).GetComponent<TElement>(), data[i]);
			}
		}

		private InstantiatedElement<TElement> DefaultInstantiate<TElement>(TElement prefab)
			where TElement : MonoBehaviour {
			var element = Instantiate(prefab);
			return new InstantiatedElement<TElement> {
				Element = element,
				Transform = element.GetComponent<RectTransform>()
			};
		}

		public struct InstantiatedElement<TElement> where TElement : MonoBehaviour {
			public TElement Element;
			public RectTransform Transform;
		}

		/// <summary>
		/// Returns null for an out-of-range index. Otherwise it hides the child and returns it,
		/// leaving it in the container.
		/// </summary>
		public RectTransform RemoveAt(int index) {
			if (index < 0 || index >= ItemContainer.childCount) {
				return null;
			}
			var child = ItemContainer.GetChild(index) as RectTransform;
			child.gameObject.SetActive(false);
			return child;
		}

		public void ScrollTo(float position) {
			// Normalized vertical position, where 0 is the bottom and 1 the top of the scroll
			// range.
			mScrollRect.verticalNormalizedPosition = position;
		}

		public void Clear() {
			for (int i = 0; i < ItemsCount; i++) {
				RemoveAt(i);
			}
		}
	}
}
