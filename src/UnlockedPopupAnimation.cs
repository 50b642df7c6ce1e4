/*
 * Builds popup open and close animations as DOTween sequences. AnimateOpen fills default squeeze
 * sizes of 35 by 125 when they are zero and stores the background's original size on its first
 * run. It then grows the background from the squeezed size with a small overshoot and pops the
 * buttons in together; AnimateClose reverses this. AnimateClose reads the stored size, so it
 * expects AnimateOpen to have run first.
 */
using DG.Tweening;
using TalreBex.UI.Canvas;
using UnityEngine;

public class UnlockedPopupAnimation : PopupAnimation
{
	[SerializeField] private RectTransform bgRT;
	[SerializeField] private RectTransform[] buttonsRt;

	public float preferedSqueezeWidth;
	public float preferedSqueezeHeight;

	private Sequence seq;
	private Vector2 cachedSize;
	private bool inited;

	public override Sequence AnimateOpen()
	{
		if (preferedSqueezeWidth == 0)
			preferedSqueezeWidth = 35;

		if (preferedSqueezeHeight == 0)
			preferedSqueezeHeight = 125;
		
		SetStartStates();

		seq = DOTween.Sequence();

		// With a stored size of 600 by 400 and the defaults, the background goes from 35x125 to
		// 600x125 in 0.2s, to 600x430 in 0.3s, and to 600x400 in 0.1s.
		seq.Append(bgRT.DOSizeDelta(new Vector2(cachedSize.x, preferedSqueezeHeight), 0.2f).SetEase(Ease.Linear));
		seq.Append(bgRT.DOSizeDelta(new Vector2(cachedSize.x, cachedSize.y + 30), 0.3f).SetEase(Ease.Linear));
		seq.Append(bgRT.DOSizeDelta(new Vector2(cachedSize.x, cachedSize.y), 0.1f).SetEase(Ease.Linear));

		if (buttonsRt == null || buttonsRt.Length < 1)
			return seq;

		foreach (var rectTransform in buttonsRt)
		{
			rectTransform.localScale = Vector3.zero;
		}

		// Appending the first button and joining the rest makes all buttons scale to 1.1 together
		// over 0.4s, then settle at 1 over 0.2s.
		seq.Append(buttonsRt[0].DOScale(1.1f, 0.4f));
		if (buttonsRt.Length > 1)
		{
			for (int i = 1; i < buttonsRt.Length; i++)
			{
				seq.Join(buttonsRt[i].DOScale(1.1f, 0.4f));
			}
		}

		seq.Append(buttonsRt[0].DOScale(1, 0.2f));
		if (buttonsRt.Length > 1)
		{
			for (int i = 1; i < buttonsRt.Length; i++)
			{
				seq.Join(buttonsRt[i].DOScale(1, 0.2f));
			}
		}

		return seq;
	}

	public override Sequence AnimateClose()
	{
		seq = DOTween.Sequence();

		if (buttonsRt != null && buttonsRt.Length > 0)
		{

			seq.Append(buttonsRt[0].DOScale(0, 0.2f));
			if (buttonsRt.Length > 1)
			{
				for (int i = 1; i < buttonsRt.Length; i++)
				{
					seq.Join(buttonsRt[i].DOScale(0, 0.2f));
				}
			}
		}

		seq.Append(bgRT.DOSizeDelta(new Vector2(cachedSize.x, cachedSize.y + 30), 0.1f).SetEase(Ease.Linear));
		seq.Append(bgRT.DOSizeDelta(new Vector2(cachedSize.x, preferedSqueezeHeight), 0.4f).SetEase(Ease.Linear));
		seq.Append(bgRT.DOSizeDelta(new Vector2(preferedSqueezeWidth, preferedSqueezeHeight), 0.2f).SetEase(Ease.Linear));

		return seq;
	}

	private void SetStartStates()
	{
		if (!inited)
		{
			// Captured only on the first open, because later opens start from the squeezed size
			// and would otherwise store that.
			cachedSize = bgRT.sizeDelta;
			inited = true;
		}

		bgRT.sizeDelta = new Vector2(preferedSqueezeWidth, preferedSqueezeHeight);

	}
}
