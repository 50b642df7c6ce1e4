/*
 * Shows one case with its multiplier and can fade it out. FadeOut fades the image and text
 * together over one second, then Clear restores full alpha and deactivates the object, so the case
 * appears opaque when reactivated.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class DealOffer : MonoBehaviour
{
	public Text MultiplierText;

	public Image CaseImage;

	public void SetMultiplier(float multiplier)
	{
		MultiplierText.text = $"{multiplier}";
	}

	public Tween FadeOut()
	{
		var sequence = DOTween.Sequence();
		sequence.Join(CaseImage.DOFade(0f, 1f));
		sequence.Join(MultiplierText.DOFade(0f, 1f));
		sequence.AppendCallback(Clear);
		
		return sequence;
	}

	void Clear()
	{
		var color = CaseImage.color;
		color.a = 1f;
		CaseImage.color = color;

		color = MultiplierText.color;
		color.a = 1f;
		MultiplierText.color = color;
		
		gameObject.SetActive(false);
	}
}
