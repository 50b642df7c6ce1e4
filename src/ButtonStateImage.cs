/*
 * Moves an image between two anchored positions as pointer events arrive: it shifts on press and
 * goes back on release or when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonStateImage : MonoBehaviour
{
    public Image ButtonImage;
    public Vector2 NormalPosition;
    public Vector2 PressedPosition;
	
	public void OnPointerDown(BaseEventData e)
	{
		ButtonImage.rectTransform.anchoredPosition = PressedPosition;
	}

	public void OnPointerUp(BaseEventData e)
	{
		ButtonImage.rectTransform.anchoredPosition = NormalPosition;
	}

	public void OnPointerExit(BaseEventData e)
	{
		ButtonImage.rectTransform.anchoredPosition = NormalPosition;
	}
}
