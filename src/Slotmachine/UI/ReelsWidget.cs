/*
 * Drives a three-reel, three-row slot display: it loads the active machine's sprites into lookup
 * tables, shows its default combination, then plays out a SpinResult one sub-spin at a time. The
 * symbol grid is a flat array of nine cells where cell = row * 3 + reel, and the same layout is
 * used for default symbols, spin symbols and paylines. SpinTask chains one SpinItemTask per
 * sub-spin with a pause between them. Each SpinItemTask runs SpinItemCoroutine to spin, stop and
 * animate the reels, then runs feature animations held by SlotUIManager. Init must run first,
 * because it sets SlotUIManager and fills the sprite tables that the spin code reads. Looping win
 * tweens are kept in currentTweens until StopAllAnimations ends them, which happens at the start
 * of every sub-spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.UI;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using JetBrains.Annotations;
using UnityEngine.UI;
using Slotmachine.Logic;
using Slotmachine.Logic.Models;
using Task = System.Threading.Tasks.Task;
using AudioType = TalreBex.AssetsManagment.AudioType;

namespace Slotmachine.UI
{
    public class ReelsWidget : MonoBehaviour
    {
        /// <summary>
        /// Cleared at the start of every sub-spin coroutine and again when the last sub-spin ends.
        /// It is set to true at the end of a sub-spin whenever the SpinResult holds more than one
        /// sub-spin.
        /// </summary>
        public bool IsStopBackgroundMusic { get; private set; }
        /// <summary>
        /// True from the moment SpinTask starts. It is cleared only by the OkVoid continuation that
        /// is attached to the end of the whole sub-spin chain.
        /// </summary>
        public bool IsSpinRunning { get; private set; }
        /// <summary>
        /// Reset to zero by SpinTask and raised by one as the last step of each SpinItemTask chain,
        /// just before StateChanged fires. For a result with three sub-spins it counts 1, 2, 3.
        /// </summary>
        public int SubSpinDoneCount { get; private set; }

        /// <summary>
        /// Raised through EventHub when the final sub-spin of a SpinTask completes, after
        /// IsStopBackgroundMusic has been reset, so listeners read the new value.
        /// </summary>
        public const string EventNameOnReelsWidgetStateChanged = "ReelsWidget.StateChanged";
        /// <summary>
        /// Invoked with a null argument after every sub-spin, unlike the EventHub event, which
        /// fires once per SpinTask.
        /// </summary>
        public event LEventHandler<System.Object> StateChanged;

        /// <summary>
        /// Indexed by reel column. The spin code addresses reels 0, 1 and 2 directly, so at least
        /// three entries are required.
        /// </summary>
        [SerializeField]
        public ReelWidget[] reels;
        /// <summary>
        /// Payline n, for n from 1 to 9, shows PaylineImages[n - 1]. Payline 0 has no image.
        /// </summary>
        [SerializeField]
        public Image[] PaylineImages;
        /// <summary>
        /// Parallel to reels: entry i draws the frame, dot and glow effects of reel i.
        /// </summary>
        [SerializeField]
        public ReelAnimation[] reelsAnimation;
        /// <summary>
        /// Winning symbol widgets are re-parented here while their payline animates, and are handed
        /// back to their reel afterwards.
        /// </summary>
        [SerializeField]
        public Transform SymbolAnimationParent;
        /// <summary>
        /// Assigned only by Init. It is not serialized, so every method that reads it depends on
        /// Init having run.
        /// </summary>
        [NonSerialized]
        public SlotUIManager SlotUIManager;

        /// <summary>
        /// Optional. It is played only when a sub-spin has expanding reels and this reference is
        /// set.
        /// </summary>
        [SerializeField]
        private SlotBaseAnimation expandingWildAnimation;

        /// <summary>
        /// Reels that keep their symbols instead of spinning. SpinTask empties it, a sub-spin with
        /// UnlockReels replaces it, and the StuckReels of a finished sub-spin carry over to the
        /// next sub-spin.
        /// </summary>
        private List<int> stuckReels = new List<int>();
        /// <summary>
        /// Keyed by symbol id, which is the index into Mechanic.SymbolOptions. The "blank" alias
        /// maps to null, and IsBlankSymbol relies on that.
        /// </summary>
        private readonly Dictionary<byte, Sprite> symbolsSprites = new Dictionary<byte, Sprite>();
        private readonly Dictionary<byte, Sprite> symbolsBacklightSprites = new Dictionary<byte, Sprite>();
        /// <summary>
        /// Holds only the non-null sprites of symbols whose NudgeType is Random.
        /// </summary>
        private readonly List<Sprite> randomSymbolsSprites = new List<Sprite>();
        /// <summary>
        /// Not keyed, because callers only ever draw a random entry. Symbols without a blur sprite
        /// are left out.
        /// </summary>
        private readonly List<Sprite> symbolsBlurredSprites = new List<Sprite>();

        /// <summary>
        /// Digit tables are keyed by alias. The plain set and the "Multiplier" set are filled from
        /// the same data and split by each entry's IsMultiplier flag.
        /// </summary>
        private readonly Dictionary<string, Sprite> mysteriousDigitSprites = new Dictionary<string, Sprite>();
        private readonly Dictionary<string, Sprite> mysteriousDigitBacklightSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Keyed by expand alias, and filled only with sprites that were actually found.
        /// </summary>
        public readonly Dictionary<string, Sprite> expandingWildSprites = new Dictionary<string, Sprite>();
        private readonly List<Sprite> mysteriousDigitBlurredSprites = new List<Sprite>();

        private readonly Dictionary<string, Sprite> mysteriousDigitSpritesMultiplier = new Dictionary<string, Sprite>();
        private readonly Dictionary<string, Sprite> mysteriousDigitBacklightSpritesMultiplier = new Dictionary<string, Sprite>();
        private readonly List<Sprite> mysteriousDigitBlurredSpritesMultiplier = new List<Sprite>();

        /// <summary>
        /// Each payline lists grid cells (row * 3 + reel). Payline 0 covers all nine cells. Payline
        /// 1 {3,4,5} is row 1 on every reel. Payline 4 {0,4,8} runs row 0 reel 0, row 1 reel 1, row
        /// 2 reel 2. Payline 7 {3,1,5} dips to row 0 on the middle reel. Keys match the payline ids
        /// found in Rewards.
        /// </summary>
        private readonly Dictionary<byte, byte[]> paylines = new Dictionary<byte, byte[]>
        {
            { 0, new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 } },
            { 1, new byte[] { 3, 4, 5 } },
            { 2, new byte[] { 0, 1, 2 } },
            { 3, new byte[] { 6, 7, 8 } },
            { 4, new byte[] { 0, 4, 8 } },
            { 5, new byte[] { 6, 4, 2 } },
            { 6, new byte[] { 0, 4, 2 } },
            { 7, new byte[] { 3, 1, 5 } },
            { 8, new byte[] { 3, 7, 5 } },
            { 9, new byte[] { 6, 4, 8 } }
        };

        /// <summary>
        /// Win thresholds. BigMegaWinAnimationTask compares them to RewardMultiplier, and
        /// SpinItemCoroutine compares BIG_WIN to the sub-spin's Reward. A multiplier of 20 gives a
        /// big win, and 25 or more gives a mega win.
        /// </summary>
        public const int BIG_WIN = 15;
        public const int MEGA_WIN = 25;

        /// <summary>
        /// Tweens registered through AnimationTween. Each is removed when its completion coroutine
        /// ends, so looping win sequences stay here until they are killed.
        /// </summary>
        private readonly List<Tween> currentTweens = new List<Tween>();

        /// <summary>
        /// Stops the spin and ambience channels that this widget starts during Init and spins.
        /// </summary>
        [UsedImplicitly]
        void OnDestroy()
        {
            // If logged out then the audio manager might have been destroyed.
            if (!TalreBex.LSingleton<AudioGlobalManager>.IsQuitting)
            {
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
            }
        }

        /// <summary>
        /// Uniform pick, because the integer Random.Range excludes its upper bound. With an empty
        /// list the index is 0 and the list indexer throws, unlike GetRandomSymbolSprite, which
        /// returns null.
        /// </summary>
        public Sprite GetRandomSymbolBlurSprite()
        {
            int index = UnityEngine.Random.Range(0, symbolsBlurredSprites.Count);

            return symbolsBlurredSprites[index];
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that InitSprites did not
        /// load. It returns null for blank symbols.
        /// </summary>
        public Sprite GetSprite(byte symbol)
        {
            return symbolsSprites[symbol];
        }

        /// <summary>
        /// Returns null when no symbol uses random nudging, so callers must handle a missing
        /// sprite.
        /// </summary>
        public Sprite GetRandomSymbolSprite()
        {
            if (randomSymbolsSprites == null || randomSymbolsSprites.Count == 0)
            {
                return null;
            }

            int index = UnityEngine.Random.Range(0, randomSymbolsSprites.Count);

            return randomSymbolsSprites[index];
        }

        public Sprite GetBacklightSprite(byte symbol)
        {
            return symbolsBacklightSprites[symbol];
        }

        /// <summary>
        /// True for the "blank" alias and for any symbol whose sprite lookup came back null.
        /// </summary>
        public bool IsBlankSymbol(byte symbol)
        {
            return (GetSprite(symbol) == null);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the alias is missing from the table chosen by
        /// isMultiplier.
        /// </summary>
        public Sprite GetDigitSprite(string alias, bool isMultiplier)
        {
            return (isMultiplier ? mysteriousDigitSpritesMultiplier[alias] : mysteriousDigitSprites[alias]);
        }

        public Sprite GetDigitBacklightSprite(string alias, bool isMultiplier)
        {
            return (isMultiplier ? mysteriousDigitBacklightSpritesMultiplier[alias] : mysteriousDigitBacklightSprites[alias]);
        }

        /// <summary>
        /// Entries can be null, because InitDigitSymbolsSprites stores blur sprites without
        /// checking them.
        /// </summary>
        public Sprite GetRandomDigitBlurSprite(bool isMultiplier)
        {
            if (isMultiplier)
            {
                int index = UnityEngine.Random.Range(0, mysteriousDigitBlurredSpritesMultiplier.Count);
                return mysteriousDigitBlurredSpritesMultiplier[index];
            }
            else
            {
                int index = UnityEngine.Random.Range(0, mysteriousDigitBlurredSprites.Count);
                return mysteriousDigitBlurredSprites[index];
            }
        }

        /// <summary>
        /// Order matters here. SlotUIManager is stored first because every Init* step reads the
        /// active machine through it. InitSprites must run before SetDefaultSymbols, which reads
        /// symbolsSprites through GetSprite.
        /// </summary>
        public void Init(SlotUIManager slotUIManager)
        {
            SlotUIManager = slotUIManager;

            // Kills any win tweens left from a previous machine and hides the payline images
            // before the reels are reset.
            StopAllAnimations();
            
            AudioClip audioClipAmbience = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip("In_Game_Ambience", true);
            AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Play(audioClipAmbience, AudioType.Background, 0.0f, true, 0.0f, 0.4f);

            foreach (ReelWidget reel in reels)
            {
                reel.Init();
            }

            foreach (Image paylineImage in PaylineImages)
            {
                paylineImage.gameObject.SetActive(false);
            }

            InitSprites();
            SetDefaultSymbols();
            InitDigitSymbolsSprites();
            InitExpandingWildSymbolsSprites();
        }

        /// <summary>
        /// The tables are cleared first so that Init can run again for another machine without
        /// Dictionary.Add throwing on a repeated symbol id. Sprites are looked up by alias within
        /// the active bucket mask. For example, an alias "seven" loads "symbol_seven",
        /// "symbol_seven_backlight" and "symbol_seven_blur".
        /// </summary>
        private void InitSprites()
        {
            symbolsSprites.Clear();
            symbolsBacklightSprites.Clear();
            symbolsBlurredSprites.Clear();
            randomSymbolsSprites.Clear();

            var slotmachine = SlotUIManager.SlotmachineController.ActiveSlotmachine;
            string bucketMask = SlotUIManager.SlotmachineController.ActiveSlotmachineBucketMask;

            // The loop counter is the symbol id, so it must be a byte to serve as the dictionary
            // key.
            for (byte i = 0; i < slotmachine.Mechanic.SymbolOptions.Length; i++)
            {
                SymbolOptions symbolOptions = slotmachine.Mechanic.SymbolOptions[i];

                Sprite sprite;
                Sprite spriteBacklight;
                Sprite spriteBlur;

                // Blank symbols get null for all three sprites. Null is what marks a symbol as
                // blank later on.
                if (symbolOptions.Alias == "blank")
                {
                    sprite = null;
                    spriteBacklight = null;
                    spriteBlur = null;
                }
                else
                {
                    string symbolName = String.Format("symbol_{0}", symbolOptions.Alias);
                    sprite = BucketStorageManager.Instance.GetSprite(symbolName, bucketMask);

                    string symbolNameBacklight = String.Format("symbol_{0}_backlight", symbolOptions.Alias);
                    spriteBacklight = BucketStorageManager.Instance.GetSprite(symbolNameBacklight, bucketMask);

                    string symbolNameBlur = String.Format("symbol_{0}_blur", symbolOptions.Alias);
                    spriteBlur = BucketStorageManager.Instance.GetSprite(symbolNameBlur, bucketMask);
                }

                if(symbolOptions.NudgeType == NudgeType.Random)
                {
                    if (sprite != null)
                    {
                        randomSymbolsSprites.Add(sprite);
                    }
                }

                // Every symbol id gets an entry, even a null one, so GetSprite only throws for ids
                // beyond SymbolOptions.
                symbolsSprites.Add(i, sprite);
                symbolsBacklightSprites.Add(i, spriteBacklight);

                if (spriteBlur != null)
                {
                    symbolsBlurredSprites.Add(spriteBlur);
                }
            }
            // These three reel-effect sprites are shared by every ReelAnimation. The arguments are
            // passed in frame, dot, glow order.
            Sprite reelAnimationDot = BucketStorageManager.Instance.GetSprite("reel_animation_dot", bucketMask);
            Sprite reelAnimationframe = BucketStorageManager.Instance.GetSprite("reel_animation_frame", bucketMask);
            Sprite reelAnimationGlow = BucketStorageManager.Instance.GetSprite("reel_animation_glow", bucketMask);

            SetReelsAnimationSprites(reelAnimationframe, reelAnimationDot, reelAnimationGlow);

        }

        /// <summary>
        /// DefaultCombination is read as the nine-cell grid, so it needs at least nine entries. For
        /// reel 2, row 1 reads cell 1 * 3 + 2 = 5.
        /// </summary>
        private void SetDefaultSymbols()
        {
            byte[] symbols = SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.DefaultCombination;

            for (int reelIndex = 0; reelIndex < 3; ++reelIndex)
            {
                for (int symbolIndex = 0; symbolIndex < 3; ++symbolIndex)
                {
                    Sprite symbol = GetSprite(symbols[IndexConvert(reelIndex, symbolIndex)]);

                    reels[reelIndex].SetSpriteFromCenter(symbolIndex, symbol);
                }
            }
        }

        /// <summary>
        /// Free-spin and multiplier-stack entries are merged into one list. Each entry is then
        /// routed by its own IsMultiplier flag, not by the list it came from. A repeated alias
        /// within one table makes Dictionary.Add throw. Sprites that are not found are stored as
        /// null.
        /// </summary>
        private void InitDigitSymbolsSprites()
        {
            mysteriousDigitSprites.Clear();
            mysteriousDigitBacklightSprites.Clear();
            mysteriousDigitBlurredSprites.Clear();
            mysteriousDigitSpritesMultiplier.Clear();
            mysteriousDigitBacklightSpritesMultiplier.Clear();
            mysteriousDigitBlurredSpritesMultiplier.Clear();

            var slotmachine = SlotUIManager.SlotmachineController.ActiveSlotmachine;

            List<DigitSymbolData> digitSymbolData = new List<DigitSymbolData>();

            digitSymbolData.AddRange(slotmachine.Mechanic.MysteriousFreeSpins);
            digitSymbolData.AddRange(slotmachine.Mechanic.MysteriousMultiplierStack);

            string bucketMask = SlotUIManager.SlotmachineController.ActiveSlotmachineBucketMask;

            foreach (var symbolOptions in digitSymbolData)
            {
                string symbolName = String.Format("digit_{0}", symbolOptions.Alias);
                Sprite sprite = BucketStorageManager.Instance.GetSprite(symbolName, bucketMask);

                string symbolNameBacklight = String.Format("digit_{0}_backlight", symbolOptions.Alias);
                Sprite spriteBacklight = BucketStorageManager.Instance.GetSprite(symbolNameBacklight, bucketMask);

                string symbolNameBlur = String.Format("digit_{0}_blur", symbolOptions.Alias);
                Sprite spriteBlur = BucketStorageManager.Instance.GetSprite(symbolNameBlur, bucketMask);

                if (symbolOptions.IsMultiplier)
                {
                    mysteriousDigitSpritesMultiplier.Add(symbolOptions.Alias, sprite);
                    mysteriousDigitBacklightSpritesMultiplier.Add(symbolOptions.Alias, spriteBacklight);
                    mysteriousDigitBlurredSpritesMultiplier.Add(spriteBlur);
                }
                else
                {
                    mysteriousDigitSprites.Add(symbolOptions.Alias, sprite);
                    mysteriousDigitBacklightSprites.Add(symbolOptions.Alias, spriteBacklight);
                    mysteriousDigitBlurredSprites.Add(spriteBlur);
                }
            }
        }

        /// <summary>
        /// After clearing, it returns early when the machine has no expand symbols, which leaves
        /// the table empty. A repeated alias with a sprite makes Add throw.
        /// </summary>
        private void InitExpandingWildSymbolsSprites()
        {
            expandingWildSprites.Clear();

            var slotmachine = SlotUIManager.SlotmachineController.ActiveSlotmachine;



            if (slotmachine.Mechanic.ExpandSymbols == null || slotmachine.Mechanic.ExpandSymbols.Count == 0)
            {
                return;
            }

            List<ExpandSymbolData> expandingWildData = slotmachine.Mechanic.ExpandSymbols;
            string bucketMask = SlotUIManager.SlotmachineController.ActiveSlotmachineBucketMask;

            for (int i = 0; i < expandingWildData.Count; i++)
            {
                String symbolName = String.Format("expand_{0}", expandingWildData[i].Alias);
                Sprite sprite = BucketStorageManager.Instance.GetSprite(symbolName, bucketMask);
                if (sprite != null)
                {
                    expandingWildSprites.Add(expandingWildData[i].Alias, sprite);
                }
            }
        }

        /// <summary>
        /// Builds one sequential task. It starts from an already-completed task, and each sub-spin
        /// appends its SpinItemTask plus a follow-up step. With three sub-spins the order is: spin
        /// 0, a 1.5 s pause, spin 1, a 1.5 s pause, spin 2, then the summary or event. With no
        /// sub-spins the chain is just the completed starting task.
        /// </summary>
        public Task SpinTask(SpinResult spinResult)
        {
            SubSpinDoneCount = 0;
            IsSpinRunning = true;

            stuckReels.Clear();

            Task spinTask = Task.FromResult<object>(null);

            for (int i = 0; i < spinResult.Spins.Count; i++)
            {
                // The loop counter is copied because a for-loop variable is shared across
                // iterations. Without the copy, every lambda would see the final value,
                // spinResult.Spins.Count.
                int spinIndex = i;
                int spinCount = spinResult.Spins.Count;
                spinTask = spinTask.OkTaskVoid(() => SpinItemTask(spinResult, spinIndex)).OkTaskVoid(() =>
                {
                    bool isLastSubspinInSpinResult = (spinIndex == (spinCount - 1));

                    if (!isLastSubspinInSpinResult)
                    {
                        return DelayTask(1.5f);
                    }

                    // everything is over
                    if (spinResult.Spins[0].FreeSpins > 0 && SlotUIManager.SpecialFeatureSummaryAnimation != null)
                    {
                        IsStopBackgroundMusic = false;
                        EventHub.Instance.RaiseEvent(EventNameOnReelsWidgetStateChanged);

                        return SlotUIManager.SpecialFeatureSummaryAnimation.SpinItemTask(spinResult, spinCount);
                    }
                    else
                    {
                        IsStopBackgroundMusic = false;
                        EventHub.Instance.RaiseEvent(EventNameOnReelsWidgetStateChanged);
                    }

                    return Task.FromResult<object>(null);
                });
            }

            // The returned task is spinTask itself, not this continuation.
            spinTask.OkVoid(() => { IsSpinRunning = false; });

            return spinTask;
        }

        /// <summary>
        /// Asks every reel to stop spinning. It does not wait for any reel to finish.
        /// </summary>
        public void StopReels()
        {
            for (int reelIndex = 0; reelIndex < reels.Length; reelIndex++)
            {
                reels[reelIndex].StopSpin();
            }
        }

        /// <summary>
        /// Runs the reel coroutine on the Unity thread, then the feature steps in a fixed order:
        /// wheel of fortune, take-deal, jackpot, go-again, big/mega win. A step whose data or
        /// SlotUIManager animation is missing returns a completed task, so the chain always reaches
        /// the final counter update.
        /// </summary>
        private Task SpinItemTask(SpinResult spinResult, int spinIndex)
        {
            return
                 UnityThread.Factory.StartNew(SpinItemCoroutine(spinResult, spinIndex))
                .OkTaskVoid(() => 
                {
                    WheelOfFortuneItem item = spinResult.Spins[spinIndex].WheelOfFortuneItem;
                    if(item != null)
                    {
                        return SlotUIManager.WheelOfFortune != null ? SlotUIManager.WheelOfFortune.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
                    }

                    return Task.FromResult<object>(null);
                })
                .OkTaskVoid(() =>
                {
                    TakeDealData dealItem = spinResult.Spins[spinIndex].TakeDealData;
                    if (dealItem != null)
                    {
                        return SlotUIManager.DealAnimation != null ? SlotUIManager.DealAnimation.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
                    }

                    return Task.FromResult<object>(null);
                })
                .OkTaskVoid(() =>
                {
                    if (spinResult.Spins[spinIndex].IsWinJackpot)
                    {
                        return SlotUIManager.JackpotAnimation != null ? SlotUIManager.JackpotAnimation.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
                    }

                    return Task.FromResult<object>(null);
                }) 
                .OkTaskVoid(() =>
                    {
                        // Go-again runs only on go-again machines and only for a winning sub-spin.
                        // UpdateWinnerPaid is called even when the GoAgain animation itself is
                        // absent.
                        if (!SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.IsGoAgainMachine)
                            return Task.FromResult<object>(null);
                        if (!spinResult.Spins[spinIndex].HasWin)
                            return Task.FromResult<object>(null);

                        SlotUIManager.UpdateWinnerPaid(spinIndex);
                        return SlotUIManager.GoAgain != null ? SlotUIManager.GoAgain.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
                
                })
                .OkTaskVoid(() =>
                {
                    // A sub-spin that won a wheel-of-fortune item skips the big/mega win step.
                    bool isWinWheelOfFortune = spinResult.Spins[spinIndex].WheelOfFortuneItem != null;

                    if (!isWinWheelOfFortune)
                    {
                        return BigMegaWinAnimationTask(spinResult, spinIndex);
                    }

                    return Task.FromResult<object>(null);
                })
                .OkVoid(() => 
                {
                    SubSpinDoneCount++;
                    if (StateChanged != null)
                    {
                        StateChanged(null);
                    }
                });
        }


        /// <summary>
        /// The value compared here is SlotmahineState.RewardMultiplier, not the Reward of the
        /// sub-spin. Mega is checked first so a high value plays only one animation. For example,
        /// 30 gives mega, 18 gives big, and 14.9 gives nothing.
        /// </summary>
        private Task BigMegaWinAnimationTask(SpinResult spinResult, int spinIndex)
        {
            bool isLastSpin = (spinIndex == (spinResult.Spins.Count - 1));
            if (!isLastSpin)
            {
                // only the last spin result should display big-win animations
                return Task.FromResult<object>(null);
            }

            float spinWinMultiplier = SlotUIManager.SlotmahineState.RewardMultiplier;

            if (spinWinMultiplier >= MEGA_WIN)
            {
                return (SlotUIManager.MegaWinAnimation != null) ? SlotUIManager.MegaWinAnimation.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
            }

            if (spinWinMultiplier >= BIG_WIN)
            {
                return (SlotUIManager.BigWinAnimation != null) ? SlotUIManager.BigWinAnimation.SpinItemTask(spinResult, spinIndex) : Task.FromResult<object>(null);
            }

            return Task.FromResult<object>(null);
        }
        
        /// <summary>
        /// Wraps TaskBuilder.DelayTask, so a pause between sub-spins fits into the same task chain.
        /// </summary>
        private Task DelayTask(float delay)
        {
            return TaskBuilder.DelayTask(delay);
        }

        /// <summary>
        /// Plays sequence 4 on the two outer reel animations only, leaving the middle reel's effect
        /// unchanged.
        /// </summary>
        private void SpecialFeatureReelAnimation()
        {
                reelsAnimation[1 - 1].PlaySequence4();
                reelsAnimation[1 + 1].PlaySequence4();
        }

        /// <summary>
        /// Yields a single WaitForSeconds, so it pauses the coroutine that yields it.
        /// </summary>
        private IEnumerator DelayCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
        }

        /// <summary>
        /// The sequence is: optional mysterious-multiplier pre-spin, start of all reels, sounds as
        /// reels 0 and 1 stop, optional anticipation on reel 2, ambience restore, alignment, expand
        /// and feature animations, win animations, mysterious free spins, lock/unlock, and finally
        /// the stuck reels recorded for the next sub-spin. Each waiting loop yields one frame until
        /// the polled reel stops.
        /// </summary>
        private IEnumerator SpinItemCoroutine(SpinResult spinResult, int spinIndex)
        {
            IsStopBackgroundMusic = false;
            SpinItemResult spinItemResult = spinResult.Spins[spinIndex];

            // Clears the previous sub-spin's looping win tweens and payline images before any reel
            // moves.
            StopAllAnimations();

            // Only the first sub-spin of a multi-sub-spin result announces the feature.
            bool specialFeatureAnnouncement = spinResult.Spins.Count > 1 && spinIndex == 0;
            bool isAnticipation = spinItemResult.IsAnticipation;

            // Per reel, whether the middle-row symbol pays high. This is what drives the extra
            // stop sounds.
            bool[] highPaySymbols = new bool[reels.Length];

            // Reels about to unlock are treated as stuck for this sub-spin, so they keep their
            // symbols. LockUnlockReels frees them later in the same coroutine.
            if (spinResult.UnlockReels.Count > 0)
            {
                stuckReels = spinResult.UnlockReels;
            }

            bool isStuckReel = stuckReels != null && stuckReels.Count > 0;

            // The same step time is reused by the digit spins in MysteriousFreeSpins.
            float stepTime = 0.025f;

            // When a mysterious multiplier is present, the middle reel spins to that digit while
            // the outer reels spin into blanks. The main spin does not start until the middle reel
            // has stopped.
            if (spinItemResult.MysteriousMultiplier != null)
            {
                AudioClip audioClip_special_feature_spin = AudioManagerSimple.Instance.GetCMSClip("special_feature_spin");

                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                ReelsAnimationAnticipation(1);

                if (audioClip_special_feature_spin != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_special_feature_spin, AudioType.Effect, 0, true, 0, 1, "special_feature_spin");
                }

                string digitAlias = spinItemResult.MysteriousMultiplier.Alias;

                reels[1 - 1].SpinReelIntoBlank(0.02f);

                reels[1].SpinReelDigit(3.0f, stepTime, digitAlias, true);

                reels[1 + 1].SpinReelIntoBlank(0.02f);

                while (reels[1].IsSpinning)
                {
                    yield return null;
                }

                AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);
                ReelsAnimationTurnOff();
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
            }

            for (int reelIndex = 0; reelIndex < reels.Length; reelIndex++)
            {
                // Without stuck reels the times stagger by reel: 0.5, 1.0, 1.5. With any stuck
                // reel, every spinning reel uses 1.0.
                float spinTime = (isStuckReel) ? 1.0f : (0.5f + (reelIndex * 0.5f));
                byte[] reelSymbols = GetReelSymbols(reelIndex, spinItemResult.Symbols);

                // reelSymbols[1] is the middle-row symbol of this reel.
                Slotmachine.Logic.Models.SymbolOptions symbolCombination = SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.SymbolOptions[reelSymbols[1]];
                highPaySymbols[reelIndex] = (symbolCombination.HighPayout == 1);

                // Stuck reels are not spun. Their current symbols are put back into the frame
                // instead.
                if (isStuckReel && stuckReels.Contains(reelIndex))
                {
                    reels[reelIndex].SetSymbolsInFrame();
                }
                else
                {
                    // An expanding reel first lands on InitialSymbols. The expanding animation
                    // changes it later. ExpandReels must be non-null, because ContainsKey is
                    // called on it.
                    Dictionary<int, ExpandReelData> expandReelData = spinItemResult.ExpandReels;
                    if (expandReelData.ContainsKey(reelIndex))
                    {
                        reelSymbols = expandReelData[reelIndex].InitialSymbols;
                    }

                    reels[reelIndex].SpinReel(spinTime, stepTime, reelSymbols);
                }
            }

            // Respin-style sub-spins mark the outer reels with the special-feature animation.
            if (spinItemResult.Type == SpinResultType.Respin || 
                spinItemResult.Type == SpinResultType.SpinTillLose || 
                spinItemResult.Type == SpinResultType.MysteriousRespin)
            {
                SpecialFeatureReelAnimation();
            }

            // Each branch stops the spin channel first. Ambience is stopped only if the new loop
            // clip was found, so a missing clip leaves ambience playing with no spin loop.
            if (spinItemResult.Type != SpinResultType.Spin)
            {
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                AudioClip audioClip_special_feature_spin = AudioManagerSimple.Instance.GetCMSClip("special_feature_spin");
                if (audioClip_special_feature_spin != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_special_feature_spin, AudioType.Effect, 0, true, 0, 1, "special_feature_spin");
                }
            }
            else
            {
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                AudioClip audioClip_spin = AudioManagerSimple.Instance.GetCMSClip("spin_1", "spin_2");
                if (audioClip_spin != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_spin, AudioType.Effect, 0, true, 0, 1, "spin");
                }
            }

            // Stop sounds follow reel order. Reel 0 plays the high-pay sound when its middle
            // symbol pays high. Reel 1 plays it only when reels 0 and 1 both do.
            while (reels[1 - 1].IsSpinning)
            {
                yield return null;
            }

            AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);

            if (highPaySymbols[1 - 1])
            {
                AudioManagerSimple.Instance.PlayCMSClip("high_paying_symbol", 0);
            }

            while (reels[1].IsSpinning)
            {
                yield return null;
            }

            AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);

            if (highPaySymbols[1 - 1] && highPaySymbols[1])
            {
                AudioManagerSimple.Instance.PlayCMSClip("high_paying_symbol", 0);
            }

            // Anticipation is cancelled if any reel has a nudge or the sub-spin is a go-again
            // spin.
            if (reels[1 - 1].IsWithNudge() || reels[1].IsWithNudge() || reels[1 + 1].IsWithNudge())
            {
                isAnticipation = false;
            }

            if (spinResult.Spins[spinIndex].Type == SpinResultType.GoAgain)
            {
                isAnticipation = false;
            }

            // This runs after reels 0 and 1 have stopped and before waiting on reel 2. Reel 2 is
            // then given a fresh 2.2 s spin time and a faster 0.01 step, which lengthens its spin.
            if (isAnticipation)
            {
                AudioClip audioClip_anticipation_mode = AudioManagerSimple.Instance.GetCMSClip("anticipation_mode");
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();

                if (audioClip_anticipation_mode != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_anticipation_mode, AudioType.Effect, 0, true, 0, 1, "anticipation_mode");
                }

                ReelsAnimationAnticipation(2);

                float anticipationTime = 2.2f;
                reels[1 + 1].SetSpinTime(anticipationTime);
                reels[1 + 1].ChangeStepTime(0.01f);
            }

            while (reels[2].IsSpinning)
            {
                yield return null;
            }

            StopAllAnimations();

            // True whenever the result has more than one sub-spin, at every index, so
            // IsStopBackgroundMusic is then set after each sub-spin.
            bool isLastSpin = (spinResult.Spins.Count != 1);

            if (isLastSpin)
            {
                IsStopBackgroundMusic = true;
            }

            AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);
            AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
            // Ambience restarts with the same settings Init uses, replacing the spin loop.
            AudioClip audioClipAmbience = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip("In_Game_Ambience", true);
            AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Play(audioClipAmbience, AudioType.Background, 0.0f, true, 0.0f, 0.4f);
            
            
            // Reels are aligned one after another, each waiting for the previous one.
            for (int reelIndex = 0; reelIndex < reels.Length; reelIndex++)
            {
                yield return reels[reelIndex].AlignReel();
            }

            // show expanding animation
            if (spinItemResult.ExpandReels.Count > 0 && expandingWildAnimation != null)
            {
                expandingWildAnimation.Init(SlotUIManager);
                yield return expandingWildAnimation.SpinItemTaskEnumerator(spinResult, spinIndex);
            }

            if (specialFeatureAnnouncement)
            {
                AudioClip audioClip_special_feature_announcement = AudioManagerSimple.Instance.GetAudioClip("special_feature_announcement", true);
                AudioGlobalManager.GetAudioInstance("slotmachine.special_feature_announcement").Play(audioClip_special_feature_announcement, AudioType.Effect, 1);

                // The feature animation is skipped when the second sub-spin is a go-again spin.
                if (spinResult.Spins.Count > 1 && spinResult.Spins[1].Type != SpinResultType.GoAgain && SlotUIManager.SpecialFeatureAnimation != null)
                {
                    yield return SlotUIManager.SpecialFeatureAnimation.SpinItemTaskEnumerator(spinResult, spinIndex);
                }
            }

            // Runs for every sub-spin, win or not.
            WildSymbolsAnimation(spinItemResult.Symbols);

            if (spinItemResult.HasWin)
            {
                // This threshold uses the sub-spin's Reward, while BigMegaWinAnimationTask uses
                // RewardMultiplier.
                bool isBigWin = (spinItemResult.Reward >= BIG_WIN);

                // Winning payline ids are the keys of Rewards, in dictionary order.
                byte[] paylines = spinItemResult.Rewards.Keys.ToArray();

                if(spinItemResult.WheelOfFortuneItem != null)
                {
                    SoundManger.Instance.PlaySlotFeatureEffectSound("bonusIconWinSnd");
                }
                
                if (spinItemResult.TakeDealData != null)
                {
                    SoundManger.Instance.PlaySlotFeatureEffectSound("TwilightFortuneBonusIconWinSound");
                }

                // Jackpot, wheel and deal wins get the big-win treatment even below BIG_WIN.
                if (isBigWin || spinItemResult.IsWinJackpot || spinItemResult.WheelOfFortuneItem != null || spinItemResult.TakeDealData != null)
                {
                    BigWinSymbolsAnimation(paylines, spinItemResult.Symbols);

                    if (SlotUIManager.GenericBigWinAnimation != null)
                    {
                        AnimationTween(SlotUIManager.GenericBigWinAnimation.RunTween());
                    }
                    
                    ReelsAnimationSequence(1);
                }
                else
                {
                    SmallWinSymbolsAnimation(paylines, spinItemResult.Symbols);

                    ReelsAnimationShowFrame();
                    
                    AudioClip audioClipSmallWin = AudioManagerSimple.Instance.GetCMSClip("small_win");
                    AudioGlobalManager.GetAudioInstance("slotmachine.small_win").Play(audioClipSmallWin, AudioType.Effect);
                }
            }

            // Runs after the win animations have been started, which are looping tweens and do not
            // block. MysteriousFreeSpins itself calls StopAllAnimations before spinning digits.
            yield return MysteriousFreeSpins(spinItemResult, stepTime);

            yield return LockUnlockReels(spinResult, spinIndex);

            // Copied into a new list, so later changes to stuckReels do not touch the result's
            // list. A sub-spin without StuckReels leaves the previous set in place.
            if (spinItemResult.StuckReels != null && spinItemResult.StuckReels.Count > 0)
            {
                stuckReels = new List<int>(spinItemResult.StuckReels);
            }
        }

        /// <summary>
        /// Resolves the key to a path through SoundManger and plays it once on the
        /// "general.popupappear" channel.
        /// </summary>
        private void PlaySoundEffect(string key)
        {
            string path = SoundManger.Instance.GetPath(key);
            AudioClip audioClip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip(path, true);
            AudioGlobalManager.GetAudioInstance("general.popupappear").Play(audioClip, AudioType.Effect);
        }

        /// <summary>
        /// Reads the lock and unlock lists of the whole SpinResult, so the sound and the
        /// lock/unlock calls repeat after every sub-spin. Nothing runs until the caller iterates
        /// it.
        /// </summary>
        private IEnumerator LockUnlockReels(SpinResult spinResult, int spinIndex)
        {
            bool showWidget = spinResult.LockReels.Count > 0 || spinResult.UnlockReels.Count > 0;
            if (showWidget)
            {
                string soundKey = "Slot.StuckWild";
                string path = SoundManger.Instance.GetPath(soundKey);

                LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);

                foreach (int lockReel in spinResult.LockReels)
                {
                    reels[lockReel].LockReel();
                }

                foreach (int unlockReel in spinResult.UnlockReels)
                {
                    reels[unlockReel].UnlockReel();
                }
            }

            yield break;

        }

        /// <summary>
        /// With both free-spin and multiplier data, the outer reels spin to the multiplier digit
        /// for 6 s and the middle reel spins to the free-spin digit for 3 s. With free spins only,
        /// the outer reels spin into blanks. Multiplier data without free-spin data does nothing.
        /// </summary>
        private IEnumerator MysteriousFreeSpins(SpinItemResult spinItemResult, float stepTime)
        {
            if (spinItemResult.MysteriousFreeSpinsMultiplier != null && spinItemResult.MysteriousFreeSpins != null)
            {
                // The one-second pause leaves the just-started win animations visible before
                // StopAllAnimations clears them.
                yield return DelayCoroutine(1);

                StopAllAnimations();
                string freeSpinAlias = spinItemResult.MysteriousFreeSpins.Alias;
                string multiplierAlias = spinItemResult.MysteriousFreeSpinsMultiplier.Alias;

                AudioClip audioClip_spin = AudioManagerSimple.Instance.GetCMSClip("spin_1", "spin_2");
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                if (audioClip_spin != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_spin, AudioType.Effect, 0, true, 0, 1, "spin");
                }

                reels[1 - 1].SpinReelDigit(6.0f, stepTime, multiplierAlias, true);
                reels[1].SpinReelDigit(3.0f, stepTime, freeSpinAlias, false);
                reels[1 + 1].SpinReelDigit(6.0f, stepTime, multiplierAlias, true);
                reelsAnimation[1 - 1].PlaySequence4();
                reelsAnimation[1].AnticipationModeSequence();
                reelsAnimation[1 + 1].PlaySequence4();

                // The middle reel stops first, about 3 s before the outer reels' 6 s, so its
                // effect is turned off on its own before the outer reels are awaited.
                while (reels[1].IsSpinning)
                {
                    yield return null;
                }

                AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);
                reelsAnimation[1].TurnOff();

                while (reels[1 - 1].IsSpinning || reels[1 + 1].IsSpinning)
                {
                    yield return null;
                }

                AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);
                ReelsAnimationTurnOff();
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
            }
            else if (spinItemResult.MysteriousFreeSpins != null)
            {
                yield return DelayCoroutine(1);

                StopAllAnimations();

                string freeSpinAlias = spinItemResult.MysteriousFreeSpins.Alias;

                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
                AudioClip audioClip_spin = AudioManagerSimple.Instance.GetCMSClip("spin_1", "spin_2");
                if (audioClip_spin != null)
                {
                    AudioGlobalManager.GetAudioInstance("slotmachine.ambience").Stop();
                    AudioGlobalManager.GetAudioInstance("slotmachine.spin").Play(audioClip_spin, AudioType.Effect, 0, true, 0, 1, "spin");
                }

                reels[1 - 1].SpinReelIntoBlank(stepTime);
                reels[1].SpinReelDigit(3.0f, stepTime, freeSpinAlias, false);
                reels[1 + 1].SpinReelIntoBlank(stepTime);
                reelsAnimation[1].AnticipationModeSequence();

                while (reels[1 - 1].IsSpinning || reels[1].IsSpinning || reels[1 + 1].IsSpinning)
                {
                    yield return null;
                }

                AudioManagerSimple.Instance.PlayCMSClip("reels_stop", 0);
                ReelsAnimationTurnOff();
                AudioGlobalManager.GetAudioInstance("slotmachine.spin").Stop();
            }
        }

        /// <summary>
        /// True only when no reel reports IsSpinning. With an empty reels array it is true.
        /// </summary>
        public bool IsAllReelsStop()
        {
            for (int reelIndex = 0; reelIndex < reels.Length; ++reelIndex)
            {
                if(reels[reelIndex].IsSpinning)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps reel and row to a grid cell. For example, reel 2 row 1 gives 5. The reverse is used
        /// for paylines: reel = cell % 3 and row = (cell - reel) / 3, so cell 7 gives reel 1, row
        /// 2.
        /// </summary>
        private int IndexConvert(int reelIndex, int symbolIndex)
        {
            return (symbolIndex * 3) + reelIndex;
        }

        /// <summary>
        /// Extracts one column top to bottom. For example, reel 1 reads cells 1, 4 and 7. symbols
        /// must hold at least nine entries.
        /// </summary>
        private byte[] GetReelSymbols(int reelIndex, byte[] symbols)
        {
            byte[] result = new byte[3];

            for (int i = 0; i < 3; i++)
            {
                result[i] = symbols[IndexConvert(reelIndex, i)];
            }

            return result;
        }

        /// <summary>
        /// Re-parents each widget on the payline to SymbolAnimationParent so it animates outside
        /// its reel. MoveSymbolsInFrame undoes this.
        /// </summary>
        private void MoveSymbolsOutOfFrame(byte payline, byte[] symbols)
        {
            for (int i = 0; i < paylines[payline].Length; i++)
            {
                int reelIndex = paylines[payline][i] % 3;
                int symbolIndex = (paylines[payline][i] - reelIndex) / 3;
                SymbolWidget symbolWidget = reels[reelIndex].GetSymbolWidget(symbolIndex);
                symbolWidget.transform.SetParent(SymbolAnimationParent);
            }
        }

        /// <summary>
        /// Returns every widget on the payline to its reel through the reel's own SetSymbolInFrame.
        /// </summary>
        private void MoveSymbolsInFrame(byte payline, byte[] symbols)
        {
            for (int i = 0; i < paylines[payline].Length; i++)
            {
                int reelIndex = paylines[payline][i] % 3;
                int symbolIndex = (paylines[payline][i] - reelIndex) / 3;
                reels[reelIndex].SetSymbolInFrame(symbolIndex);
            }
        }

        /// <summary>
        /// Reflects only tweens registered through AnimationTween.
        /// </summary>
        public bool IsAllAnimationsStop()
        {
            if (currentTweens.Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goto(0) rewinds each tween to its start state before Kill, so symbols and images return
        /// to their starting look. Killed tweens leave the list through their AnimationTween
        /// continuation, not here.
        /// </summary>
        public void StopAllAnimations()
        {
            for (int i = 0; i < currentTweens.Count; i++)
            {
                var currentTween = currentTweens[i];
                if (currentTween != null)
                {
                    currentTween.Goto(0.0f);
                    currentTween.Kill();
                }
                else
                {
                    currentTweens.RemoveAt(i);
                }
            }

            for(int i = 0; i < PaylineImages.Length; ++i)
            {
                if(PaylineImages[i] != null)
                {
                    PaylineImages[i].gameObject.SetActive(false);                
                }
            }


            ReelsAnimationTurnOff();
        }

        /// <summary>
        /// The tween is registered before its wait starts, so IsAllAnimationsStop is false at once.
        /// It is removed in the continuation once WaitForCompletion ends, which happens after a
        /// kill as well. Callers here ignore the returned task.
        /// </summary>
        private Task AnimationTween(Tween animSequence)
        {
            currentTweens.Add(animSequence);
            return UnityThread.Factory.StartNew(AnimationTweenCoroutine(animSequence)).OkVoid(() =>
            {
                currentTweens.Remove(animSequence);
            });
        }

        private IEnumerator AnimationTweenCoroutine(Tween animSequence)
        {
            yield return animSequence.WaitForCompletion();
        }

        /// <summary>
        /// Starts a tween on every grid cell whose symbol option names a TweenType, whatever the
        /// symbol is. A null tween from the widget is not registered.
        /// </summary>
        private void WildSymbolsAnimation(byte[] symbols)
        {
            for (int reelIndex = 0; reelIndex < 3; reelIndex++)
            {
                for (int symbolIndex = 0; symbolIndex < 3; symbolIndex++)
                {
                    byte symbol = symbols[IndexConvert(reelIndex, symbolIndex)];

                    Slotmachine.Logic.Models.SymbolOptions symbolCombination = SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.SymbolOptions[symbol];

                    SymbolWidget symbolWidget = reels[reelIndex].GetSymbolWidget(symbolIndex);

                    if (!string.IsNullOrEmpty(symbolCombination.TweenType))
                    {
                        Tween animTween = symbolWidget.TweenAnimation(symbolCombination.TweenType);
                        if (animTween != null)
                        {
                            AnimationTween(animTween);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Joins the blink of every cell on the payline so they run in parallel. Payline 0 blinks
        /// all nine cells.
        /// </summary>
        private Sequence SymbolsBlinkSequence(byte paylineIndex)
        {
            Sequence sequence = DOTween.Sequence();
            byte[] paylineIndexes = paylines[paylineIndex];

            for (int i = 0; i < paylineIndexes.Length; i++)
            {
                int reelIndex = paylineIndexes[i] % 3;
                int symbolIndex = (paylineIndexes[i] - reelIndex) / 3;

                SymbolWidget symbol = reels[reelIndex].GetSymbolWidget(symbolIndex);

                Tween blink = symbol.SymbolBlink(0.2f);
                if (blink != null)
                {
                    sequence.Join(blink);
                }
            }

            return sequence;
        }

        /// <summary>
        /// Timeline: with several paylines, all payline images first flash together for 0.5 s.
        /// Then, for each payline in turn, there is a 0.5 s pause, the widgets move out, blink
        /// twice and move back, while its image shows for 2.5 s in parallel. A 2 s rest follows,
        /// and the whole sequence loops until StopAllAnimations kills it.
        /// </summary>
        private void SmallWinSymbolsAnimation(byte[] paylineIndexes, byte[] symbols)
        {
            Sequence mainSequence = DOTween.Sequence();

            if (paylineIndexes.Length > 1)
            {
                mainSequence.Append(AllPaylineAnimationTween(paylineIndexes));
            }

            for (int i = 0; i < paylineIndexes.Length; i++)
            {
                // Declared inside the loop, so each callback captures its own payline id.
                byte paylineIndex = paylineIndexes[i];
                Sequence sequence = DOTween.Sequence();

                sequence.AppendInterval(0.5f);
                sequence.AppendCallback(() =>
                {
                    MoveSymbolsOutOfFrame(paylineIndex, symbols);
                });
                // Join places the first blink at the position of the preceding callback, so the
                // first blink starts as the symbols move out. The second blink is appended after
                // it.
                sequence.Join(SymbolsBlinkSequence(paylineIndex));
                sequence.Append(SymbolsBlinkSequence(paylineIndex));
                sequence.AppendCallback(() =>
                {
                    MoveSymbolsInFrame(paylineIndex, symbols);
                });
                mainSequence.Append(sequence);

                // Payline images are drawn only on machines with more than one payline. Join makes
                // the image run alongside that payline's symbol sequence.
                if (SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.Paylines > 1)
                {
                    mainSequence.Join(PaylineAnimationTween(paylineIndex, 2.5f));
                }
            }

            mainSequence.AppendInterval(2.0f);
            mainSequence.SetLoops(-1);

            AnimationTween(mainSequence);
        }

        /// <summary>
        /// Same structure as the small-win loop, but faster: a 0.1 s lead-in, one blink plus a 0.8
        /// scale shake per cell, images held for 1.3 s, and a 0.5 s rest before looping.
        /// </summary>
        private void BigWinSymbolsAnimation(byte[] paylineIndexes, byte[] symbols)
        {
            Sequence mainSequence = DOTween.Sequence();
            if (paylineIndexes.Length > 1)
            {
                mainSequence.Append(AllPaylineAnimationTween(paylineIndexes));
            }

            for (int i = 0; i < paylineIndexes.Length; i++)
            {
                Sequence sequence = DOTween.Sequence();

                byte paylineIndex = paylineIndexes[i];

                sequence.AppendInterval(0.1f);
                sequence.AppendCallback(() =>
                {
                    MoveSymbolsOutOfFrame(paylineIndex, symbols);
                });

                byte[] paylineReelIndexes = paylines[paylineIndex];
                for (int reelIndex = 0; reelIndex < paylineReelIndexes.Length; reelIndex++)
                {
                    int reel = paylineReelIndexes[reelIndex] % 3;
                    int symbolIndex = (paylineReelIndexes[reelIndex] - reel) / 3;

                    SymbolWidget symbol = reels[reel].GetSymbolWidget(symbolIndex);

                    Tween blink = symbol.SymbolBlink(0.2f);
                    if (blink != null)
                    {
                        sequence.Join(blink);
                    }

                    sequence.Join(symbol.ShakeScale(0.8f));
                }

                sequence.AppendCallback(() =>
                {
                    MoveSymbolsInFrame(paylineIndex, symbols);
                });

                mainSequence.Append(sequence);

                if (SlotUIManager.SlotmachineController.ActiveSlotmachine.Mechanic.Paylines > 1)
                {
                    mainSequence.Join(PaylineAnimationTween(paylineIndex, 1.3f));
                }
            }

            mainSequence.AppendInterval(0.5f);
            mainSequence.SetLoops(-1);

            AnimationTween(mainSequence);
        }

        /// <summary>
        /// Payline 0 gets an empty sequence because it has no image. Any other payline n switches
        /// PaylineImages[n - 1] on for the given time and then off. For example, payline 3 shows
        /// PaylineImages[2].
        /// </summary>
        private Tween PaylineAnimationTween(byte paylineIndex, float time = 0.5f)
        {
            Sequence sequence = DOTween.Sequence();

            if (paylineIndex == 0)
            {
                return sequence;
            }

            Image paylineImage = PaylineImages[paylineIndex - 1];

            sequence.AppendCallback(() =>
            {
                paylineImage.gameObject.SetActive(true);
            });
            sequence.AppendInterval(time);
            sequence.AppendCallback(() =>
            {
                paylineImage.gameObject.SetActive(false);
            });

            return sequence;
        }

        /// <summary>
        /// Joins every payline's image tween so all of them show at the same moment for the same
        /// time.
        /// </summary>
        private Tween AllPaylineAnimationTween(byte[] paylineIndexes, float time = 0.5f)
        {
            Sequence mainSequence = DOTween.Sequence();

            for (int i = 0; i < paylineIndexes.Length; i++)
            {
                byte paylineIndex = paylineIndexes[i];

                mainSequence.Join(PaylineAnimationTween(paylineIndex, time));
            }

            return mainSequence;
        }

        private void ReelsAnimationShowFrame()
        {
            foreach (ReelAnimation reelAnimation in reelsAnimation)
            {
                reelAnimation.ShowFrame();
            }
        }

        private void ReelsAnimationTurnOff()
        {
            foreach (ReelAnimation reelAnimation in reelsAnimation)
            {
                reelAnimation.TurnOff();
            }
        }

        public void ReelsAnimationSequence(int sequenceNumber)
        {
            foreach (ReelAnimation reelAnimation in reelsAnimation)
            {
                reelAnimation.PlaySequence(sequenceNumber);
            }
        }

        /// <summary>
        /// Skips a null entry, so a reel without an effect object does not throw.
        /// </summary>
        public void ReelsAnimationAnticipation(int reelIndex)
        {
            if (reelsAnimation[reelIndex] != null)
            {
                reelsAnimation[reelIndex].AnticipationModeSequence();
            }
        }

        public void SetReelsAnimationSprites(Sprite frame, Sprite dot, Sprite glow)
        {
            foreach (ReelAnimation reelAnimation in reelsAnimation)
            {
                reelAnimation.SetTargetGraphics(frame, dot, glow);
            }
        }

        /// <summary>
        /// Plays the button click sound and passes the press on to SlotUIManager.SpinStopAction,
        /// which decides whether to spin or stop.
        /// </summary>
        public void OnReelsButtonClick()
        {
            AudioManagerSimple.Instance.PlayCMSClip("slot_machine_button_click", 0);

            SlotUIManager.SpinStopAction();
        }
    }
}
