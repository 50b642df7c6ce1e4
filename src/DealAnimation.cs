/*
 * Plays the take-the-deal bonus for a spin carrying TakeDealData and turns the result into that
 * spin's reward. SpinItemTask waits, then TakeDealTask resets the UI, activates the object and
 * runs the intro. GoButtonPressed starts MainSequence, and at the end of the intro GoAutoPress
 * invokes the Go button's click if goPressed is still false. MainSequence shows the offer number,
 * flashes random cases, then lights the cases listed for the current attempt and, except on the
 * third attempt, shows DealBanner. TakeDealPressed ends the deal, while GetLuckyPressed increments
 * attempt and reruns MainSequence. EndSequence completes the task with that attempt's multiplier.
 */
using Assets.Scripts.GameCore.UI.Popups;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using Slotmachine.Logic;
using Slotmachine.Logic.Models;
using Slotmachine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using AudioType = TalreBex.AssetsManagment.AudioType;

public class DealAnimation : SlotBaseAnimation
{
    #region Fields

    /// <summary>
    /// Number of random flashes before the real cases light. Each flash takes 0.3 s, so the shuffle
    /// runs about 5.1 s.
    /// </summary>
    private const int SHUFFLE_COUNT = 17;

    private bool goPressed;
    /// <summary>
    /// Zero-based index into MultiplierIndexes, Multipliers and OfferSprites. Clear sets it to 0
    /// and GetLuckyPressed raises it. MainSequence ends without a banner at 2, so it ranges from 0
    /// to 2.
    /// </summary>
    private int attempt;

    private List<TakeDealItem> takeDealItems;
    private TakeDealData takeDealData;

    /// <summary>
    /// Tweens that EndSequence kills. Killing the title blink fires BlinkAnimation's OnKill, which
    /// puts it back at its start.
    /// </summary>
    private List<Tween> runningTweens = new List<Tween>();

    private AudioSource backgroundAudioSource;

    /// <summary>
    /// Replaced by each TakeDealTask. EndSequence completes it with TrySetResult, so a second
    /// completion attempt is ignored rather than throwing.
    /// </summary>
    private TaskCompletionSource<DealAnimationResult> takeDealTcs;
    private SlotUIManager slotUIManager;

    #endregion Fields

    #region Public Fields

    public CanvasGroup BannerCanvasGroup;

    public BlinkAnimation TitleBlink;
    public BlinkAnimation OfferBlink;
    public BlinkAnimation GoBlink;

    public RectTransform MainMask;
    public RectTransform DealTitle;
    public Image DealTitleWoodPanel;
    public RectTransform SlotScreen;
    public RectTransform GoButtonRect;
    public RectTransform OfferCount;

    public Button GoButton;

    public Image LowerFaderImage;
    public Image UpperFaderImage;
    public Image OfferCountImage;
    public Sprite[] OfferSprites;

    public StarAnimation[] TitleStarAnimations;
    public StarAnimation[] GoStarAnimations;
    public StarAnimation[] OfferStarAnimations;

    public DealBanner DealBanner;

    public DealOffer[] NormalOffers;
    public DealOffer[] LightedOffers;

    #endregion Public Fields

    public override void Init(SlotUIManager slotUIManager)
    {
        this.slotUIManager = slotUIManager;

        var slotmachine = slotUIManager.SlotmachineController.ActiveSlotmachine;
        var mechanic = slotmachine.Mechanic;

        if (mechanic.IsTakeDeal)
        {
            takeDealItems = mechanic.TakeDealItems;

            // Offers are paired with TakeDealItems by index, so that list needs at least
            // NormalOffers.Length entries and LightedOffers needs at least as many slots, or
            // indexing throws.
            for (int i = 0; i < NormalOffers.Length; i++)
            {
                NormalOffers[i].SetMultiplier(takeDealItems[i].Multiplier);
                LightedOffers[i].SetMultiplier(takeDealItems[i].Multiplier);
            }
        }
    }

