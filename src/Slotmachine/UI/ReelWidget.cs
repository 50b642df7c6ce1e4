/*
 * Animates one vertical slot reel made of a ring of SymbolWidgets spaced elementSpace apart around
 * a middle element, with list index 0 at the bottom. Each Spin method resets per-spin state and
 * runs SpinCoroutine on the Unity thread factory, returning its Task. Each step tweens every
 * symbol down one slot, then moves the bottom one to the top and gives it a blur or blank sprite.
 * When the spin time runs out or StopSpin is called, the result sprites go into the slots that
 * five more steps bring to the rows, and AlignReel may then nudge the reel one slot. Init must run
 * before any spin.
 */
using System.Collections;
using System.Collections.Generic;
using TalreBex;
using TalreBex.UI;
using TalreBex.AssetsManagment;
using Slotmachine.Loby;
using Slotmachine.Logic.Models;
using UnityEngine;
using DG.Tweening;
using System.Threading.Tasks;
using UnityEngine.UI;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;

namespace Slotmachine.UI
{
    public class ReelWidget : MonoBehaviour
    {
        /// <summary>
        /// Parent into which SetSymbolsInFrame and SetSymbolInFrame move the symbol widgets.
        /// </summary>
        public RectTransform maskRect;

        public ReelsWidget reelsWidget;
        public ImageAnimation bigWinFrameAnimation;
        /// <summary>
        /// Shown by LockReel; hidden by UnlockReel and by Init.
        /// </summary>
        public GameObject lockReel;

        /// <summary>
        /// Duration of each one-slot tween while running and for the first four stop steps;
        /// ChangeStepTime can alter it mid-spin.
        /// </summary>
        public float StepTime { get; private set; }
        /// <summary>
        /// The running loop ends once CurrentSpinTime reaches this, so AddSpinTime and SetSpinTime
        /// take effect at the next step check.
        /// </summary>
        public float SpinTime { get; private set; }
        /// <summary>
        /// Sum of StepTime over the completed running steps; reset at the start of each spin.
        /// </summary>
        public float CurrentSpinTime { get; private set; }
        /// <summary>
        /// True from a Spin call until the final stop step has finished.
        /// </summary>
        public bool IsSpinning { get; private set; }

        /// <summary>
        /// Ordered bottom to top: element i rests at (i - middleIndex) * elementSpace, and the
        /// transposition methods rotate the list so this stays true after every step.
        /// </summary>
        private List<SymbolWidget> symbols;

        /// <summary>
        /// Replaced in Init by SlotmachineController.SpaceBetweenSymbols.
        /// </summary>
        private float elementSpace = 115f;
        private int elementsCount = 7;
        /// <summary>
        /// elementsCount / 2 rounded down, so 3 for seven symbols.
        /// </summary>
        private int middleIndex;

        private bool isReadyToStop;
        private bool isExpanded;
        /// <summary>
        /// Three result symbols for the rows, top to bottom; index 1 is the middle row. Null in
        /// digit and blank spins.
        /// </summary>
        private byte[] resultSymbols;
        private bool isDigitMultiplier;

        private Ease standartEase = Ease.Linear;
        private Ease endEase = Ease.OutBack;
        /// <summary>
        /// Either -1, 0 or 1: the stop shifts the results by this many slots and AlignReel then
        /// tweens them back by the same amount.
        /// </summary>
        private int alignAfterStop;
        /// <summary>
        /// Passed to the ease in StepSequence; it only has an effect with the OutBack ease on the
        /// last stop step.
        /// </summary>
        private float overshoot = 2f;

        /// <summary>
        /// Clearing isExpanded here restores the normal row-to-element mapping in GetSymbolWidget
        /// for the new spin.
        /// </summary>
        private void InitBeforeSpin()
        {
            isExpanded = false;
            alignAfterStop = 0;
            isReadyToStop = false;
            IsSpinning = true;
            CurrentSpinTime = 0f;
            SetSymbolsInFrame();
        }

