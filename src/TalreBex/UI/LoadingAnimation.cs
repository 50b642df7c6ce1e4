/*
 * Loops a fade animation over the elements: each fades in for 0.25 s in array order, then each
 * fades out in reverse order, and the sequence repeats without end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI {
	public class LoadingAnimation : MonoBehaviour {
		public Graphic[] elements;

		void Start () {
			var seq = DOTween.Sequence();
			
			for (int i = 0; i < elements.Length; ++i) {
				seq.Append(elements[i].DOFade(1f, .25f));
			}

			for (int i = elements.Length - 1; i >= 0; --i) {
				seq.Append(elements[i].DOFade(0f, .25f));
			}
			
			seq.SetLoops(-1);
		}
	}
}