    /// <summary>
    /// Returns every piece to its pre-intro state so a repeated deal starts the same way. Go is
    /// hidden at scale 0, both faders are transparent, the title is raised to y 240 for its drop to
    /// 0, and the wood panel is opaque again after MainSequence faded it.
    /// </summary>
    private void Clear()
    {
        this.goPressed = false;
        this.GoButton.interactable = true;
        this.attempt = 0;

        this.GoButtonRect.localScale = Vector3.zero;

        this.LowerFaderImage.color = new Color(0, 0, 0, 0);
        this.UpperFaderImage.color = new Color(0, 0, 0, 0);
        this.OfferCount.anchoredPosition = new Vector2(-650, 0);
        this.DealTitle.anchoredPosition = new Vector2(270, 240);

        var color = this.DealTitleWoodPanel.color;
        color.a = 1;
        this.DealTitleWoodPanel.color = color;
    }

    public Task<DealAnimationResult> TakeDealTask(TakeDealData dealData)
    {
        // The completion source is created before the intro starts, so the returned task is the
        // one EndSequence later completes.
        takeDealTcs = new TaskCompletionSource<DealAnimationResult>();

        this.Clear();
        this.takeDealData = dealData;

        gameObject.SetActive(true);
        StartSequence();

        return takeDealTcs.Task;
    }

    #region Animations

    private Sequence ShowHideSlotScreen(bool show)
    {
        var seq = DOTween.Sequence();

        // Hiding moves the anchors to (-1,0)-(0,1), one parent width to the left, and showing
        // returns them to (0,0)-(1,1). The two tweens are joined so both edges move together over
        // 1.5 s.
        seq.Join(DOTween.To(() => SlotScreen.anchorMin,
                            x => SlotScreen.anchorMin = x,
                            new Vector2(show ? 0 : -1, 0),
                            1.5f));

        seq.Join(DOTween.To(() => SlotScreen.anchorMax,
                        x => SlotScreen.anchorMax = x,
                        new Vector2(show ? 1 : 0, 1),
                        1.5f));

        return seq;
    }

    private Sequence StartSequence()
    {
        var seq = DOTween.Sequence();

        seq.Append(ShowHideSlotScreen(false));

        seq.AppendCallback(() => PlayBgMusic());
        seq.AppendCallback(() => SoundManger.Instance.PlaySlotFeatureEffectSound("Announcer_0"));
        seq.Append(this.DealTitle.DOAnchorPosY(0, 0.8f).SetEase(Ease.OutBack));
        seq.AppendCallback(() => TitleLoopAnimation());

        seq.Append(FadeIn(true));

        seq.Append(this.GoButtonRect.DOScale(1, 0.5f).SetEase(Ease.OutBack));
        // Two loops of a 0.5 s slide plus a 3 s pause put the automatic press at least 7 s after
        // Go appears.
        seq.Append(GoBlink.BlinkTween(0.5f, 2, 3));

        seq.Join(this.GoStarAnimations[0].StarScaleTween(0.5f, 3, 1));
        seq.Join(this.GoStarAnimations[1].StarScaleTween(0.5f, 3, 1, 0.25f));

        seq.AppendCallback(() => GoAutoPress());

        return seq;
    }

    private void PlaySoundEffect(string key)
    {
        var trackPath = SoundManger.Instance.GetPath(key);
        var clip = AudioGlobalManager.Instance.Audio.GetAudioClip(trackPath);
        AudioGlobalManager.GetAudioInstance("general.popupappear").Play(clip, AudioType.Effect);
    }

    private void PlayBgMusic()
    {
        SoundManger.Instance.PlaySlotFeatureBgSound("BonusBackground");
    }

    private void TitleLoopAnimation()
    {
        runningTweens.Add(TitleBlink.BlinkTween(0.5f, 1, 3));
    }

    private void GoAutoPress()
    {
        if (!goPressed)
        {
            GoButton.onClick.Invoke();
        }
    }

    #endregion Animations

    #region Sequences