        //MARK: Spin Methods
        public Task SpinReel(float _spinTime, float _stepTime, byte[] symbol)
        {
            InitBeforeSpin();
            resultSymbols = symbol;
            SpinTime = _spinTime;
            StepTime = _stepTime;

            // The middle-row result alone decides the nudge type.
            byte result = symbol[1];
            var symbolOptions = reelsWidget.SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.SymbolOptions[result];
            var nudgeType = symbolOptions.NudgeType;
            switch (nudgeType)
            {
                case NudgeType.Up:
                    // Random.Range with int arguments excludes the maximum, so this gives -1 or 0;
                    // the Down case gives 0 or 1 and Both gives -1, 0 or 1.
                    alignAfterStop = Random.Range(-1, 1);
                    break;

                case NudgeType.Down:
                    alignAfterStop = Random.Range(0, 2);
                    break;

                case NudgeType.Both:
                    alignAfterStop = Random.Range(-1, 2);
                    break;

                default:
                    alignAfterStop = 0;
                    break;
            }

            return TalreBex.UnityThread.Factory.StartNew(SpinCoroutine(false));
        }

        public Task SpinReelDigit(float _spinTime, float _stepTime, string alias, bool isMultiplier)
        {
            InitBeforeSpin();
            // With null results the stop phase skips the symbol branch, and only the alias digit
            // is placed, in the middle slot.
            resultSymbols = null;
            isDigitMultiplier = isMultiplier;
            SpinTime = _spinTime;
            StepTime = _stepTime;

            return TalreBex.UnityThread.Factory.StartNew(SpinCoroutine(true, alias));
        }

        public Task SpinReelIntoBlank(float _stepTime)
        {
            InitBeforeSpin();

            // Setting the stop flag before starting skips the running loop, so only the five stop
            // steps run, and with null results every written slot is blank.
            isReadyToStop = true;
            resultSymbols = null;

            StepTime = _stepTime;
            return TalreBex.UnityThread.Factory.StartNew(SpinCoroutine());
        }

        //MARK: Other Methods
        public bool IsWithNudge() => alignAfterStop != 0;

        public void LockReel()
        {
            lockReel.SetActive(true);
        }

        public void UnlockReel()
        {
            lockReel.SetActive(false);
        }

        public void AddSpinTime(float time)
        {
            SpinTime += time;
        }

        public void SetSpinTime(float time)
        {
            SpinTime = time;
        }

        public void ChangeStepTime(float time)
        {
            StepTime = time;
        }

        public void StopSpin()
        {
            // The running loop only checks this after the current step and transposition finish,
            // and the five stop steps still follow.
            isReadyToStop = true;
        }

        public SymbolWidget GetSymbolWidget(int index)
        {
            int realIndex = index;
            if (isExpanded) realIndex = 1;

            // Row 0 is the top row: with middleIndex 3, row 0 maps to element 4, row 1 to 3 and
            // row 2 to 2. When expanded, every row returns the middle element.
            int indexInReel = middleIndex + 1 - realIndex;
            return symbols[indexInReel];
        }

        public void SetSpriteFromCenter(int index, Sprite sprite)
        {
            // Same row mapping as GetSymbolWidget, but without the expanded override.
            int indexInReel = middleIndex + 1 - index;
            symbols[indexInReel].SetSprite(sprite, null);
        }

        public void SetDigitSprite(int index, string digitAlias)
        {
            // Unlike the row-based methods, this setter and the ones below take the raw list
            // index, where 0 is the bottom element; isDigitMultiplier from SpinReelDigit picks the
            // digit set.
            var digitSprite = reelsWidget.GetDigitSprite(digitAlias, isDigitMultiplier);
            var backlightSprite = reelsWidget.GetDigitBacklightSprite(digitAlias, isDigitMultiplier);
            symbols[index].SetSprite(digitSprite, backlightSprite);
        }

