using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
	/// <summary>
	/// A <see cref="HorizontalLayoutGroup"/> wrapper that keeps its content in sync with the count
	/// property.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter))]
	public abstract class HorizontalSync<TOutput> : MonoBehaviour where TOutput : Component
	{
		/// <summary>
		/// Serialized. Awake applies it to the children.
		/// </summary>
		[SerializeField]
		private int count;

		/// <summary>
		/// Creates a new output instance.
		/// </summary>
		/// <param name="index">An index of the element being created.</param>
		/// <returns>Create output.</returns>
		protected abstract TOutput CreateOutput(int index);

		/// <summary>
		/// Finds the element of the child at index.
		/// </summary>
		/// <param name="transform">The <see cref="Transform"/> of the child at <paramref name="index"/>.</param>
		/// <param name="index">The index of the element being found.</param>
		/// <returns>The output that was found.</returns>
		/// <remarks>
		/// WARNING: The hierarchy under <paramref name="transform"/> is unknow. Therefore, calling
		/// <see cref="Component.GetComponentInChildren{T}()"/> may find components that do not
		/// belong to <paramref name="transform"/>.
		/// </remarks>
		protected abstract TOutput FindElement(Transform transform, int index);

		/// <summary>
		/// Deletes an element at index <paramref name="index"/>. Element will be deleted when
		/// this method returns.
		/// </summary>
		/// <param name="output">The element to delete.</param>
		/// <param name="index">The index of the element being deleted.</param>
		protected abstract void OnDeleteElement(TOutput output, int index);

		/// <summary>
		/// Updates an element at index <paramref name="index"/>.
		/// </summary>
		/// <param name="output">The output to update.</param>
		/// <param name="index">The index of the element being updated.</param>
		protected abstract void UpdateElement(TOutput output, int index);

		/// <summary>
		/// Caches one component per type. RequireComponent keeps both layout components present.
		/// </summary>
		private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();

		/// <summary>
		/// The elements being synced.
		/// </summary>
		public readonly List<TOutput> elements = new List<TOutput>();

		/// <summary>
		/// Destroys an element.
		/// </summary>
		/// <param name="output">The output to destroy.</param>
		/// <param name="index">Index of the output being destroyed.</param>
		private void DestroyElement(TOutput output, int index) {
			OnDeleteElement(output, index);

			// Unity's null check. OnDeleteElement still runs for an output already destroyed.
			if (output)
			{
				GameObject element = output.gameObject;
				// In play mode Destroy is deferred to the end of the frame, so the child stays under
				// transform until then. Edit mode requires DestroyImmediate.
				if (Application.isPlaying)
				{
					Destroy(element);
				}
				else
				{
					DestroyImmediate(element);
				}
			}
		}

		/// <summary>
		/// Gets a component from the cache.
		/// </summary>
		/// <typeparam name="T">An object that derives from <see cref="Component"/>.</typeparam>
		/// <returns>The cached object.</returns>
		private T Get<T>() where T : Component
		{
			Type type = typeof(T);
			Component result;
			if (!cache.TryGetValue(type, out result))
			{
				result = GetComponent<T>();
				cache.Add(type, result);
			}

			return result as T;
		}

		[UsedImplicitly]
		protected virtual void Awake()
		{
			// ExecuteInEditMode makes this also run in the editor, rebuilding the list from the
			// existing children.
			InitContainer();
			SetCount(count);
		}

		/// <summary>
		/// Initializes the container, by caching existing elements and verifying required
		/// components.
		/// </summary>
		protected virtual void InitContainer()
		{
			elements.Clear();

			Transform[] transforms = GetComponentsInChildren<Transform>();
			// Direct children only, in sibling order, so index i is the child's position. A null
			// from FindElement is still added, which keeps indices aligned.
			for (int i = 0; i < transform.childCount; i++)
			{
				elements.Add(FindElement(transform.GetChild(i), i));
			}

			HorizontalLayoutGroup group = Get<HorizontalLayoutGroup>();
			group.childForceExpandHeight = false;
			group.childForceExpandWidth = false;
			group.childAlignment = TextAnchor.LowerLeft;

			ContentSizeFitter sizeFitter = Get<ContentSizeFitter>();
			sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		}

		/// <summary>
		/// Updates the UI by adding or removing elements as necessaary.
		/// </summary>
		/// <param name="needCount">The new count of items.</param>
		protected virtual void UpdateValue(int needCount)
		{
			if (elements.Count == needCount)
			{
				for (int i = 0; i < needCount; i++)
				{
					UpdateElement(elements[i], i);
				}
				return;
			}

			if (elements.Count > needCount)
			{
				// Surplus outputs are destroyed because the count was lowered
				for (int i = 0; i < needCount; i++)
				{
					UpdateElement(elements[i], i);
				}

				// Removes from the end so the indices of the remaining elements stay valid.
				for (int i = elements.Count - 1; i >= needCount; i--)
				{
					DestroyElement(elements[i], i);
					elements.RemoveAt(i);
				}
			}
			else
			{
				for (int i = 0; i < elements.Count; i++)
				{
					UpdateElement(elements[i], i);
				}

				for (int i = elements.Count; i < needCount; i++)
				{
					// New outputs get their index here but are not passed to UpdateElement in this
					// call.
					elements.Add(CreateOutput(i));
				}
			}
		}

		/// <summary>
		/// Sets the amount of elements being displayed.
		/// </summary>
		/// <param name="count">The new count value.</param>
		public virtual void SetCount(int count)
		{
			// For example, going from 5 to 3 updates elements 0 to 2, then destroys 4 and then 3.
			UpdateValue(count);
			this.count = count;
		}
	}
}