    private Tween FadeIn(bool isLower)
    {
        if (isLower)
        {
            return this.LowerFaderImage.DOFade(0.8f, 1);
        }
        else
        {
            return this.UpperFaderImage.DOFade(0.8f, 1);
        }
    }

    private Tween FadeOut()
    {
        // Picks the fader by the lower one's alpha when the tween is created, not when it plays.
        // On the first attempt the intro has left the lower fader at 0.8. Later attempts find it
        // at 0 and fade the upper one instead.
        if (this.LowerFaderImage.color.a != 0)
        {
            return this.LowerFaderImage.DOFade(0, 1);
        }
        else
        {
            return this.UpperFaderImage.DOFade(0, 1);
        }
    }

    private Tween ShuffleCases()
    {
        int count;
        int tmpIndex;
        int[][] attemptCases = new int[SHUFFLE_COUNT][];

        for (int i = 0; i < SHUFFLE_COUNT; i++)
        {
            // Random.Range with int bounds excludes the upper bound, so each flash lights 1 to 3
            // cases. The cases are drawn without repeats from indexes 0 to 7 because each pick is
            // removed from values.
            count = Random.Range(1, 4);
            attemptCases[i] = new int[count];
            var values = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };

            for (int k = 0; k < count; k++)
            {
                tmpIndex = Random.Range(0, values.Count);
                attemptCases[i][k] = values[tmpIndex];
                values.RemoveAt(tmpIndex);
            }
        }

        var seq = DOTween.Sequence();
        seq.AppendCallback(() => SoundManger.Instance.PlaySlotFeatureEffectSound("Suitcase_raffle_music"));

        for (int i = 0; i < SHUFFLE_COUNT; i++)
        {
            // Each callback needs its own copy, because the for-loop variable is shared by all
            // iterations and would read SHUFFLE_COUNT by the time the callbacks run.
            var index = i;

            seq.AppendCallback(() => CasesOn(attemptCases[index]));
            seq.AppendInterval(0.2f);
            seq.AppendCallback(() => CasesOff(attemptCases[index]));
            seq.AppendInterval(0.1f);
        }

        seq.AppendCallback(() => CasesOn(takeDealData.MultiplierIndexes[attempt]));
        seq.AppendCallback(() => SoundManger.Instance.PlaySlotFeatureEffectSound("Suitcase_Raffle_stops"));