        public void SetBlankSprite(int index)
        {
            symbols[index].SetSprite(null, null);
        }

        public void SetSymbolSprite(int index, byte symbol)
        {
            var symbolSprite = reelsWidget.GetSprite(symbol);
            var backlightSprite = reelsWidget.GetBacklightSprite(symbol);
            symbols[index].SetSprite(symbolSprite, backlightSprite);
        }

        public void SetRandomNormalSprite(int index)
        {
            symbols[index].SetSprite(reelsWidget.GetRandomSymbolSprite(), null);
        }

        public void SetRandomBlurSprite(int index, bool isDigit)
        {
            if (isDigit)
            {
                symbols[index].SetSprite(reelsWidget.GetRandomDigitBlurSprite(isDigitMultiplier), null);
            }
            else
            {
                symbols[index].SetSprite(reelsWidget.GetRandomSymbolBlurSprite(), null);
            }
        }

        public void Init()
        {
            elementSpace = SlotmachineController.SpaceBetweenSymbols;

            resultSymbols = null;
            alignAfterStop = 0;

            lockReel.SetActive(false);
            isExpanded = false;

            // On the first call symbols is still null, so this only reparents the list left by an
            // earlier Init.
            SetSymbolsInFrame();

            symbols = new List<SymbolWidget>(GetComponentsInChildren<SymbolWidget>());
            elementsCount = symbols.Count;
            // Example: seven child widgets give middleIndex 3, so they rest from -3 to +3 slots
            // around the centre.
            middleIndex = (int)(elementsCount * 0.5f);

            for (int i = 0; i < elementsCount; i++)
            {
                symbols[i].SetSprite(null, null);
                symbols[i].name = i.ToString();
                symbols[i].SymbolImage.rectTransform.anchoredPosition = new Vector2(0, GetElementYPosition(i));
            }

            IsSpinning = false;
            isReadyToStop = false;
        }

        public void ExpandMiddleSymbol(bool justSetExpand = false)
        {
            // With justSetExpand only the row mapping changes. Otherwise resultSymbols must come
            // from SpinReel, and elements 2 and 4 (the slots below and above the middle when
            // middleIndex is 3) take the middle result.
            isExpanded = true;

            if (justSetExpand) return;
            SetSymbolSprite(2, resultSymbols[1]);
            SetSymbolSprite(4, resultSymbols[1]);
        }

        public void SetBlankSymbolsExceptMiddle()
        {
            SetBlankSprite(2);
            SetBlankSprite(4);
        }

        private int GetIndexFromCenter(int realIndex)
        {
            return realIndex - middleIndex;
        }

        private float GetPositionInterpolation(float position)
        {
            // Gives 1 at position 0 and falls linearly to 0 at two slots away; with spacing 115, a
            // position of 115 gives 0.5.
            var interpolation = Mathf.InverseLerp(2 * elementSpace, 0f, Mathf.Abs(position));
            return interpolation;
        }

        public void SetLongExpandImage(Sprite longSprite)
        {
            // Element 3 is the middle slot in the seven-element layout.
            symbols[3].SetSprite(longSprite, null);
        }

        public void SetSymbolsInFrame()
        {
            if (symbols != null)
                for (int i = 0; i < symbols.Count; i++)
                    symbols[i].transform.SetParent(maskRect);
        }

        public void SetSymbolInFrame(int index)
        {
            if (symbols == null) return;

            int realIndex = index;
            if (isExpanded) realIndex = 1;

            int indexInReel = middleIndex + 1 - realIndex;
            SymbolWidget symbol = symbols[indexInReel];
            symbol.transform.SetParent(maskRect);
        }

        private float GetElementYPosition(int index)
        {
            float yPos = (index - middleIndex) * elementSpace;
            return yPos;
        }

