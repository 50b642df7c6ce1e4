/*
 * Drives the deal banner. Show fills the case slots and plus signs for the given attempt, picks
 * the offers-left image and the multiplier text, and starts endless decorative loops. It then
 * returns a sequence that activates the banner and pops its parts in. Hide kills those loops and
 * returns a sequence that shrinks every part and then deactivates the banner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Slotmachine.Logic.Models;


public class DealBanner : MonoBehaviour
{
	public CanvasGroup CanvasGroup;

	public RectTransform YouGot;
	public RectTransform Cases;
	public RectTransform Offers;
	public RectTransform GetLucky;
	public RectTransform TakeDeal;

	public BlinkAnimation YouGotBlink;
	public BlinkAnimation TakeDealBlink;
	public BlinkAnimation GetLuckyBlink;
	public SwitchColorAnimation[] SwitchColorAnimations;
	public StarAnimation[] StarAnimations;

	public Text MultiplierText;
	public Image OfferTextImage;

	public Sprite OneOfferLeftSprite;
	public Sprite TwoOfferLeftSprite;

	public GameObject[] Pluses;

	public DealOffer[] DealOffers;

	/// <summary>
	/// Holds the looping tweens started by Show until Hide kills them and empties the list.
	/// </summary>
	private List<Tween> runningTweens = new List<Tween>();

	/// <summary>
	/// Runs as the first callback of the show sequence, so the parts start at zero scale and the
	/// banner becomes visible only once that sequence plays.
	/// </summary>
	private void Init()
	{
		CanvasGroup.interactable = true;
		YouGot.localScale = Vector3.zero;
		Cases.localScale = Vector3.zero;
		Offers.localScale = Vector3.zero;
		GetLucky.localScale = Vector3.zero;
		TakeDeal.localScale = Vector3.zero;
		
		gameObject.SetActive(true);
	}

	private void Clear()
	{
		gameObject.SetActive(false);
	}

	public Sequence Show(int attempt, List<TakeDealItem> takeDealItems, TakeDealData takeDealData)
	{
		// Slot i shows the item at MultiplierIndexes[attempt][i], and slots past that row's length
		// are hidden; for a row of three indexes, offers 0 to 2 show and the rest hide.
		for (int i = 0; i < DealOffers.Length; i++)
		{
			if (i < takeDealData.MultiplierIndexes[attempt].Length)
			{	
				var dealItem = takeDealItems[takeDealData.MultiplierIndexes[attempt][i]];
				DealOffers[i].gameObject.SetActive(true);
				DealOffers[i].SetMultiplier(dealItem.Multiplier);
			}
			else
			{
				DealOffers[i].gameObject.SetActive(false);
			}
		}

		// Pluses sit between offers, so one fewer than the shown offers is active: three offers
		// give two pluses.
		for (int i = 0; i < Pluses.Length; i++)
		{
			if (i < takeDealData.MultiplierIndexes[attempt].Length - 1)
			{
				Pluses[i].SetActive(true);
			}
			else
			{
				Pluses[i].SetActive(false);
			}
		}
		
		// Attempt 0 leaves two offers and uses the two-left image; any other attempt, including 2,
		// falls to the one-left image. SetNativeSize resizes the image to the new sprite.
		int attempRemains = 2 - attempt;
		if (attempRemains == 2)
		{
			OfferTextImage.sprite = TwoOfferLeftSprite;
			OfferTextImage.SetNativeSize();
		}
		else
		{
			OfferTextImage.sprite = OneOfferLeftSprite;
			OfferTextImage.SetNativeSize();
		}

		MultiplierText.text = $"X{takeDealData.Multipliers[attempt]}";

		LoopTweens();
		
		var sequence = DOTween.Sequence();
		sequence.AppendCallback(Init);
		sequence.Insert(0f, YouGot.DOScale(1f, .5f).SetEase(Ease.OutBack));
		sequence.Insert(.05f, Cases.DOScale(1f, .5f).SetEase(Ease.OutBack));
		sequence.Insert(.1f, Offers.DOScale(1f, .5f).SetEase(Ease.OutBack));
		// On attempt 2 the GetLucky and TakeDeal parts are not grown, so they stay at the zero
		// scale set by Init.
		if (attempt != 2)
		{
			sequence.Insert(.5f, GetLucky.DOScale(1f, .5f).SetEase(Ease.OutBack));
			sequence.Insert(.5f, TakeDeal.DOScale(1f, .5f).SetEase(Ease.OutBack));
		}
		
		return sequence;
	}

	void LoopTweens()
	{
		runningTweens.Add(YouGotBlink.BlinkTween(.5f, -1, 3f, 1f));
		runningTweens.Add(TakeDealBlink.BlinkTween(.5f, -1, 3f, 1.3f));
		runningTweens.Add(GetLuckyBlink.BlinkTween(.5f, -1, 3f, 1.6f));
		for (int i = 0; i < SwitchColorAnimations.Length; i++)
			runningTweens.Add(SwitchColorAnimations[i].SwitchColorTween(.25f, -1));
		// Each star starts 0.15s after the previous one, so the third begins at 0.3s.
		for (int i = 0; i < StarAnimations.Length; i++)
			runningTweens.Add(StarAnimations[i].StarScaleTween(.5f, -1, 3f, i * 0.15f));
	}
	
	public Sequence Hide()
	{
		// Kill with completion ends each loop, and the star and color loops restore their starting
		// state through their OnKill handlers.
		foreach (var tween in runningTweens)
		{
			tween.Kill(true);
		}
		runningTweens.Clear();
		
		var sequence = DOTween.Sequence();
		sequence.Insert(0f, YouGot.DOScale(0, .5f).SetEase(Ease.InBack));
		sequence.Insert(.05f, Cases.DOScale(0, .5f).SetEase(Ease.InBack));
		sequence.Insert(.1f, Offers.DOScale(0, .5f).SetEase(Ease.InBack));
		sequence.Insert(.3f, GetLucky.DOScale(0, .5f).SetEase(Ease.InBack));
		sequence.Insert(.35f, TakeDeal.DOScale(0, .5f).SetEase(Ease.InBack));

		// Deactivation waits until every shrink tween has ended, at 0.35 + 0.5 = 0.85s.
		sequence.AppendCallback(Clear);
		
		return sequence;
	}
}
