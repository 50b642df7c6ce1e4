/*
 * Runs the wheel-of-fortune bonus: SpinItemTask resets the wheel, starts a 10 s auto-spin timer
 * and runs WaitTillHide, after which a popup shows the won multiplier. WaitTillHide slides the
 * slot screen away and the wheel parts in, then waits on readyToHide, which is set only by the
 * rotation sequence that OnSpinButtonPressed builds. That method also picks the winning sector and
 * fills nonWinningSectors, which WaitTillHide and HideWheelOfFortune then use to highlight the
 * winner and restore the wheel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GameCore.UI.Popups;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.BucketStorageUI;
using Slotmachine.Logic.Models;
using Slotmachine.UI;
using DG.Tweening;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using SpicyPixel.Threading.Tasks;
using System.Threading.Tasks;
using System;
using System.Linq;
using Slotmachine.Logic;
using UnitySWF.SWF;

public class WheelOfFortuneAnimation : Slotmachine.UI.SlotBaseAnimation
{
    [SerializeField]
    private Image featureBg;
    [SerializeField]
    private Image wheel;
    [SerializeField]
    private Image fader;
    [SerializeField]
    private Image winSectorImage;
    [SerializeField]
    private RectTransform thisRt;
    [SerializeField]
    private RectTransform allItemsRt;
    [SerializeField]
    private RectTransform slotScreen;
    [SerializeField]
    private RectTransform upperPart;
    [SerializeField]
    private RectTransform lowerPart;
    [SerializeField]
    private RectTransform pointer;
    [SerializeField]
    private RectTransform winSectorRt;
    [SerializeField]
    private RectTransform sectorsRt;
    [SerializeField]
    private AnimationPlayer arrowsLeft;
    [SerializeField]
    private AnimationPlayer arrowsRight;
    [SerializeField]
    private AnimationPlayer arrowsDev;
    [SerializeField]
    private AnimationPlayer cactusJump;
    [SerializeField]
    private AnimationPlayer coloredDots;
    [SerializeField]
    private AnimationPlayer triangleStar;

    [SerializeField] private Text[] sectors;
    [SerializeField]
    private Button spinButton;
    [SerializeField]
    private TalreBex.UI.ImageAnimation spinButtonImageAnimation;

    [SerializeField]
    private BucketImage bgBi;
    [SerializeField]
    private BucketImage wheelBi;
    [SerializeField]
    private BucketImage wheelFrameBi;
    
    private List<WheelOfFortuneItem> wheelOfFortuneItems;
    private WheelOfFortuneItem wheelOfFortuneItem;

    /// <summary>
    /// Set only when the spin sequence completes; WaitTillHide polls it each frame.
    /// </summary>
    private bool readyToHide;


    private SlotUIManager slotUIManager;

    private Text winSector;
    private List<Text> nonWinningSectors;
    private List<Color> oldColorsSectors;

    /// <summary>
    /// This is the angle between adjacent sectors as the spin math uses it, and startRotation is
    /// half of it.
    /// </summary>
    private float rotationStep = -16.363636f;
    private float startRotation = -8.181818f;
    
    public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
    {
        wheelOfFortuneItem = spinResult.Spins[spinIndex].WheelOfFortuneItem;
        winSectorImage.color = new Color(1, 1, 1, 0);
        this.gameObject.SetActive(true);
        // Resets to startRotation, the same angle OnSpinButtonPressed computes for sector 1 before
        // adding full turns.
        this.wheel.rectTransform.rotation = Quaternion.identity;
        this.wheel.rectTransform.Rotate(Vector3.forward * startRotation);
        readyToHide = false;
        // Presses spin automatically after 10 s if the button is still interactable.
        StartCoroutine(WaitTillAutoSpin());
        
        LSingleton<SoundManger>.Instance.PlaySlotFeatureBgSound("megaBonusBgSnd");
        
        // The lambda follows the WaitTillHide coroutine task: it swaps the background sound for
        // the summary sound, then shows the popup with the won multiplier and returns its
        // show-and-wait-hide task.
        return TaskHelpersThen.OkTaskVoid(
            UnityTaskFactory.Default.StartNew(WaitTillHide()),
            () =>
            {
                LSingleton<SoundManger>.Instance.StopSlotFeatureBgSound("megaBonusBgSnd");
                LSingleton<SoundManger>.Instance.PlaySlotFeatureEffectSound("megaBonusWheelSummarySnd");

                var popup = PopupsContainer.Get<WheelOfFortunePopup>("Popup.WheelOfFortune");
                popup.SetData(wheelOfFortuneItem.Multiplier);
                return popup.ShowAndWaitHidePopup();
            });
    }
    
    public override void Init(SlotUIManager slotUIManager)
    {
        this.slotUIManager = slotUIManager;
        Slotmachine.Logic.Slotmachine slotMachine = slotUIManager.SlotmachineController.ActiveSlotmachine;
        SlotmachineMechanic mechanic = slotMachine.Mechanic;
        // With no items configured, the sector texts stay untouched and wheelOfFortuneItems
        // remains null.
        if (mechanic.WheelOfFortuneItems != null && mechanic.WheelOfFortuneItems.Count > 0)
        {
            wheelOfFortuneItems = mechanic.WheelOfFortuneItems;
            bgBi.UpdateImage();
            wheelBi.UpdateImage();
            wheelFrameBi.UpdateImage();
            // Needs at least as many items as sector texts; item i labels sector i.
            for (int i = 0; i < sectors.Length; i++)
            {
                sectors[i].text = wheelOfFortuneItems[i].Description;
            }
        }
    }

    public IEnumerator WaitTillHide()
    {
        yield return new WaitForSeconds(2f);
        IdleAnimation();
        
        spinButtonImageAnimation.enabled = true;
        // Parks the lower and upper parts off screen and clears the fader before they animate in.
        lowerPart.anchoredPosition = new Vector2(0, -700f);
        upperPart.anchoredPosition = new Vector2(0, 330);
        fader.color = new Color(0, 0, 0, 0);
        // The parts slide in only after the slot screen has slid out: both overshoot by 12 in 0.5
        // s and settle at 0 in 0.15 s while the fader darkens to 0.4.
        ShowHideSlotScreen(false).OnComplete((() =>
        {
            Sequence showFeatureSequence = DOTween.Sequence();
            showFeatureSequence.Insert(0, lowerPart.DOAnchorPosY(12f, 0.5f));
            showFeatureSequence.Insert(0, upperPart.DOAnchorPosY(-12f, 0.5f));
            showFeatureSequence.Insert(0, fader.DOFade(0.4f, 0.7f));
            showFeatureSequence.Insert(0.5f, lowerPart.DOAnchorPosY(0f, 0.15f));
            showFeatureSequence.Insert(0.5f, upperPart.DOAnchorPosY(0f, 0.15f));
        }));
        yield return new WaitForSeconds(0.7f);

        yield return new WaitForSeconds(1f);

        // Blocks until the rotation sequence completes, however long it takes the player or the
        // auto-spin to start it.
        while (!readyToHide)
        {
            yield return null;
        }
        
        coloredDots.Play("winAnimation");
        winSectorImage.DOFade(1f, 0.5f).OnComplete((() =>
        {
            triangleStar.gameObject.SetActive(true);
            triangleStar.IsLooped = true;
            triangleStar.Play();
        }));

        // Saves each losing sector's color in list order so HideWheelOfFortune can restore them by
        // index.
        oldColorsSectors = new List<Color>();
        foreach (var sector in nonWinningSectors)
        {
            oldColorsSectors.Add(sector.color);
            sector.DOColor(new Color(0,0,0,0.1f), 0.3f);
        }
        Sequence winSectorSeq = DOTween.Sequence();
        // Moved under winSectorRt for the pulsing highlight; HideWheelOfFortune moves it back to
        // sectorsRt.
        winSector.rectTransform.SetParent(winSectorRt);
        LSingleton<SoundManger>.Instance.PlaySlotFeatureEffectSound("megaBonusWheelWinSnd");
        winSectorSeq.Insert(0, winSector.rectTransform.DOScale(1.2f * Vector2.one, 0.3f));
        winSectorSeq.Insert(0.3f, winSector.rectTransform.DOScale(0.8f * Vector2.one, 0.3f));
        winSectorSeq.SetLoops(-1);
        
        yield return new WaitForSeconds(5f);
        winSectorSeq.Kill();
        HideWheelOfFortune();
    }

    private IEnumerator WaitTillAutoSpin()
    {
        yield return new WaitForSeconds(10f);
        if (spinButton.interactable)
        {
            OnSpinButtonPressed();
        }
    }

    private void IdleAnimation()
    {
        arrowsLeft.Play("static");
        arrowsRight.Play("static");
        arrowsDev.IsLooped = true;
        arrowsDev.Play();
        coloredDots.Play("routineAnimation");
        cactusJump.Stop();
        cactusJump.Rewind();
        triangleStar.gameObject.SetActive(false);
    }
    private void HideWheelOfFortune()
    {
        // Cleanup waits for the slot screen to slide back, then resets scale, colors, visibility
        // and the spin button for the next feature.
        ShowHideSlotScreen(true).OnComplete((() =>
        {
            winSector.rectTransform.SetParent(sectorsRt);
            winSector.rectTransform.localScale = Vector2.one;

            for (int i = 0; i < nonWinningSectors.Count; i++)
            {
                nonWinningSectors[i].color = oldColorsSectors[i];
            }
            this.gameObject.SetActive(false);
            spinButton.interactable = true;
        }));
    }


    public void OnSpinButtonPressed()
    {
        spinButtonImageAnimation.enabled = false;
        spinButton.interactable = false;
        arrowsLeft.Play("win");
        arrowsRight.Play("win");
        arrowsDev.Stop();
        arrowsDev.Rewind();
        cactusJump.IsLooped = true;
        cactusJump.Play();
        Sequence rotationSeq = DOTween.Sequence();

        RectTransform mask = wheel.rectTransform;
        // Alias holds the 1-based number of the winning sector; Int32.Parse throws if it is not
        // numeric.
        int winIndex = Int32.Parse(wheelOfFortuneItem.Alias) ;
        winSector = sectors[winIndex-1];

        nonWinningSectors = new List<Text>();
        for (int i = 0; i < sectors.Length; i++)
        {
            if (i != winIndex - 1)
            {
                nonWinningSectors.Add(sectors[i]);
            }
        }
        // Sector n sits at startRotation minus (n-1) steps, plus three full backward turns. For
        // winIndex 3: currentRotation = -8.18 + 32.73 = 24.55, newRotation = -1055.45,
        // slowRotation = -1063.45, and finalRotation = -335.45, since C# % keeps the dividend's
        // sign.
        float currentRotation = startRotation - (winIndex -1) * rotationStep;
        float newRotation = -1080 + currentRotation;
        float slowRotation = newRotation - 8;
        float finalRotation = newRotation % 360;
        rotationSeq.InsertCallback(0f,(() =>
        {
            LSingleton<SoundManger>.Instance.PlaySlotFeatureEffectSound("megaBonusWheelStartSnd");
        }));
        // The timeline is a 1 s windup to -3 degrees, then a 6 s FastBeyond360 spin that
        // overshoots the target by 8 degrees. Finally a 1 s Fast tween eases back, and because
        // finalRotation equals newRotation modulo 360, it travels only those 8 degrees.
        rotationSeq.Insert(0f, mask.DORotate(new Vector3(0f, 0f, -3), 1f, RotateMode.Fast));
        rotationSeq.InsertCallback(1f,(() =>
        {
            LSingleton<SoundManger>.Instance.PlayWheelSpinSound();
        }));
        rotationSeq.Insert(1f, mask.DORotate(new Vector3(0f, 0f, slowRotation), 6f, RotateMode.FastBeyond360));
        // 24 pointer ticks of 5/24 s fill the 1 s to 6 s window of the fast spin.
        float rotationStepTime = 5f/24;
        rotationSeq.Insert(7f, mask.DORotate(new Vector3(0f, 0f, finalRotation), 1f, RotateMode.Fast));
            rotationSeq.InsertCallback(5.3f, (() =>
        {
            LSingleton<SoundManger>.Instance.StopWheelSpinSound();
            LSingleton<SoundManger>.Instance.PlaySlotFeatureEffectSound("megaBonusWheelStopSnd");
        }));
        RectTransform pointerRotationRT = pointer;
        for (int i = 0; i < 24; i++)
        {
            // For i = 0, the pointer tilts to 18 degrees between 1 s and about 1.10 s and returns
            // by about 1.21 s.
            float t = 1 + i * rotationStepTime;
            float p = rotationStepTime/2;
            rotationSeq.Insert(t, pointerRotationRT.DORotate(new Vector3(0f,0f,18f), p, RotateMode.Fast));
            rotationSeq.Insert(t+p, pointerRotationRT.DORotate(new Vector3(0f, 0f, 0f), p, RotateMode.Fast));
        }

        // Four slower 0.2 s ticks run from 6 s to 6.8 s, followed by a -6 degree recoil ending at
        // 7.4 s, while the wheel eases back until 8 s.
        rotationSeq.Insert(6f,pointerRotationRT.DORotate(new Vector3(0f,0f,18f), 0.2f, RotateMode.Fast));
        rotationSeq.Insert(6.2f,pointerRotationRT.DORotate(new Vector3(0f,0f,0f), 0.2f, RotateMode.Fast));
        rotationSeq.Insert(6.4f,pointerRotationRT.DORotate(new Vector3(0f,0f,18f), 0.2f, RotateMode.Fast));
        rotationSeq.Insert(6.6f,pointerRotationRT.DORotate(new Vector3(0f,0f,0f), 0.2f, RotateMode.Fast));
        
        rotationSeq.Insert(6.8f,pointerRotationRT.DORotate(new Vector3(0f,0f,-6f), 0.3f, RotateMode.Fast));
        rotationSeq.Insert(7.1f,pointerRotationRT.DORotate(new Vector3(0f,0f,0f), 0.3f, RotateMode.Fast));
        // The sequence ends at 8 s with the wheel's last tween; this flag releases WaitTillHide.
        rotationSeq.OnComplete(() => readyToHide = true);
    }

    private Sequence ShowHideSlotScreen(bool show)
        {
            Sequence showHideSeq = DOTween.Sequence();
            // Both anchors shift by one width over 1 s: hiding moves the screen on x from 0..1 to
            // -1..0, fully off to the left, and showing moves it back.
            showHideSeq.Join(
                DOTween.To(() => slotScreen.anchorMin,
                    x => slotScreen.anchorMin = x, new Vector2((show ? 0 : -1), 0), 1));
            showHideSeq.Join(
                DOTween.To(() => slotScreen.anchorMax,
                    x => slotScreen.anchorMax = x, new Vector2((show ? 1 : 0), 1), 1));
            
            return showHideSeq;
        }
}