        private int GetIndexWithOffsetFromTop(int offset)
        {
            // Offset 0 lands two slots above the middle, and the index wraps past the end; with
            // seven elements, offsets 0 to 6 give 5, 6, 0, 1, 2, 3, 4.
            int index = middleIndex + offset + 2;

            if (index >= elementsCount)
                index -= elementsCount;

            return index;
        }

        /// <summary>
        /// After a step, the bottom element sits one slot below index 0's resting place. It is
        /// moved to the top position and to the end of the list, which restores the ordering, and
        /// its new index is returned. SetAsFirstSibling draws it behind the others.
        /// </summary>
        private int ElementTranspositionBot()
        {
            SymbolWidget symbol = symbols[0];
            symbols.Remove(symbol);

            symbol.SymbolImage.rectTransform.anchoredPosition = new Vector2(0, GetElementYPosition(elementsCount - 1));
            symbol.SymbolImage.rectTransform.SetAsFirstSibling();

            symbols.Add(symbol);
            return symbols.Count - 1;
        }

        /// <summary>
        /// Reverse rotation, used after a nudge of 1: the top element moves to the bottom position
        /// and to list index 0.
        /// </summary>
        private int ElementTranspositionTop()
        {
            SymbolWidget symbol = symbols[symbols.Count - 1];
            symbols.Remove(symbol);

            symbol.SymbolImage.rectTransform.anchoredPosition = new Vector2(0, GetElementYPosition(0));
            symbol.SymbolImage.rectTransform.SetAsLastSibling();

            symbols.Insert(0, symbol);
            return 0;
        }

        private void Transposition(bool isDigit, bool isBlank)
        {
            int index = ElementTranspositionBot();
            if (isBlank)
            {
                SetBlankSprite(index);
            }
            else
            {
                SetRandomBlurSprite(index, isDigit);
            }
        }

        private IEnumerator SpinCoroutine(bool isDigit = false, string alias = "")
        {
            // Recycled elements alternate between blur and blank, starting with blur.
            bool isBlank = false;

            while (!isReadyToStop)
            {
                yield return StepSequence(StepTime, standartEase).WaitForCompletion();
                Transposition(isDigit, isBlank);
                isBlank = !isBlank;
                CurrentSpinTime += StepTime;

                if (CurrentSpinTime >= SpinTime)
                {
                    isReadyToStop = true;
                }
            }

            // Each of the five stop steps rotates the list once, so the element written for i ends
            // at list index i. For example, index 1 written at i = 3 becomes index 3, the middle
            // slot.
            for (int i = 0; i < 7; i++)
            {
                int index = GetIndexWithOffsetFromTop(i);
                if (isDigit)
                {
                    if (i == 3)
                        SetDigitSprite(index, alias);
                    else
                        SetBlankSprite(index);
                }
                else if (resultSymbols != null)
                {
                    // With no nudge, i = 2, 3, 4 give j = 2, 1, 0, so resultSymbols[0] ends at
                    // element 4 (the top row). A nudge of 1 places the results one element lower
                    // and -1 one element higher, for AlignReel to correct.
                    int j = 4 - i - alignAfterStop;
                    if (j >= 0 && j < 3)
                    {
                        SetSymbolSprite(index, resultSymbols[j]);
                    }
                    else if (j == -1)
                    {
                        // j == -1 is the slot just above resultSymbols[0]. It gets a random symbol
                        // when the nudge is 1 or that result is blank; otherwise it gets a blank
                        // sprite.
                        if (alignAfterStop == 1)
                        {
                            SetRandomNormalSprite(index);
                            continue;
                        }

                        if (reelsWidget.IsBlankSymbol(resultSymbols[0]))
                        {
                            SetRandomNormalSprite(index);
                        }
                        else
                        {
                            SetBlankSprite(index);
                        }
                    }
                    else if (j == 3)
                    {
                        // Mirror of the case above, for the slot just below resultSymbols[2].
                        if (alignAfterStop == -1)
                        {
                            SetRandomNormalSprite(index);
                            continue;
                        }

                        if (reelsWidget.IsBlankSymbol(resultSymbols[2]))
                        {
                            SetRandomNormalSprite(index);
                        }
                        else
                        {
                            SetBlankSprite(index);
                        }
                    }
                    else
                    {
                        SetBlankSprite(index);
                    }
                }
                else
                {
                    SetBlankSprite(index);
                }
            }

            // Four linear steps, then a 0.3 second OutBack step that overshoots before it settles.
            for (int i = 0; i < 5; i++)
            {
                if (i == 4)
                {
                    yield return StepSequence(0.3f, endEase).WaitForCompletion();
                }
                else
                {
                    yield return StepSequence(StepTime, standartEase).WaitForCompletion();
                }

                ElementTranspositionBot();
            }

            IsSpinning = false;
        }

