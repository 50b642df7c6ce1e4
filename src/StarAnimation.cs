/*
 * Pulses a star. Each loop grows it to full scale over half of time, shrinks it back over the
 * other half, then pauses betweenTime, and a count of -1 repeats without end. Start and kill both
 * reset it to zero scale.
 */
using UnityEngine;
using DG.Tweening;

public class StarAnimation : MonoBehaviour 
{
	public RectTransform StarRect;

	void Start()
	{
		StartSize();
	}

	void StartSize()
	{
		StarRect.localScale = Vector2.zero;
	}

	public Tween StarScaleTween(float time, int count = 1, float betweenTime = 0, float startDelay = 0)
	{
		var frameTime = time * .5f;
		StartSize();

		var sequence = DOTween.Sequence();
		sequence.SetDelay(startDelay);
		sequence.OnKill(StartSize);
		sequence.Append(StarRect.DOScale(1, frameTime));
		sequence.Append(StarRect.DOScale(0, frameTime));
		sequence.AppendInterval(betweenTime);
		sequence.SetLoops(count);

		return sequence;
	}
}
