/*
 * Plays the transition after a card option is bought: the other cards shrink away, the chosen card
 * flies to an end point, and an hourglass with titles and a hint card animates in. FillCards must
 * supply the card views first, or Animate just invokes its callback. Touched objects are
 * registered with an AnimateObjectHelper so that Reset can restore them and return the overlay
 * elements to a hidden state. Once the card lands, a coroutine rotates tips from a no-repeat bag
 * every three seconds while the object stays active.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.UI.BuyCard;

public class SelectCardAnimation : MonoBehaviour
{
	[SerializeField]
	private GameObject[] elementsWillShowBeforeAnimation;
	[SerializeField]
	private GameObject[] elementsWillHideBeforeAnimation;
	[SerializeField]
	private GameObject[] elementsWillHideAfterAnimation;
	[SerializeField]
	private GameObject[] elementsWillShowAfterAnimation;
	[SerializeField]
	private RectTransform cardFlyEndPoint;
	[SerializeField]
	private RectTransform currencyPanelRT;
	[SerializeField]
	private RectTransform sandClock;
	[SerializeField]
	private Image selectNumberTitleImage;
	[SerializeField]
	private Image cardHintImage;
	[SerializeField]
	private Image vImage;
	[SerializeField]
	private CanvasGroup sandClockTitle1;
	[SerializeField]
	private CanvasGroup sandClockTitle2;
	[SerializeField]
	private CanvasGroup secondsTextSandClock;
	[SerializeField]
	private CanvasGroup sandClockTime;
	[SerializeField]
	private CanvasGroup hintCard;
	[SerializeField]
	private Text tips;
	[SerializeField]
	private RectTransform sandClockTitleRT;
	[SerializeField]
	private RectTransform sandClockTimeRT;
	/// <summary>
	/// Source pool for the tip bag; ChangeTipText copies all of it into tempTips whenever the bag
	/// runs empty.
	/// </summary>
	private readonly string[] tipsTexts =
	{
		"Boosters fill up as you daub and increase your chances to win!",
		"Got coins? Use them to buy boosters in the shop!",
		"Every row, column, diagonal line & 4 corners will win you a BINGO!",
		"Win Treasure Chests for every Bingo you call!",
		"The higher your bingo position the more Treasure Chests you win!",
		"Keep track of how many Bingos are left on the top bar",
		"Switch between cards to never miss a Bingo!",
		"Gain XP as you play to level up and discover new islands!",
		"Rainbow Treasure Chests really exist! Keep exploring to find them.."
	};

	private AnimateObjectHelper animatorHelper;
	private CardItemView[] cards;
	/// <summary>
	/// Tips not yet shown in the current round; null until the chosen card lands, and null again
	/// after the tip loop stops on an inactive object.
	/// </summary>
	private List<string> tempTips;

	private void Awake()
	{
		animatorHelper = new AnimateObjectHelper();
	}

	public void Animate(Context.BuyCardOptions.BuyCardOptionData selectedCard, UnityAction OnCompleteCallback)
	{
		// Cards are null until FillCards runs, so the completion callback fires at once and
		// nothing animates.
		if (cards == null)
		{
			if (OnCompleteCallback != null)
			{
				OnCompleteCallback();
			}
			return;
		}

		// Runs on its own, outside xSeq, so the 1.5s slide overlaps the card tweens rather than
		// delaying them.
		currencyPanelRT.DOAnchorPosX(-170.0f, 1.5f).SetEase(Ease.OutBack);
		var xSeq = DOTween.Sequence();
		var xSeqCards = DOTween.Sequence();
		var xSeqCardToJoe = DOTween.Sequence();
		var xSeqtimer = DOTween.Sequence();
		// Registering with the helper lets Reset restore these objects through ResetPositions.
		animatorHelper.Add(sandClock.gameObject);
		AddOtherObjects();
		ShowBeforeAnimation();
		HideBeforeAnimation();
		CardItemView selectedCardView = null;
		foreach (var cardView in cards)
		{
			animatorHelper.Add(cardView.gameObject);
			// Reference comparison: only the view holding the same option object counts as
			// selected, and all others shrink to zero in parallel over 0.5s.
			if (cardView.BuyCardOptionData != selectedCard)
			{
				xSeqCards.Join(cardView.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
			}
			else
			{
				xSeqCards.Join(cardView.buyButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				xSeqCards.Join(cardView.GetDiscountBadgeRt().DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
				selectedCardView = cardView;
				xSeqCardToJoe.Join(cardView.transform.DOScale(new Vector3(0.55f, 0.55f, 0.55f), 0.5f).SetEase(Ease.OutBack));
				// The end point's world position is converted into the card parent's local space
				// so that the anchored position lands on it.
				xSeqCardToJoe.Join(cardView.GetComponent<RectTransform>().DOAnchorPos((Vector2) cardView.transform.parent.InverseTransformPoint(cardFlyEndPoint.TransformPoint(Vector3.zero)), 0.5f)
					.OnComplete(() =>
					{
						// The tip bag is created here, before the first ChangeTipText, which needs
						// it non-null.
						tempTips = new List<string>();
						vImage.fillAmount = 0f;
						vImage.DOFillAmount(1.0f, 0.5f);
						ChangeTipText();
						StartCoroutine(TipsCoroutine());
					}));
				// Appended after the joined scale and move, this gives a 0.2s pulse to 0.7 and
				// back to 0.55, so the stage takes 0.9s in total.
				xSeqCardToJoe.Append(cardView.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.2f));
				xSeqCardToJoe.Append(cardView.transform.DOScale(new Vector3(0.55f, 0.55f, 0.55f), 0.2f));
			}
		}

		xSeq.Append(xSeqCards);
		xSeq.Append(xSeqCardToJoe);

		xSeq.AppendCallback(() =>
		{
			// The hourglass is raised 20 units and flipped upside down here; the next tween moves
			// it from the raised y back to its start y, read when the sequence is built.
			sandClock.anchoredPosition =
				new Vector2(sandClock.anchoredPosition.x, sandClock.anchoredPosition.y + 20.0f);
			sandClock.localEulerAngles = new Vector3(0, 0, 180);
			sandClock.gameObject.SetActive(true);
			cardHintImage.sprite = selectedCardView.GetSprite();
			cardHintImage.SetNativeSize();
			cardHintImage.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
			hintCard.alpha = 0.0f;
			hintCard.gameObject.SetActive(true);
		});
		xSeq.Append(
			sandClock.DOAnchorPosY(sandClock.anchoredPosition.y, 0.3f)
				.SetEase(Ease.Linear));
		xSeq.Append(
			sandClock.DOScale(new Vector3(1.0f, 0.8f, 1.0f), 0.2f)
				.SetEase(Ease.Linear));
		xSeq.Append(
			sandClock.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f)
				.SetEase(Ease.OutBack));
		xSeq.Append(
			sandClock
				.DORotate(new Vector3(0, 0, 0), 0.5f));
		xSeq.Join(hintCard.DOFade(1.0f, 1.0f));

		//title
		var sandClockTimeIT = sandClockTime.GetComponent<TalreBex.UI.ImageText2>();
		xSeqtimer.AppendCallback(() =>
		{
			sandClockTitle1.alpha = 0.0f;
			sandClockTitle1.gameObject.SetActive(true);
			sandClockTitle2.alpha = 0.0f;
			sandClockTitle2.gameObject.SetActive(true);
			secondsTextSandClock.alpha = 0.0f;
			secondsTextSandClock.gameObject.SetActive(true);
			sandClockTitle1.gameObject.transform.localScale = Vector3.zero;
			sandClockTitle2.gameObject.transform.localScale = Vector3.zero;
			sandClockTime.alpha = 0.0f;
			sandClockTime.gameObject.SetActive(true);
			sandClockTimeIT.ScaleFactor = 1.5F;
		});
		xSeq.Join(selectNumberTitleImage.DOFade(0.0f, 1.0f));
		xSeq.Join(sandClockTitle1.DOFade(1.0f, 1.0f));
		// ScaleFactor is read at build time here: 0.7 becomes the (0.7, 0.7, 1) target of both
		// title scale tweens, then it is set back to 1.0 before the next tween is made.
		sandClockTimeIT.ScaleFactor = 0.7f;
		xSeq.Join(sandClockTitle1.gameObject.transform.DOScale(new Vector3(sandClockTimeIT.ScaleFactor, sandClockTimeIT.ScaleFactor, 1.0f), 1.0f).SetEase(Ease.OutBack));
		xSeq.Join(sandClockTitle2.DOFade(1.0f, 1.0f));
		xSeq.Join(sandClockTitle2.gameObject.transform.DOScale(new Vector3(sandClockTimeIT.ScaleFactor, sandClockTimeIT.ScaleFactor, 1.0f), 1.0f).SetEase(Ease.OutBack));
		sandClockTimeIT.ScaleFactor = 1.0f;
		xSeq.Join(sandClockTime.DOFade(1.0f, 1.0f));
		// The getter is read when this tween starts, so it animates from whatever ScaleFactor
		// holds then up to 1.0 over 1s.
		xSeq.Join(DOTween.To(() => sandClockTimeIT.ScaleFactor, x => sandClockTimeIT.ScaleFactor = x, 1.0f, 1.0f).SetEase(Ease.OutBack));
		xSeq.Join(secondsTextSandClock.DOFade(1.0f, 1.0f));

		// The after-animation lists are applied only when the whole sequence finishes, and then
		// the caller's callback runs.
		xSeq.Play().OnComplete(() =>
		{
			HideAfterAnimation();
			ShowAfterAnimation();
			if (OnCompleteCallback != null)
			{
				OnCompleteCallback();
			}
		});
	}

	void ChangeTipText()
	{
		// Refilling only when empty means tips are drawn without replacement until all are used.
		if (tempTips.Count == 0)
		{
			tempTips.AddRange(tipsTexts);	
		}
		var index = Random.Range(0, tempTips.Count);
		// A pick equal to the text on screen is discarded and the draw retried, so the same tip
		// never appears twice in a row; each retry removes one entry, so the recursion ends.
		if (string.Equals(tips.text, tempTips[index]))
		{
			tempTips.RemoveAt(index);
			ChangeTipText(); 
			return;
		}
		tips.text = tempTips[index];
		tempTips.RemoveAt(index);
	}

	private IEnumerator TipsCoroutine()
	{
		// One cycle is a 2s pause, a 0.5s fade out, the text swap at zero alpha and a 0.5s fade
		// in, for 3s in total.
		yield return new WaitForSeconds(2.0f);
		var seq = DOTween.Sequence();
		seq.Append(tips.DOFade(0f, 0.5f).OnComplete(() =>
		{
			ChangeTipText();
		}));
		seq.Append(tips.DOFade(1.0f, 0.5f));
		seq.Play().OnComplete(() =>
		{
			// Loops only while the object is active; otherwise the bag is dropped so the next
			// landing builds a fresh one.
			if (gameObject.activeSelf)
			{
				StartCoroutine(TipsCoroutine());
			}
			else
			{
				tempTips.Clear();
				tempTips = null;
			}
		});
	}

	private void AddOtherObjects()
	{
		if (elementsWillShowBeforeAnimation != null && elementsWillShowBeforeAnimation.Length > 0)
			foreach (var element in elementsWillShowBeforeAnimation)
				animatorHelper.Add(element);

		if (elementsWillHideBeforeAnimation != null && elementsWillHideBeforeAnimation.Length > 0)
			foreach (var element in elementsWillHideBeforeAnimation)
				animatorHelper.Add(element);

		if (elementsWillShowAfterAnimation != null && elementsWillShowAfterAnimation.Length > 0)
			foreach (var element in elementsWillShowAfterAnimation)
				animatorHelper.Add(element);

		if (elementsWillHideAfterAnimation != null && elementsWillHideAfterAnimation.Length > 0)
			foreach (var element in elementsWillHideAfterAnimation)
				animatorHelper.Add(element);
	}

	protected virtual void ShowBeforeAnimation()
	{
		if (elementsWillShowBeforeAnimation != null && elementsWillShowBeforeAnimation.Length > 0)
			foreach (var element in elementsWillShowBeforeAnimation)
				element.SetActive(true);
	}

	protected virtual void HideBeforeAnimation()
	{
		if (elementsWillHideBeforeAnimation != null && elementsWillHideBeforeAnimation.Length > 0)
			foreach (var element in elementsWillHideBeforeAnimation)
				element.SetActive(false);
	}

	protected virtual void ShowAfterAnimation()
	{
		if (elementsWillShowAfterAnimation != null && elementsWillShowAfterAnimation.Length > 0)
			foreach (var element in elementsWillShowAfterAnimation)
				element.SetActive(true);
	}

	protected virtual void HideAfterAnimation()
	{
		if (elementsWillHideAfterAnimation != null && elementsWillHideAfterAnimation.Length > 0)
			foreach (var element in elementsWillHideAfterAnimation)
				element.SetActive(false);
	}

	public void Reset()
	{
		// Restores the objects registered during Animate, then forgets them so the next Animate
		// starts a new set.
		animatorHelper.ResetPositions();
		animatorHelper.Clear();
		// The overlay elements are left inactive at full alpha and unit scale, ready for the next
		// Animate to activate them.
		sandClockTitle1.alpha = 1;
		sandClockTitle1.gameObject.SetActive(false);
		sandClockTitle2.alpha = 1;
		sandClockTitle2.gameObject.SetActive(false);
		secondsTextSandClock.alpha = 1;
		secondsTextSandClock.gameObject.SetActive(false);
		hintCard.alpha = 1;
		hintCard.gameObject.SetActive(false);
		sandClockTitle1.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		sandClockTitle2.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		sandClockTime.alpha = 1;
		sandClockTimeRT.gameObject.SetActive(false);
		sandClockTimeRT.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public void FillCards(CardItemView[] newCards)
	{
		cards = newCards;
	}
}