        public IEnumerator AlignReel()
        {
            // Returns at once when no nudge was chosen.
            if (alignAfterStop == 0) yield break;

            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect("Nudge/Align", false, true, 0f, false);

            Sequence alignSequence = DOTween.Sequence();
            for (int i = 0; i < symbols.Count; i++)
            {
                // Targets each element one slot above its resting place when the nudge is 1, and
                // one slot below when it is -1.
                float pos = GetIndexFromCenter(i) * elementSpace + alignAfterStop * elementSpace;
                var align = symbols[i].rectTransform.DOAnchorPosY(pos, 0.25f).SetEase(Ease.Linear);
                alignSequence.Join(align);
            }

            yield return alignSequence.WaitForCompletion();

            // This rotation brings the list order back in line with the new positions.
            if (alignAfterStop == -1)
            {
                ElementTranspositionBot();
            }
            else if (alignAfterStop == 1)
            {
                ElementTranspositionTop();
            }
        }

        private Sequence StepSequence(float time, Ease easeType)
        {
            // Joins one tween per element to one slot below its resting place, so they all move
            // together; the caller must transpose afterwards to restore the ordering.
            Sequence reelSequence = DOTween.Sequence();
            for (int i = 0; i < symbols.Count; i++)
            {
                float pos = GetIndexFromCenter(i) * elementSpace - elementSpace;
                var element = symbols[i].rectTransform.DOAnchorPosY(pos, time).SetEase(easeType, overshoot);
                reelSequence.Join(element);
            }

            return reelSequence;
        }

        /// <summary>
        /// Frame-driven movement: shifts all elements down at 3000 units per second until one slot
        /// has been covered, scaling each by its distance from the centre.
        /// </summary>
        private IEnumerator MoveSymbol(bool snap = false)
        {
            float speed = 3000f;
            float completedDistance = 0f;
            float newPosition = 0f;
            float yPos = 0f;
            float neededPos = 0f;
            float posInterpolation = 0f;

            while (completedDistance < elementSpace)
            {
                float stepDistance = speed * Time.deltaTime;
                completedDistance += stepDistance;
                for (int i = 0; i < symbols.Count; i++)
                {
                    yPos = symbols[i].rectTransform.anchoredPosition.y;
                    newPosition = yPos - stepDistance;

                    if (snap)
                    {
                        neededPos = GetIndexFromCenter(i) * elementSpace - elementSpace;

                        // With snap, no element goes past the slot below its resting place.
                        if (newPosition < neededPos)
                            newPosition = neededPos;
                    }

                    posInterpolation = GetPositionInterpolation(newPosition);

                    // Width goes from 0.8 to 1 and height from 0.3 to 1: full size at the centre,
                    // squashed two or more slots away.
                    var scale = new Vector3(Mathf.Lerp(0.8f, 1f, posInterpolation), Mathf.Lerp(0.3f, 1f, posInterpolation), 1f);
                    symbols[i].rectTransform.localScale = scale;
                    symbols[i].rectTransform.anchoredPosition = new Vector2(0, newPosition);
                }

                yield return null;
            }
        }
    }
}
