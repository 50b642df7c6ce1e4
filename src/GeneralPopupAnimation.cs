using DG.Tweening;
using TalreBex.UI.Canvas;
using UnityEngine;

/// <summary>
/// Стандартная анимация для general popup
/// </summary>
public class GeneralPopupAnimation : PopupAnimation
{
	/// <summary>
	/// Задник попапа (параллакс видеть)
	/// </summary>
	[SerializeField] private RectTransform bgRT;
	/// <summary>
	/// Верхняя панель попапа (с заголовком)
	/// </summary>
	[SerializeField] private RectTransform topPanelRT;
	/// <summary>
	/// Целиком контент попапа
	/// </summary>
	[SerializeField] private CanvasGroup cg;

	/// <summary>
	/// насколько ниже за попапом торчит фон
	/// </summary>
	public float closeOffset;

	/// <summary>
	///  детерминированная координата y для задника
	/// </summary>
	public float bgYPos;
	/// <summary>
	/// детерминированная координата y для верхней панели
	/// </summary>
	public float topPanelYPos;

	/// <summary>
	/// Последовательность анимаций 
	/// </summary>
	private Sequence seq;

	/// <summary>
	/// This is the OutBack/InBack overshoot strength; 1 gives a milder bounce than DOTween's
	/// default of 1.70158.
	/// </summary>
	private float overshot = 1f;
	
	public override Sequence AnimateOpen()
	{
		// Resetting first makes every open start from the same point, even when a previous close
		// was cut short.
		SetStartStates();
		seq = DOTween.Sequence();
		// All three tweens are joined and start at once. The sequence lasts as long as the longest
		// one, the 0.6 s background tween.
		seq.Join(bgRT.DOAnchorPosY(bgYPos, 0.6f).SetEase(Ease.OutBack, overshot));
		seq.Join(topPanelRT.DOAnchorPosY(topPanelYPos, 0.3f).SetEase(Ease.Linear));
		seq.Join(cg.DOFade(1, .5f).SetEase(Ease.Linear));
		return seq;
	}

	public override Sequence AnimateClose()
	{
		seq = DOTween.Sequence();
		// Moves the background up by its own height plus closeOffset, so it ends out of view above
		// the popup. The content alpha is left as is; the next open resets it.
		seq.Join(bgRT.DOAnchorPosY(bgRT.sizeDelta.y + closeOffset, 0.3f).SetEase(Ease.InBack, overshot));
		seq.Join(topPanelRT.DOAnchorPosY(topPanelRT.sizeDelta.y, 0.5f).SetEase(Ease.Linear));
		return seq;
	}

	/// <summary>
	/// Устанавливает начальные значения для всех элементов анимации
	/// </summary>
	private void SetStartStates()
	{
		// The start positions are one element height up, so both parts slide down to their target
		// Y.
		bgRT.anchoredPosition = new Vector2(0, bgRT.sizeDelta.y);
		topPanelRT.anchoredPosition = new Vector2(0, topPanelRT.sizeDelta.y);
		cg.alpha = 0.4f;
	}
}
