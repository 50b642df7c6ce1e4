/*
 * Slides the Point image to the x value right when Toggle is on and left when it is off, keeping
 * its y. OnEnable syncs it, and OnValueChanged reads Toggle.isOn rather than its argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleWithPoint : MonoBehaviour
{
    public Toggle Toggle;
    public Image Point;
    public float left;
    public float right;

    public void OnValueChanged(bool value)
    {
        UpdateState();
    }

    void OnEnable()
    {
        UpdateState();
    }

    void UpdateState()
    {
        if (Toggle.isOn)
        {
            Point.rectTransform.anchoredPosition = new Vector2(right, Point.rectTransform.anchoredPosition.y);
        }
        else
        {
            Point.rectTransform.anchoredPosition = new Vector2(left, Point.rectTransform.anchoredPosition.y);
        }
    }
}
