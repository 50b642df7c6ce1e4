/*
 * Slides the Blink rect horizontally from XFrom to XTo as a DOTween sequence, putting it back at
 * XFrom on Start, before each new sequence and when that sequence is killed.
 */
using DG.Tweening;
using UnityEngine;

public class BlinkAnimation : MonoBehaviour
{
    public float XFrom;
    public float XTo;
    public RectTransform Blink;

    private void Start()
    {
        this.StartPosition();
    }

    private void StartPosition()
    {
        this.Blink.anchoredPosition = new Vector2(XFrom, this.Blink.anchoredPosition.y);
    }

    /// <summary>
    /// Each of the count loops slides for time, then waits betweenTime.
    /// </summary>
    public Tween BlinkTween(float time, int count = 1, float betweenTime = 0, float startDelay = 0)
    {
        this.Blink.anchoredPosition = new Vector2(XFrom, this.Blink.anchoredPosition.y);

        var seq = DOTween.Sequence();

        seq.SetDelay(startDelay);
        seq.OnKill(StartPosition);

        seq.Append(this.Blink.DOAnchorPosX(XTo, time));
        seq.AppendInterval(betweenTime);
        seq.SetLoops(count);

        return seq;
    }
}
