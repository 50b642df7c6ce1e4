/*
 * Animates a tooltip overlay. A fader dims the screen, the description and close images pop in
 * with an overshoot, then the arrows fade in one by one and, once everything is shown, bob in a
 * loop. isActive tracks the open state for ShowOrHide. Hide is the instant teardown: it kills both
 * sequences, hides the holder and puts the arrows back where Show found them. OnCloseButton plays
 * the reverse animation and ends by calling Hide. The tooltip button and fader are disabled while
 * an animation runs and are re-enabled only at its end.
 */
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = TeldaRen.LLogger;

public class PawnShopPopupTooltip : MonoBehaviour
{
    [SerializeField] private Image[] arrows;
    [SerializeField] private Button fader;
    [SerializeField] private Button close;
    [SerializeField] private Image description;
    [SerializeField] private RectTransform holder;
    [SerializeField] private Button tooltipButton;

    private Sequence arrowsJumpingSeq;
    private Sequence showSeq;
    private Vector2[] startPositions;
    private bool isActive;
    
    /// <summary>
    /// Checks the holder rather than isActive, so it also applies while the close animation is
    /// still running.
    /// </summary>
    public void HideIfActive()
    {
        if (holder.gameObject.activeSelf)
            Hide();
    }

    public void ShowOrHide()
    {
        if(isActive)
            OnCloseButton();
        else
            Show();
    }
    
    public void Show()
    {
        isActive = true;
        PlaySoundBingoPopupOpen();
        tooltipButton.interactable = false;
        holder.gameObject.SetActive(true);
        
        fader.interactable = false;

        // Captured on every show, before any bobbing, so Hide can undo the relative moves of the
        // jumping loop.
        startPositions = new Vector2[arrows.Length];

        for (int i = 0; i < arrows.Length; i++)
        {
            startPositions[i] = arrows[i].rectTransform.anchoredPosition;
        }
        
        var seq = DOTween.Sequence();

        // Everything starts invisible: the fader and arrows at zero alpha, the description and
        // close at zero scale.
        var fullWhite = new Color(1f, 1f, 1f, 0f);
        fader.image.color = new Color(0f, 0f, 0f, 0f);
        description.rectTransform.localScale = Vector3.zero;
        close.image.rectTransform.localScale = Vector3.zero;
        foreach (var arrow in arrows)
        {
            arrow.color = new Color(1f, 1f, 1f, 0f);
        }
        

        // Timeline: the fader reaches 0.6 over 0.3 s, then description and close grow to 1.2 over
        // 0.3 s and settle to 1 over 0.1 s. The arrows therefore begin at 0.7 s and fade in 0.2 s
        // apart, so three arrows finish at 1.3 s.
        float startTime = 0.0f;
        seq.Insert(startTime, fader.image.DOFade(0.6f, 0.3f));
        startTime += 0.3f;
        seq.Insert(startTime, description.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f))
            .Insert(startTime, close.image.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f));
        
        startTime += 0.3f;
        seq.Insert(startTime, description.rectTransform.DOScale(Vector3.one, 0.1f))
            .Insert(startTime, close.image.rectTransform.DOScale(Vector3.one, 0.1f));
        startTime += 0.1f;
        
        for (int i = 0; i < arrows.Length; i++)
        {
            arrows[i].color = fullWhite;
            seq.Insert(startTime, arrows[i].DOFade(1f, 0.2f));
            startTime += 0.2f;
        }

        // Kept so a later Hide or OnCloseButton can kill the show animation if it is still
        // running.
        showSeq = seq;
        seq.OnComplete(() =>
        {
            tooltipButton.interactable = true;
            fader.interactable = true;
            arrowsJumpingSeq = DOTween.Sequence();
            var start = 0.0f;
            for (int i = 0; i < arrows.Length; i++)
            {
                // Each arrow moves 8 units down and then back up over 0.6 s, relative to where it
                // is. start is never advanced, so all arrows bob in step.
                arrowsJumpingSeq.Insert(start, arrows[i].rectTransform.DOAnchorPosY(-8, 0.3f).SetRelative(true).SetEase(Ease.Linear));
                var intereval = start + 0.3f;
                arrowsJumpingSeq.Insert(intereval, arrows[i].rectTransform.DOAnchorPosY(8, 0.3f).SetRelative(true).SetEase(Ease.Linear));
            }

            // Loops forever (-1); only the Kill in OnCloseButton or Hide stops it.
            arrowsJumpingSeq.SetLoops(-1);
        });
    }

    public void Hide()
    {
        showSeq.Kill(false);
        arrowsJumpingSeq.Kill(false);
        holder.gameObject.SetActive(false);

        // startPositions is null only if Show has never run. Then there is nothing to restore, and
        // the tooltip button is left as it is.
        if (startPositions == null)
            return;
        
        for (int i = 0; i < startPositions.Length; i++)
        {
            arrows[i].rectTransform.anchoredPosition = startPositions[i];
        }

        tooltipButton.interactable = true;
    }

    public void OnCloseButton()
    {
        isActive = false;
        PlaySoundBingoPopupClose();
        tooltipButton.interactable = false;
        // Both sequences are killed without completing, so the fade-out starts from wherever the
        // arrows, scales and fader are now.
        arrowsJumpingSeq.Kill(false);
        showSeq.Kill(false);
        fader.interactable = false;
        
        var seq = DOTween.Sequence();

        float startTime = 0;
        // Reverse timeline: arrows fade out 0.2 s apart, then description and close swell to 1.2
        // over 0.1 s and shrink to zero over 0.3 s, and the fader clears over 0.3 s. With three
        // arrows it ends at 1.3 s.
        for (int i = 0; i < arrows.Length; i++)
        {
            seq.Insert(startTime, arrows[i].DOFade(0f, 0.2f));
            startTime += 0.2f;
        }

        seq.Insert(startTime, description.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f))
            .Insert(startTime, close.image.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f));
        startTime += 0.1f;
        seq.Insert(startTime, description.rectTransform.DOScale(Vector3.zero, 0.3f))
            .Insert(startTime, close.image.rectTransform.DOScale(Vector3.zero, 0.3f));
        startTime += 0.3f;
        seq.Insert(startTime, fader.image.DOFade(0f, 0.3f));

        // Hide runs at the end to deactivate the holder and restore the arrow positions the
        // bobbing moved.
        seq.OnComplete(() =>
        {
            Hide();
        });
    }
    
    private void PlaySoundBingoPopupOpen()
    {
        var key = "BingoPopup.PopupOpen";
        var path = SoundManger.Instance.GetPath(key);
        AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
    }
    private void PlaySoundBingoPopupClose()
    {
        var key = "BingoPopup.PopupClosed";
        var path = SoundManger.Instance.GetPath(key);
        AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0f, false);
    }
}
