/*
 * Schedules one coin's staggered flight in a shared sequence: it is shown, moved and resized
 * together, then reset and hidden.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.UI.BingoRoundResult
{
	public static class DotweenHelper
	{
		public static void AnimateCurrencyFly(this Sequence sequence, RectTransform rt, Vector2 position, Vector2 size, Vector2 startSize, float intervalBetweenCoins, int index)
		{
			// With interval 0.1 and index 3, the coin starts at 0.3, flies for 0.4, and the reset
			// callback fires at 0.7.
			float startTime = intervalBetweenCoins*index;
			float duration = intervalBetweenCoins*4;
			sequence.InsertCallback(startTime, () => rt.gameObject.SetActive(true));
			sequence.Insert(startTime, rt.DOAnchorPos(position, duration));
			sequence.Insert(startTime, rt.DOSizeDelta(size, duration));
			sequence.InsertCallback(startTime + duration, () => { rt.sizeDelta = startSize; rt.gameObject.SetActive(false); });
		}
	}
}
