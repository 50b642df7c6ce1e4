/*
 * Builds a DOTween sequence that flies pooled UI objects to a target one after another.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TalreBex.UI
{
	public class FlyingObjects : MonoBehaviour
	{
		[SerializeField]
		private Transform target;

		[SerializeField]
		private List<RectTransform> objects;

		public DG.Tweening.Sequence Play(int objectCount, float delayBetweenStart, float flyTime, bool speedBase = false)
		{
			DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();

			// Uses objects 0 to objectCount-1, so objectCount must not exceed the list size.
			// Object i starts at delayBetweenStart*i: with a delay of 0.2 and flyTime of 1, object
			// 2 runs from 0.4 to 1.4.
			for (int i = 0; i < objectCount; i++)
			{
				RectTransform obj = objects[i];
				float startTime = delayBetweenStart * i;
				float endTime = startTime + flyTime;

				seq.InsertCallback(startTime, () => StartObject(obj));
				seq.Insert(startTime, MoveObject(obj, target.position, flyTime, speedBase));
				seq.InsertCallback(endTime, () => EndObject(obj));
			}

			return seq;
		}

		/// <summary>
		/// Each flight starts and ends at the anchored origin, so a reused object never begins from
		/// a stale position.
		/// </summary>
		private void StartObject(RectTransform transform)
		{
			transform.anchoredPosition = Vector3.zero;
			transform.gameObject.SetActive(true);
		}

		private void EndObject(RectTransform transform)
		{
			transform.gameObject.SetActive(false);
			transform.anchoredPosition = Vector3.zero;
		}

		private DG.Tweening.Tween MoveObject(RectTransform transform, Vector3 pos, float time, bool speedBase)
		{
			// With speedBase set, DOTween reads time as units per second instead of as a duration.
			DG.Tweening.Tweener tw = transform.DOMove(pos, time)
											.SetEase(DG.Tweening.Ease.Linear)
											.SetSpeedBased(speedBase);

			return tw;
		}

		private DG.Tweening.Tween ScaleObject(RectTransform transform, float scale, float time)
		{
			DG.Tweening.Tweener tw = transform.DOScale(0.0f, time);
			return tw;
		}
	}
}
