/*
 * Moves the bingo screen's panels in from off-screen. SetStartShowingPosition pushes four panels
 * out and shrinks card, booster view and bingo button to zero. ShowAnimation then tweens them back
 * to rest with an overshoot, so it must follow SetStartShowingPosition or nothing visibly moves.
 */
using DG.Tweening;
using UnityEngine;

public class BingoScreenAnimator : MonoBehaviour
{
    [SerializeField] private RectTransform card;
    [SerializeField] private RectTransform infoPanel;
    [SerializeField] private RectTransform settingsBack;
    [SerializeField] private RectTransform chatView;
    [SerializeField] private RectTransform ballsGrid;
    [SerializeField] private RectTransform boosterView;
    [SerializeField] private RectTransform cardsPanel;
    [SerializeField] private RectTransform bingoButton;

    /// <summary>
    /// Length in seconds of each tween; the bingo button finishes at 1.2 times this, 0.84 s at the
    /// default 0.7.
    /// </summary>
    [SerializeField] private float duration = .7f;

    public YieldInstruction ShowAnimation()
    {
        var sequence = DOTween.Sequence();

        sequence.Join(infoPanel.DOAnchorPosY(0, duration).SetEase(Ease.OutBack));
        sequence.Join(settingsBack.DOAnchorPosX(0, duration).SetEase(Ease.OutBack));

        sequence.Join(cardsPanel.DOAnchorPosX(0, duration).SetEase(Ease.OutBack));
        sequence.Join(ballsGrid.DOAnchorPosX(0, duration).SetEase(Ease.OutBack));

        sequence.Join(card.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        sequence.Join(boosterView.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));

        // Join tweens all start at time zero, while Insert at 0.2 × duration makes the button pop
        // in slightly after the rest.
        sequence.Insert(duration * .2f, bingoButton.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));

        return sequence.Play().WaitForCompletion();
    }


    public void SetStartShowingPosition()
    {
        // Offsets scale with each panel's own size, so a 200-unit-tall info panel starts at y =
        // 300.
        infoPanel.anchoredPosition = new Vector2(infoPanel.anchoredPosition.x, infoPanel.rect.height * 1.5f);
        settingsBack.anchoredPosition = new Vector2(settingsBack.rect.width * (-2.5f), settingsBack.anchoredPosition.y);
        cardsPanel.anchoredPosition = new Vector2(cardsPanel.rect.width * (-2f), cardsPanel.anchoredPosition.y);
        ballsGrid.anchoredPosition = new Vector2(ballsGrid.rect.width * 2.5f, ballsGrid.anchoredPosition.y);
        card.localScale = Vector3.zero;
        boosterView.localScale = Vector3.zero;
        bingoButton.localScale = Vector3.zero;
    }
}
