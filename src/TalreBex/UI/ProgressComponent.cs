/*
 * Draws a horizontal progress bar by moving FillPanel's right edge so its width is the fraction
 * FillValue of the container width, while FilledImage is resized to the full container size. The
 * work runs every frame, in the editor as well.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI {
	[ExecuteInEditMode]
	public class ProgressComponent : MonoBehaviour {
		public RectTransform FillPanel;
		public Image HandleProgressImage;
		public Image FilledImage;
		public Image EmptyImage;

		public bool IsShowHandleProgressImage = false;

		private RectTransform container;

		public float FillValue;

		[UsedImplicitly]
		void Start() {
			container = gameObject.GetComponent<RectTransform>();
		}

		[UsedImplicitly]
		void Awake() {
			container = gameObject.GetComponent<RectTransform>();
		}

		[UsedImplicitly]
		void OnEnable() {
			container = gameObject.GetComponent<RectTransform>();
		}

		[UsedImplicitly]
		void Update() {
			var containerWidth = container.rect.width;
			var containerHeight = container.rect.height;

			// FillValue is clamped to 0..1 in place, so out-of-range values set by callers are
			// corrected.
			FillValue = Mathf.Clamp01(FillValue);
			// For example, FillValue 0.25 with width 400 gives a right offset of -300, leaving 100
			// units of fill.
			var rightOffset = -(1f - FillValue) * containerWidth;

			FilledImage.rectTransform.sizeDelta = new Vector2(containerWidth, containerHeight);

			FillPanel.offsetMin = new Vector2(0, FillPanel.offsetMin.y);
			FillPanel.offsetMax = new Vector2(rightOffset, FillPanel.offsetMax.y);

			if (HandleProgressImage != null) {
				HandleProgressImage.enabled = IsShowHandleProgressImage;
			}
		}
	}
}
