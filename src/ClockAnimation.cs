/*
 * Animates an hourglass. AppearAnimation drops the clock into place and levels it. AnimateSand
 * drains the top sand into the bottom over the given time while cycling falling-sand frames. Both
 * reset the sand to its start layout first.
 */
#region

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ClockAnimation : MonoBehaviour {
    public RectTransform BotSand;

    public RectTransform
        TopSand;

    public RectTransform Main;

    public Image DropSand;

    public Sprite[] DropSandSprites;

    private void OnEnable() {
        if (BotSand != null && TopSand != null && DropSand != null)
        {
            // The bottom sand starts 67 units up and the top sand at rest; AnimateSand moves each
            // of them by 67.
            BotSand.anchoredPosition = new Vector2(0, 67);
            TopSand.anchoredPosition = new Vector2(0, 0);

            DropSand.gameObject.SetActive(false);
        }
    }

    private void SetStartPosition() {
        BotSand.anchoredPosition = new Vector2(0, 67);
        TopSand.anchoredPosition = new Vector2(0, 0);

        DropSand.gameObject.SetActive(false);
    }

    public Tween AppearAnimation() {
        SetStartPosition();

        var sequence = DOTween.Sequence();
        sequence.Append(Main.DOAnchorPosY(-50, 0.25f));
        sequence.Append(Main.DORotate(Vector3.zero, 0.35f));

        return sequence;
    }

    public Tween AnimateSand(float time) {
            SetStartPosition();
        
        var sequence = DOTween.Sequence();
        sequence.Append(TopSand.DOAnchorPosY(-67, time).SetEase(Ease.Linear));
        sequence.Join(BotSand.DOAnchorPosY(0, time).SetEase(Ease.Linear));
        sequence.Join(DropSandSequence(time));
        return sequence;
    }

    private Sequence DropSandSequence(float time) {
        float dropSandTime = 0.1f;
        // One frame per 0.1 s, truncated: time 1.25 gives 12 frames, cycling sprites 0, 1, 2, 0
        // when there are three; DropSandSprites must be non-empty whenever time is at least 0.1.
        int dropSandTimes = (int) (time / dropSandTime);
        DropSand.gameObject.SetActive(true);
        var sequence = DOTween.Sequence();
        for (int i = 0; i < dropSandTimes; i++) {
            var sprite = DropSandSprites[i % DropSandSprites.Length];
            sequence.AppendCallback(() => DropSand.sprite = sprite);
            sequence.AppendInterval(dropSandTime);
        }
        sequence.AppendCallback(() => DropSand.gameObject.SetActive(false));
        return sequence;
    }
}
