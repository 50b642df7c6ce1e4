/*
 * Cross-fades two images by a slider's position, and tweens the slider to 1 or 0 over 0.1 s
 * whenever the toggle flips.
 */
using TalreBex;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Assets.Scripts.UI
{
	public class SliderAsToogleComponent : MonoBehaviour
	{

		[SerializeField]
		private Slider slider;
		[SerializeField]
		private Toggle toggle;
		[SerializeField]
		private Image imageA;
		[SerializeField]
		private Image imageB;
		private bool targetState;

		private float ratio = -1;
		public void Update()
		{
			if (slider == null || toggle == null)
			{
				return;
			}

			if (targetState != toggle.isOn)
			{
				targetState = !targetState;
				slider.DOValue(targetState?1:0,0.1f);
			}

			var r = slider.value;
			if (r > 1)
			{
				r = 1;
			}
			if (r < 0)
			{
				r = 0;
			}

			// ratio starts at -1, so the first frame always applies; slider 0.25 gives imageA
			// alpha 0.75 and imageB alpha 0.25.
			if (ratio == r)
			{
				return;
			}
			ratio = r;
		
			if (imageA != null)
			{
				imageA.color = new Color(imageA.color.r, imageA.color.g, imageA.color.b,1 - ratio);
		
			}
			if (imageB != null)
			{
				imageB.color = new Color(imageB.color.r, imageB.color.g, imageB.color.b, ratio);
			}

	
		}



    }

}
