/*
 * Drives one tab header of the shop. Selecting shows the selected view and plays a short bounce,
 * while unselecting shows the plain view and slides it sideways. Init writes the counter text only
 * while that text is active. IsSelected reads the active state of the selected view, which
 * BuyPanelPopup checks before ticking the daub alert timer.
 */
using UnityEngine;
using Assets.Scripts.Game;
using UnityEngine.UI;
using DG.Tweening;

public class BuyPanelTopSwitcher : MonoBehaviour 
{			
	[SerializeField]
	private Image iconSmall;

	[SerializeField]
	private Image iconBig;

	[SerializeField]
	private Image selectedBg;

	[SerializeField]
	private RectTransform iconSmallRt;

	[SerializeField]
	private RectTransform iconBigRt;

    [SerializeField]
	private RectTransform currencyPanelRt;

    [SerializeField] private RectTransform selectedBgRt;

    [SerializeField] private RectTransform arrowRight;

    [SerializeField] private RectTransform arrowLeft;
    
    [SerializeField]
    private Text currencyText;

    [SerializeField]
    private RectTransform selectedViewRt;

    [SerializeField]
    private RectTransform unselectedViewRt;

    [SerializeField]
    private RectTransform animationObject;

    public float selectedXPos;

    public float selectedYPos;

    public float nearIsSelected;

	public void Init(string amount)
	{
		if (currencyText.gameObject.activeSelf)
		{
		    currencyText.text = amount;
		}
	}

    public void Select()
    {
        selectedViewRt.gameObject.SetActive(true);
        unselectedViewRt.gameObject.SetActive(false);
        var sequence = DOTween.Sequence();
        // The background width starts at 150, widens to 227 in 0.2 s, then settles at 207 in 0.1
        // s; the height stays 115.
        selectedBgRt.sizeDelta = new Vector2(150,115);
        // The animated object rises from y -10 to 10 in 0.2 s, then drops to 0 in 0.1 s, in step
        // with the width change.
        animationObject.anchoredPosition = new Vector2(0,-10);
        sequence.Insert(0, selectedBgRt.DOSizeDelta(new Vector2(227,115), 0.2f)).SetEase(Ease.Linear);
        sequence.Insert(0.2f, selectedBgRt.DOSizeDelta(new Vector2(207,115), 0.1f).SetEase(Ease.Linear));
        sequence.Insert(0, animationObject.DOAnchorPosY(10, 0.2f).SetEase(Ease.Linear));
        sequence.Insert(0.2f, animationObject.DOAnchorPosY(0, 0.1f).SetEase(Ease.Linear));

    }

    public bool IsSelected()
    {
        return selectedViewRt.gameObject.activeSelf;
    }

    public void Unselect(bool isPadded, float amount = 93)
    {
        selectedViewRt.gameObject.SetActive(false);
        unselectedViewRt.gameObject.SetActive(true);
        // When padded, the plain view moves to x = amount (93 by default) over 0.2 s; otherwise it
        // returns to the origin.
        if (isPadded)
        {
            unselectedViewRt.DOAnchorPos(new Vector2(amount, 0), 0.2f);
        }
        else
        {
            unselectedViewRt.DOAnchorPos(Vector2.zero, 0.2f);
        }
    }
}
