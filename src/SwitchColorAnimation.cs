/*
 * Flashes an image between two colors. Each loop sets CTo, waits frameTime, sets CFrom and waits
 * again, so 0.25 gives a 0.5s cycle. Start and kill both leave the image at CFrom.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SwitchColorAnimation : MonoBehaviour
{
	public Color CFrom;
	public Color CTo;
	
	public Image Image;

	void Start()
	{
		StartColor();
	}

	void StartColor()
	{
		Image.color = CFrom;
	}

	void EndColor()
	{
		Image.color = CTo;
	}

	public Tween SwitchColorTween(float frameTime, int count = 1, float startDelay = 0)
	{
		StartColor();
		
		var sequence = DOTween.Sequence();
		sequence.SetDelay(startDelay);
		sequence.OnKill(StartColor);
		sequence.AppendCallback(EndColor);
		sequence.AppendInterval(frameTime);
		sequence.AppendCallback(StartColor);
		sequence.AppendInterval(frameTime);
		sequence.SetLoops(count);
		
		return sequence;
	}
}
