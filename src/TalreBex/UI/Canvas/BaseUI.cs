/*
 * Shared base for screens and popups. Awake creates the event component and caches CanvasGroup and
 * RectTransform. The show and hide hooks then toggle the GameObject and CanvasGroup.interactable
 * according to the two flags that subclasses set in their constructors.
 */
using TalreBex.Event;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
	public class BaseUI : ShowBehaviour
	{
		[CustomCombobox("ui-key")]
		public string Key;

		protected EventDrivenComponent EventDrivenComponent;
		protected RectTransform RectTransform;
        protected CanvasGroup CanvasGroup;
		protected bool IsBlockWhileAnimated;
		protected bool IsGameObjectSetActiveState;

		protected virtual void Awake()
		{
			EventDrivenComponent = new EventDrivenComponent();
			EventDrivenComponent.Initialize(this);
            CanvasGroup = GetComponent<CanvasGroup>();
			RectTransform = GetComponent<RectTransform>();
		}

		protected virtual void OnDestroy()
		{
			if (EventDrivenComponent != null)
			{
				EventDrivenComponent.Destroy();
                // Nulled so that a second OnDestroy does not destroy it again.
                EventDrivenComponent = null;
            }
		}

		protected override void OnShowing()
		{
			if (IsGameObjectSetActiveState)
			{
				gameObject.SetActive(true);
			}

			// Input stays off from OnShowing until OnShown and from OnHiding until OnHided, so
			// clicks during animations are ignored; without a CanvasGroup this step is skipped.
			if (IsBlockWhileAnimated && CanvasGroup != null)
			{
				CanvasGroup.interactable = false;
			}
		}

		protected override void OnShown()
		{
			if (IsBlockWhileAnimated && CanvasGroup != null)
			{
				CanvasGroup.interactable = true;
			}
		}

		protected override void OnHiding()
		{
			if (IsBlockWhileAnimated && CanvasGroup != null)
			{
				CanvasGroup.interactable = false;
			}
		}

		protected override void OnHided()
		{
			if (IsGameObjectSetActiveState)
			{
				gameObject.SetActive(false);
			}

			if (IsBlockWhileAnimated && CanvasGroup != null)
			{
				CanvasGroup.interactable = true;
			}
		}

		public void SetTop()
		{
			transform.SetAsLastSibling();
		}
	}
}
