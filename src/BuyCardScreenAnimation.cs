/*
 * Builds DOTween sequences that bring the buy-card screen's UI in and take it out again. Animate
 * first resets every element to a hidden start state, then fills one sequence with a movement part
 * and a per-card scale-in part and returns it to the caller; AnimateHide builds and plays an exit
 * sequence and returns a yield instruction for a coroutine. Both overwrite the shared sequence
 * field. The collection button's SWF player is switched between labels by callbacks at set times,
 * and daub alert banners are chosen from game state and animated inside the same sequence or a new
 * one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnitySWF;

public class BuyCardScreenAnimation:MonoBehaviour
{
	/// <summary>
	/// Faded-out start color, so DOFade(1) later brings each image to opaque white.
	/// </summary>
	private readonly Color transparentWhite = new Color(1f, 1f, 1f, 0f);
	[SerializeField]private RectTransform buyPanelRT;
	[SerializeField]private RectTransform roomNameRT;
	[SerializeField]private RectTransform currencyPanelRT;
	[SerializeField]private RectTransform collectableButtonRT;
	/// <summary>
	/// The per-card arrays are indexed together by cardsRT's index, so discountBadgesRT, locksRT,
	/// buyButtonsRT and cards need at least as many entries as cardsRT or the loops throw
	/// IndexOutOfRangeException.
	/// </summary>
	[SerializeField]private RectTransform[] cardsRT;
	[SerializeField]private RectTransform[] discountBadgesRT;
	[SerializeField]private RectTransform[] locksRT;
	[SerializeField]private RectTransform[] buyButtonsRT;
	[SerializeField]private RectTransform roomGoalsHolderRT;
	[SerializeField]private RectTransform notificationMarkRT;

	[SerializeField]private RectTransform freeDaubAlertRT;		
	[SerializeField]private RectTransform purchasedDaubAlertRT;		
	[SerializeField]private RectTransform promoPaytableButton;
	[SerializeField]private RectTransform promoPaytableHolderRt;

	[SerializeField]private Image buyPanel;
	[SerializeField]private Text roomName;
	[SerializeField]private Image currencyPanel;
	[SerializeField]private Image[] cards;
	[SerializeField]private Image[] buyButtons;
	[SerializeField]private Image roomGoalsHolder;
	[SerializeField]private Image selectCard;
	[SerializeField]private Image notificationMark;
	[SerializeField]private Image freeDaubAlertImage;	
	[SerializeField]private Image purchasedDaubAlertImage;	
	[SerializeField]private UnitySWF.SWF.AnimationPlayer collectionButtonAnimation;
	[SerializeField]private CanvasGroup backFader;
	[SerializeField]private GroupAnimatorHelper buyPanelAnimatorHelper;
	[SerializeField]private GroupAnimatorHelper currencyPanelAnimatorHelper;
	[SerializeField]private TalreBex.UI.ImageText2 daubAlertTimer;

	private Sequence sequence;
	private const float frameTime = 1f / 32f;
	private const float frameAmount = 21f;
    /// <summary>
    /// Divides the show durations: with 5, 1f / coef is 0.2s and 3f / coef is 0.6s.
    /// </summary>
    private float coef = 5f;
	//	totalTime uses for tween settings insertion
	private float totalTime;

	public void ActivateFader(bool status)
	{
		// Inverted mapping: true makes the fader fully transparent, false fully opaque.
		backFader.alpha = status ? 0f : 1f;
	}
	public Sequence Animate()
	{
		totalTime = 21 * frameTime;
		// Start states are set before the tweens are built so each tween animates from the hidden
		// values instead of from wherever the previous show or hide left them.
		SetStartStates();
		sequence = DOTween.Sequence();
		AppendMovementPart();
		AppendScalePurchasePanel();
		return sequence;
	}
	public YieldInstruction AnimateHide()
	{
		totalTime = 21 * frameTime;
		sequence = DOTween.Sequence();
		AppendFinishMovementPart();
		// Join places a tween at the start time of the last inserted one, 0.5s here, so the fader
		// fade and the three slides all begin at 0.5s and the panel and slides end at 2s.
		return sequence.Play().WaitForCompletion();
	}
	public void AnimateSelectCard()
	{
		if(freeDaubAlertRT.gameObject.activeSelf)
		{
			// These tweens run on their own, outside the show sequence, and only for banners
			// currently active.
			freeDaubAlertRT.DOScale(Vector3.zero,0.5f);
			freeDaubAlertImage.DOFade(0f,0.5f);
		}

		if(purchasedDaubAlertRT.gameObject.activeSelf)
		{
			purchasedDaubAlertRT.DOScale(Vector3.zero,0.5f);
			purchasedDaubAlertImage.DOFade(0f,0.5f);
		}
	}
	void SetStartStates()
	{
        // Same Y the hide animation slides the panel back to; the show animation raises it to 400.
        buyPanelRT.anchoredPosition = new Vector2(0f, 245f);
		collectionButtonAnimation.LabelName = "open";
		collectionButtonAnimation.LabelTime = 0;
		collectionButtonAnimation.Stop();
		buyPanel.color = selectCard.color = notificationMark.color = transparentWhite;
		for (int i = 0; i < cardsRT.Length; i++)
		{
			// Cards, badges, locks and buttons start at zero scale so AppendScalePurchasePanel can
			// grow them in.
			cardsRT[i].localScale = discountBadgesRT[i].localScale = locksRT[i].localScale = Vector3.zero;
			cards[i].color = transparentWhite;
            buyButtonsRT[i].localScale = Vector3.zero;
		}
		currencyPanelRT.anchoredPosition = new Vector2(-100f, -60f);
		roomNameRT.anchoredPosition = new Vector2(-135f, 805.1f);
		Color c = roomName.color;
		c.a = 0f;
		roomName.color = c;
		// Starts 10% wider on X; the show sequence settles it to 1 between 0.4s and 0.6s.
		currencyPanelRT.localScale = new Vector3(1.1f,1f,1f);
	}

	void AppendFinishMovementPart()
	{
		sequence.Insert(
			0.5f,
			backFader.DOFade(0f, 1f));
		if(promoPaytableHolderRt.gameObject.activeSelf)
		{
			sequence.Insert(0.5f, 
				promoPaytableButton.DOScale(0f, 1f));
		}
		sequence.Join(
			buyPanelRT.DOAnchorPosY(245f, 1.5f));
		sequence.Join(
			roomNameRT.DOAnchorPosX(500, 1.5f).SetEase(Ease.OutBack));
		sequence.Join(
			currencyPanelRT.DOAnchorPosX(-150f, 1.5f).SetEase(Ease.OutBack));
		sequence.InsertCallback(0.5f,()=>{
			collectionButtonAnimation.Stop();
			collectionButtonAnimation.LabelName = "close";
			collectionButtonAnimation.LabelTime = 0f;
			collectionButtonAnimation.IsLooped = false;
			collectionButtonAnimation.Play();
		});
	}

	void AppendMovementPart()
	{
        // Timeline with coef 5: currency panel slides over 0–0.4s, buy panel rises over 0–0.6s,
        // and the panel, mark and name fade in over 0.2–0.4s.
        sequence.Insert(0f, currencyPanelRT.DOAnchorPosX(100f, 2f / coef));
        sequence.Insert(2f / coef, currencyPanelRT.DOScaleX(1f, 1f / coef));
        sequence.Insert(0f, buyPanelRT.DOAnchorPosY(400f, 3f / coef));
        sequence.Insert(1f / coef, buyPanel.DOFade(1, 1f / coef));
        sequence.Insert(1f / coef, notificationMark.DOFade(1, 1f / coef));
        // Room name overshoots to 17.62 over 0.2–0.4s, then settles back to 7.62 over 0.4–0.6s;
        // these move localPosition although the start state sets anchoredPosition.
        sequence.Insert(1f / coef, roomNameRT.DOLocalMoveX(17.62f, 1f / coef));
        sequence.Insert(2f / coef, roomNameRT.DOLocalMoveX(7.62f, 1f / coef));
        sequence.Insert(1f / coef, roomName.DOFade(1, 1f / coef));
        // At 1s the one-shot "open" label plays and OnCollectionOpenFinish is subscribed; that
        // handler unsubscribes itself, so it runs once per show.
        sequence.InsertCallback(1f, ()=>{
			if(collectionButtonAnimation.IsPlaying)
				collectionButtonAnimation.Stop();
			collectionButtonAnimation.LabelName = "open";
			collectionButtonAnimation.IsLooped = false;
			collectionButtonAnimation.LabelTime = 0f;
			collectionButtonAnimation.OnPlayEnd+= OnCollectionOpenFinish;
			collectionButtonAnimation.Play();
        });
        sequence.Insert(2f / coef, selectCard.DOFade(1, 1f / coef));



		//		Daub Alert Animation if have one
		CheckDaubAlertBanners(sequence);
	}

	/// <summary>
	/// Swaps the finished one-shot "open" label for the looped "glow" label.
	/// </summary>
	void OnCollectionOpenFinish(UnitySWF.SWF.AnimationPlayer obj)
	{		
		collectionButtonAnimation.Stop();
		collectionButtonAnimation.OnPlayEnd-= OnCollectionOpenFinish;
		//	SWF animation played in loop(glowing), first time it's played in one play mode
		collectionButtonAnimation.LabelName = "glow";
		collectionButtonAnimation.LabelTime = 0f;
		collectionButtonAnimation.IsLooped = true;
		collectionButtonAnimation.Play();
	}

	/// <summary>
	/// Three outcomes: the free banner when the active round has the daub alert flag and no
	/// purchased seconds remain, the purchased banner whenever seconds remain (round flag not
	/// checked), otherwise both hidden.
	/// </summary>
	public void CheckDaubAlertBanners(Sequence seq=null){
		//		Daub alert banners animation
		if(seq==null)
			seq = DOTween.Sequence();

		bool isDaubAlertOn = Assets.Scripts.GameLogic.Instance.BingoIsland != null && Assets.Scripts.GameLogic.Instance.BingoIsland.ActiveBingoRound!=null && Assets.Scripts.GameLogic.Instance.BingoIsland.ActiveBingoRound.InitIsDaubAlertOn;
		if(isDaubAlertOn && Assets.Scripts.GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert()==0){
			freeDaubAlertRT.gameObject.SetActive(true);
			purchasedDaubAlertRT.gameObject.SetActive(false);
			freeDaubAlertRT.localScale = new Vector3(1.4f,1.4f,1.4f);
			freeDaubAlertImage.color = new Color(1f,1f,1f,0f);
			// Trace: scale 1.4 shrinks to 0.8 over 1.0–1.3s, then grows to 1 over 1.3–1.45s, while
			// alpha fades in over 1.1–1.4s.
			seq.Insert(1f,freeDaubAlertRT.DOScale(new Vector3(0.8f,0.8f,0.8f),0.3f));
			seq.Insert(1.3f,freeDaubAlertRT.DOScale(Vector3.one,0.15f));
			seq.Insert(1.1f,freeDaubAlertImage.DOFade(1f,0.3f));
		}else if(Assets.Scripts.GameLogic.Instance.PlayerStorage.SecondsLeftDaubAlert()>0 ){
			purchasedDaubAlertRT.gameObject.SetActive(true);
			freeDaubAlertRT.gameObject.SetActive(false);

			AnimatePurchasedDaubAlert(seq);
			
		}else{
			freeDaubAlertRT.gameObject.SetActive(false);
			purchasedDaubAlertRT.gameObject.SetActive(false);
		}
	}

	public void AnimatePurchasedDaubAlert(Sequence seq=null){
		//		Daub alert banners animation
		if(seq==null)
			seq = DOTween.Sequence();

		// Timer stays hidden until the 1.4s callback, when the banner has finished fading in.
		daubAlertTimer.gameObject.SetActive(false);
		purchasedDaubAlertRT.localScale = new Vector3(1.4f,1.4f,1.4f);
		purchasedDaubAlertImage.color = new Color(1f,1f,1f,0f);
		seq.Insert(1f,purchasedDaubAlertRT.DOScale(new Vector3(0.8f,0.8f,0.8f),0.3f));
		seq.Insert(1.3f,purchasedDaubAlertRT.DOScale(Vector3.one,0.15f));
		seq.Insert(1.1f,purchasedDaubAlertImage.DOFade(1f,0.3f));

		seq.InsertCallback(1.4f,()=>{
			daubAlertTimer.gameObject.SetActive(true);
		});
	}

	void AppendScalePurchasePanel(){
        float durationSingleCard = 0.15f;

		// First card starts at 0.6s, when the buy panel rise ends, and each next card 0.15s later.
		totalTime = 3f / coef;
		for (int i = 0; i < cardsRT.Length; i++)
		{
			sequence.Insert(totalTime, cardsRT[i].DOScale(1f, 1f / coef));
			sequence.Insert(totalTime, discountBadgesRT[i].DOScale(1f, 1f / coef));
			sequence.Insert(totalTime, locksRT[i].DOScale(1, 1f / coef));
			sequence.Insert(totalTime, cards[i].DOFade(1, 1f / coef));
			// Button pop time for card i is 0.7 × (0.6 + 0.15i) + 1/7 + 0.3: card 0 grows to 1.2
			// at about 0.863s, card 1 at about 0.968s, so buttons stagger by 0.105s instead of
			// 0.15s.
			sequence.Insert(totalTime * 0.7f + 1f / 7f + 0.3f, buyButtonsRT[i].DOScale(1.2f, 1f / coef));
			// Shrinks back to 1 over 0.1s, starting right after the 0.2s grow ends.
			sequence.Insert(totalTime * 0.7f + 1f / 7f + 0.3f + 1f / coef, buyButtonsRT[i].DOScale(1f, 0.5f / coef));
			totalTime += durationSingleCard;
		}
	}
}