        return seq;
    }

    private Tween FadeOutCases()
    {
        var seq = DOTween.Sequence();

        for (int i = 0; i < takeDealData.MultiplierIndexes[attempt].Length; i++)
        {
            seq.Join(LightedOffers[takeDealData.MultiplierIndexes[attempt][i]].FadeOut());
        }

        return seq;
    }

    private void CasesOn(int[] indexes)
    {
        for (int i = 0; i < indexes.Length; i++)
        {
            LightedOffers[indexes[i]].gameObject.SetActive(true);
        }
    }

    private void CasesOff(int[] indexes)
    {
        for (int i = 0; i < indexes.Length; i++)
        {
            LightedOffers[indexes[i]].gameObject.SetActive(false);
        }
    }

    private void SetOfferCount()
    {
        this.OfferCountImage.sprite = this.OfferSprites[attempt];
        this.OfferCountImage.SetNativeSize();
    }

    private Sequence MainSequence()
    {
        // Later attempts find the offer count at 650 after its exit, so it is moved back to the
        // left before every slide in.
        this.OfferCount.anchoredPosition = new Vector2(-820, 0);

        var seq = DOTween.Sequence();

        seq.AppendCallback(() => SetOfferCount());
        seq.Append(this.DealTitleWoodPanel.DOFade(0, 0.2f));

        seq.Append(this.OfferCount.DOAnchorPosX(0, 0.5f));
        seq.AppendCallback(() => SoundManger.Instance.PlaySlotFeatureEffectSound($"Announcer_{attempt + 1}"));

        seq.Append(this.OfferCount.DOScale(1.2f * Vector3.one, 0.5f));
        seq.Append(this.OfferCount.DOScale(1 * Vector3.one, 0.5f).SetEase(Ease.OutBack));

        seq.Append(this.OfferBlink.BlinkTween(0.5f, 1));
        seq.Join(OfferStarAnimations[0].StarScaleTween(0.5f, 1));
        seq.Join(OfferStarAnimations[1].StarScaleTween(0.5f, 1, 0, 0.2f));

        seq.Append(this.OfferCount.DOAnchorPosX(650, 0.5f));

        seq.Append(this.FadeOut());
        seq.Append(this.ShuffleCases());
        seq.Append(this.FadeIn(false));
        seq.AppendInterval(1);
        seq.Append(this.FadeOutCases());

        // Decided when the sequence is built. The third attempt always ends the deal with its own
        // multiplier and shows no banner.
        if (attempt == 2)
        {
            seq.AppendCallback(EndSequence);
        }
        else
        {
            seq.AppendCallback(() => SoundManger.Instance.PlaySlotFeatureEffectSound("TakeTheDeal_Summary1"));
            seq.Append(this.DealBanner.Show(attempt, takeDealItems, takeDealData));
        }

        return seq;
    }

    #endregion Sequences

    #region End Functions

    private void EndSequence()
    {
        foreach (var tween in runningTweens)
        {
            tween.Kill(true);
        }

        runningTweens.Clear();

        SoundManger.Instance.StopSlotFeatureBgSound("BonusBackground");
        SoundManger.Instance.PlaySlotFeatureEffectSound("TakeTheDeal_Summary2");

        // The result is set before the slot screen slides back, so awaiting code resumes while the
        // screen moves. The object is deactivated after the 1.5 s slide.
        this.takeDealTcs.TrySetResult(new DealAnimationResult()
        {
            Attempt = attempt,
            Multiplier = takeDealData.Multipliers[attempt]
        });

        var hidePanelSeq = ShowHideSlotScreen(true);
        hidePanelSeq.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    #endregion End Functions

    #region Clicks

    public void GoButtonPressed()
    {
        this.goPressed = true;
        this.GoButton.interactable = false;

        var seq = DOTween.Sequence();
        seq.Append(GoButtonRect.DOScale(0, 0.5f).SetEase(Ease.InBack));

        // MainSequence is built now and nested here, so it plays after the 0.5 s shrink.
        seq.Append(MainSequence());
    }

    public void TakeDealPressed()
    {
        this.BannerCanvasGroup.interactable = false;
        this.DealBanner.Hide().AppendCallback(() =>
        {
            EndSequence();
        });
    }

    public void GetLuckyPressed()
    {
        this.BannerCanvasGroup.interactable = false;
        // Incremented before MainSequence is built so the next round reads the next attempt's
        // data.
        attempt++;

        this.DealBanner.Hide().AppendCallback(() =>
        {
            MainSequence();
        });
    }

    #endregion Clicks

    public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
    {
        var dealData = spinResult.Spins[spinIndex].TakeDealData;
        if (dealData != null)
        {
            // For a deal spin, the reward becomes the chosen multiplier and the total win is
            // recalculated before the popup is shown with that value.
            return TaskBuilder.DelayTask(2.7f).OkTaskVoid(() =>
            {
                return TakeDealTask(dealData).OkTaskVoid(result =>
                {
                    spinResult.Spins[spinIndex].Reward = result.Multiplier;
                    this.slotUIManager.UpdateTotalWinCalculation();

                    var takeDealPopup = PopupsContainer.Get<TakeDealPopup>("Popup.TakeTheDeal");
                    takeDealPopup.SetData(result.Multiplier);

                    return takeDealPopup.ShowAndWaitHidePopup();
                });
            });
        }
        else
        {
            return Task.FromResult<object>(null);
        }
    }
}

/// <summary>
/// Attempt is the zero-based round at which the deal ended. Multiplier is the Multipliers entry at
/// that index.
/// </summary>
public class DealAnimationResult
{
    public float Multiplier { get; set; }

    public int Attempt { get; set; }
}
