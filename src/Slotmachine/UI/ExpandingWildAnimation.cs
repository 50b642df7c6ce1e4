/*
 * Plays the expanding-wild reveal on the reels listed in a spin's ExpandReels map, which is keyed
 * by reel index. Init must run first to supply the UI manager. SpinItemTaskEnumerator then fetches
 * the reel widgets, the sprite table and that map, and runs Play. Play expands each listed reel's
 * middle symbol and precomputes a sprite order per reel. It then flashes the white masks sixteen
 * times while swapping in those sprites, and ends on the sprite named by each reel's Alias. The
 * Task entry point throws, so callers must use the coroutine.
 */
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using Slotmachine.Logic.Models;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Slotmachine.UI
{
    public class ExpandingWildAnimation : SlotBaseAnimation
    {
        [SerializeField]
        private Image[] whiteMasks;

        private Dictionary<int, ExpandReelData> expandReels;
        private ReelWidget[] reels;
        private Dictionary<string, Sprite> expandingWildSprites;

        /// <summary>
        /// Monkey Shuffle effect length
        /// </summary>
        private const int AmountOfRandomNumbers = 16;

        private SlotUIManager slotUIManager;

        /// <summary>
        /// Skips the audio lookup once the audio singleton reports that the application is
        /// quitting.
        /// </summary>
        private void OnDestroy()
        {
            if (!LSingleton<AudioGlobalManager>.IsQuitting)
            {
                AudioGlobalManager.GetAudioInstance("slotmachine.expanding_wild").Stop();
            }
        }

        /// <summary>
        /// Only the first pass blanks the other symbols while the mask is opaque. Only after the
        /// first fade-out does it wait a second and start the shuffle sound. The remaining fifteen
        /// passes just swap sprites under the flash before the final correct sprite is shown.
        /// </summary>
        public IEnumerator Play()
        {
            PlayExpandingSymbolSound();

            ExpandMiddleSymbol();

            List<List<int>> randomi = GenerateRandomUniqueIndexes();

            for (int i = 0; i < AmountOfRandomNumbers; i++)
            {
                yield return FadeIn();

                if (i == 0)
                {
                    SetBlankSymbolsExceptMiddle();
                }

                SetRandomLongSprites(randomi, i);

                yield return FadeOut();

                if (i == 0)
                {
                    yield return new WaitForSeconds(1f);
                    PlayShuffleSound();
                }
            }

            yield return FadeIn();

            SetCorrectLongSprites();

            yield return FadeOut();

            yield return new WaitForSeconds(1f);
        }

        private void SetCorrectLongSprites()
        {
            foreach (var t in expandReels)
            {
                reels[t.Key].SetLongExpandImage(expandingWildSprites[t.Value.Alias]);
            }
        }

        /// <summary>
        /// All masks fade together in one DOTween sequence, and the coroutine resumes once the
        /// whole sequence has completed.
        /// </summary>
        private IEnumerator FadeIn(float time = 0.15f)
        {
            Sequence sequence = DOTween.Sequence();
            foreach (var t in expandReels)
            {
                sequence.Join(whiteMasks[t.Key].DOFade(0.6f, time));
            }

            yield return sequence.WaitForCompletion();
        }

        private IEnumerator FadeOut(float time = 0.15f)
        {
            Sequence sequence = DOTween.Sequence();
            foreach (var t in expandReels)
            {
                sequence.Join(whiteMasks[t.Key].DOFade(0f, time));
            }

            yield return sequence.WaitForCompletion();
        }

        /// <summary>
        /// counter walks expandReels in the same enumeration order used by
        /// GenerateRandomUniqueIndexes, so row counter belongs to this reel. ElementAtOrDefault
        /// yields null for an index past the sprite table.
        /// </summary>
        private void SetRandomLongSprites(List<List<int>> randomi, int i)
        {
            int counter = 0;
            foreach (var t in expandReels)
            {
                int randomIndex = randomi[counter][i];

                reels[t.Key].SetLongExpandImage(expandingWildSprites.Values.ElementAtOrDefault(randomIndex));
                counter++;
            }
        }

        /// <summary>
        /// Builds sixteen sprite indices per reel from a bag of all indices that is refilled when
        /// empty, so each sprite appears once before any repeats. The first pick is forced to bag
        /// slot 0, which is sprite 0. From the third pick on, a pick equal to the previous one is
        /// moved to the neighbouring bag slot; that can only happen right after a refill. Example
        /// with 3 sprites: the bag refills at i = 3, and if the last pick was 2 and slot 2 is
        /// drawn, sprite 1 is taken instead.
        /// </summary>
        private List<List<int>> GenerateRandomUniqueIndexes()
        {
            List<List<int>> resReelIndexes = new List<List<int>>();
            foreach (var t in expandReels)
            {
                List<int> needToOnceShow = new List<int>();
                List<int> randomToShow = new List<int>();

                for (int i = 0; i < AmountOfRandomNumbers; i++)
                {
                    if (needToOnceShow.Count == 0)
                    {
                        for (int j = 0; j < expandingWildSprites.Count; j++)
                        {
                            needToOnceShow.Add(j);
                        }
                    }

                    // This is the UnityEngine.Random int overload, whose upper bound is exclusive.
                    int randomIndex = Random.Range(0, needToOnceShow.Count);

                    if (i == 0)
                        randomIndex = 0;

                    if (i - 1 > 0)
                    {
                        if (randomToShow[i - 1] == needToOnceShow[randomIndex])
                        {
                            if (randomIndex == 0)
                            {
                                randomIndex++;
                            }
                            else
                            {
                                randomIndex--;
                            }
                        }
                    }

                    randomToShow.Add(needToOnceShow[randomIndex]);
                    needToOnceShow.RemoveAt(randomIndex);
                }

                resReelIndexes.Add(randomToShow);
            }
            return resReelIndexes;
        }

        private void ExpandMiddleSymbol()
        {
            foreach (var t in expandReels)
            {
                reels[t.Key].ExpandMiddleSymbol(false);
            }
        }

        private void SetBlankSymbolsExceptMiddle()
        {
            foreach (var t in expandReels)
            {
                reels[t.Key].SetBlankSymbolsExceptMiddle();
            }
        }

        private void PlayExpandingSymbolSound()
        {
            AudioClip clip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip("ExpandingWild/Expending_symbol");
            AudioGlobalManager.GetAudioInstance("slotmachine.expanding_wild").Play(clip, TalreBex.AssetsManagment.AudioType.Effect);
        }

        private void PlayShuffleSound()
        {
            AudioClip clip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip("ExpandingWild/raffle_symbol");
            AudioGlobalManager.GetAudioInstance("slotmachine.expanding_wild").Play(clip, TalreBex.AssetsManagment.AudioType.Effect);
        }

        public override void Init(SlotUIManager slotUIManager)
        {
            this.slotUIManager = slotUIManager;
        }

        public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
        {
            throw new System.NotSupportedException();
        }

        public override IEnumerator SpinItemTaskEnumerator(SpinResult spinResult, int spinIndex)
        {
            // Reels and sprites are read from the manager on each call, so the current reel widget
            // is used for every spin.
            reels = slotUIManager.ReelsWidget.reels;
            expandingWildSprites = slotUIManager.ReelsWidget.expandingWildSprites;

            expandReels = spinResult.Spins[spinIndex].ExpandReels;

            yield return Play();
        }
    }
}
