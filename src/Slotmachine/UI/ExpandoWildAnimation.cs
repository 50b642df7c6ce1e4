/*
 * Plays the expanding-wild effect for one spin. For each reel listed in the spin's ExpandReels,
 * the middle symbol grows into a tall image under a clipping mask. The image then cycles through
 * random wild sprites behind brief white-mask flashes and ends on the sprite named by the reel's
 * Alias. SpinItemTaskEnumerator loads the reels, the sprite table and the expand reels from the
 * SlotUIManager given to Init and from the spin result, then runs Play. Every helper walks
 * expandReels in dictionary order and indexes reels and whiteMasks by its keys, so those arrays
 * must cover every key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreBex.AssetsManagment;
using Assets.Scripts.UI.Sound;
using TalreBex;
using UnityEngine.UI;
using DG.Tweening;
using Slotmachine.Logic.Models;
using AudioType = TalreBex.AssetsManagment.AudioType;

namespace Slotmachine.UI
{
	public class ExpandoWildAnimation : SlotBaseAnimation
	{
		/// <summary>
		/// One mask per reel, looked up by reel index; FadeIn and FadeOut tween only the masks of
		/// expanding reels.
		/// </summary>
		[SerializeField]
		private Image[] whiteMasks; 

		private Dictionary<int, ExpandReelData> expandReels;
		private ReelWidget[] reels;
		private Dictionary<string, Sprite> expandingWildSprites;	
		/// <summary>
		/// Number of flashes in the random cycle, and so the length of each per-reel index list
		/// built by GenerateRandomUniqueIndexes.
		/// </summary>
		private const int AmountOfRandomNumbers = 16;


		private SlotUIManager slotUIManager;

		/// <summary>
		/// Stops the expanding-wild sound if the object is destroyed during the animation, except
		/// while the application is quitting.
		/// </summary>
		private void OnDestroy()
		{
			if (!TalreBex.LSingleton<AudioGlobalManager>.IsQuitting)
			{
				AudioGlobalManager.GetAudioInstance("slotmachine.expanding_wild").Stop();
			}
		}

		public IEnumerator Play()
		{

			PlayExpandingWildSound();

			float expandTime = 0.45f;

			yield return ExpandMiddleSymbol (expandTime);
			
			yield return new WaitForSeconds (0.1f);
		
			// Built once before the loop, so each reel's sequence of 16 sprites is fixed for the
			// whole run.
			var randomi = GenerateRandomUniqueIndexes ();

			
			for (int i = 0; i < AmountOfRandomNumbers; i++)
			{
				yield return FadeIn ();

				// Blanking waits until the first flash has faded in, so the surrounding symbols
				// change behind the white mask.
				if (i == 0) 
				{
					SetBlankSymbolsExceptMiddle ();
				}
				
				SetRandomLongSprites (randomi, i);

				yield return FadeOut ();
			}

			// A final flash covers the switch from the last random sprite to the reel's real wild
			// sprite.
			yield return FadeIn ();

			SetCorrectLongSprites ();

			yield return FadeOut ();

			yield return new WaitForSeconds(1f);

		}

		private void SetCorrectLongSprites ()
		{
			foreach (var expandReel in expandReels)
			{
				// Alias must be a key of expandingWildSprites, or the indexer throws
				// KeyNotFoundException.
				reels[expandReel.Key].SetLongExpandImage(expandingWildSprites[expandReel.Value.Alias]);
			}
		}

		IEnumerator FadeIn (float time = 0.15f)
		{
			var seq = DOTween.Sequence ();

			foreach (var expandReel in expandReels)
			{
				seq.Join (whiteMasks [expandReel.Key].DOFade (0.6f, time));
			}

			yield return seq.WaitForCompletion ();
		}

		IEnumerator FadeOut (float time = 0.15f)
		{
			var seq = DOTween.Sequence ();

			foreach (var expandReel in expandReels)
			{
				seq.Join (whiteMasks [expandReel.Key].DOFade (0, time));
			}

			yield return seq.WaitForCompletion ();
		}

		private void SetRandomLongSprites (List<List<int>> randomi, int i)
		{
			int counter = 0;

			foreach (var expandReel in expandReels)
			{
				// counter pairs each reel with the list built for it; this holds because both
				// methods enumerate the same unchanged dictionary in the same order.
				int index = randomi[counter][i];
				// ElementAtOrDefault returns null for an index past the end of the sprite table.
				var sprite = expandingWildSprites.Values.ElementAtOrDefault (index);
				reels[expandReel.Key].SetLongExpandImage(sprite);
				counter++;
			}
		}

		/// <summary>
		/// Builds one list of 16 sprite indexes per expanding reel by drawing without replacement
		/// from a pool of all indexes, and refills the pool whenever it empties. With 4 sprites,
		/// picks 1–4 use each of 0–3 once, picks 5–8 use them again, and so on.
		/// </summary>
		private List<List<int>> GenerateRandomUniqueIndexes ()
		{

			var randomOrder = new List<List<int>> ();
	

			foreach (var expandReel in expandReels)
			{
				List<int> randomIndexes = new List<int> ();
				List<int> randomizedIndexes = new List<int> ();

				for (int i = 0; i < AmountOfRandomNumbers; i++)
				{
					if (randomIndexes.Count == 0)
					{
						for (int j = 0; j < expandingWildSprites.Count; j++)
						{
							randomIndexes.Add (j);
						}
					}

					int index = UnityEngine.Random.Range(0, randomIndexes.Count);

					// The first pick is pool slot 0, which is sprite 0. This matches the image
					// ExpandMiddleSymbol shows before the flashes start.
					if (i == 0)
					{
						index = 0;
					}

					// From the third pick on, if the drawn sprite repeats the previous pick, the
					// draw moves to the neighbouring pool slot. A repeat can happen just after a
					// refill.
					if (i - 1 > 0 && randomizedIndexes [i - 1] == randomIndexes [index])
					{
						if (index == 0)
						{
							index++;
						}
						else
						{
							index--;
						}
					}

					randomizedIndexes.Add (randomIndexes [index]);
					randomIndexes.RemoveAt (index);
				}

				randomOrder.Add (randomizedIndexes);
			}

			return randomOrder;
		}


		/// <summary>
		/// Wraps symbol widget 3 of each expanding reel in a temporary 120x120 RectMask2D. It grows
		/// every mask to 120x260 together over expandTime, so the clipped window around the symbol
		/// gets taller. It then puts the symbols back under their own parents and destroys the
		/// masks.
		/// </summary>
		IEnumerator ExpandMiddleSymbol(float expandTime = 1f)
		{

			var maskRects = new RectTransform[expandReels.Count];
			int counter = 0;
			var midSymbols = new SymbolWidget[expandReels.Count];
			var maskGos = new GameObject[expandReels.Count];
			var symbolParents = new Transform[expandReels.Count];

			foreach (var expandReel in expandReels)
			{
				// Sprite 0 is shown first, matching the first index of every list from
				// GenerateRandomUniqueIndexes.
				reels[expandReel.Key].SetLongExpandImage(expandingWildSprites.Values.ElementAtOrDefault (0));
			}

			foreach (var expandReel in expandReels)
			{
				reels[expandReel.Key].ExpandMiddleSymbol(true);

				var midSymbol = reels [expandReel.Key].GetSymbolWidget (3);

				var maskGo = new GameObject ("SymbolExpandMask");
				var rectTransform1 = maskGo.AddComponent<RectTransform> ();
				var rectMask = maskGo.AddComponent<RectMask2D> ();

				var midParent = midSymbol.rectTransform.parent;

				rectTransform1.sizeDelta = new Vector2 (120f, 120f);
				rectTransform1.SetParent (midParent);
				rectTransform1.localScale = Vector3.one;
				rectTransform1.anchoredPosition = Vector2.zero;

				// Reparented under the mask so RectMask2D clips it to the growing window.
				midSymbol.rectTransform.SetParent (rectTransform1);
				midSymbol.rectTransform.localScale = Vector3.one;
				midSymbol.rectTransform.anchoredPosition = Vector2.zero;

				// The four arrays are filled in the same enumeration order, so the callback can
				// restore each symbol by position.
				maskRects [counter] = rectTransform1;
				midSymbols [counter] = midSymbol;
				maskGos [counter] = maskGo;
				symbolParents [counter] = midParent;

				counter++;
			}

			var expandSequence = DOTween.Sequence();

			foreach (var maskRect in maskRects)
			{
				expandSequence.Insert(0, maskRect.DOSizeDelta (new Vector2(120f, 260f), expandTime));
			}

			// Runs when the growth ends. symbolParents is needed here because the symbols are
			// still children of the masks about to be destroyed.
			expandSequence.InsertCallback (expandTime, () =>
				{					
					for (int i = 0; i < expandReels.Count; i++)
					{
						midSymbols [i].rectTransform.SetParent (symbolParents [i]);
						midSymbols [i].rectTransform.localScale = Vector3.one;
						midSymbols [i].rectTransform.anchoredPosition = Vector2.zero;

						GameObject.Destroy(maskGos[i]);
					}
				}
			);
			yield return expandSequence.WaitForCompletion();
		}


		private void SetBlankSymbolsExceptMiddle ()
		{
			foreach (var expandReel in expandReels)
			{
				reels [expandReel.Key].SetBlankSymbolsExceptMiddle ();
			}
		}

		private void PlayExpandingWildSound ()
		{
			string secondExpandPath = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath ("Slot.ExpandingWild");
			AudioClip secondExpandClip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip (secondExpandPath, true);

			AudioGlobalManager.GetAudioInstance ("slotmachine.expanding_wild").Play (secondExpandClip, AudioType.Effect);
		}

		public override void Init (SlotUIManager slotUIManager)
		{
			this.slotUIManager = slotUIManager;
		}

		/// <summary>
		/// Init must have run first because slotUIManager supplies the reels and sprites; these are
		/// re-read on every spin.
		/// </summary>
		public override IEnumerator SpinItemTaskEnumerator (SpinResult spinResult, int spinIndex)
		{
			reels = slotUIManager.ReelsWidget.reels;
			expandingWildSprites = slotUIManager.ReelsWidget.expandingWildSprites;
			expandReels = spinResult.Spins [spinIndex].ExpandReels;
			yield return Play ();
		}
	}
}
