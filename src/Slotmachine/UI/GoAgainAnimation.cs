/*
 * Shows the Go Again meter after a spin. A panel slides up and its needle jiggles. The needle then
 * swings to the yes side or the no side, depending on whether the next spin in the result is a
 * GoAgain spin, and the panel slides back down. SpinItemTask chains four DOTween sequences, in the
 * order show, jiggle, yes-or-no and hide, each turned into a task, and returns the task for the
 * last one. SetStartState puts every animated element back in its starting pose. Init calls it
 * once and ShowSequence calls it again at the start of each run, which resets whatever the
 * previous run left, such as a rotated needle or a deactivated holder.
 */
using System;
using System.Threading.Tasks;
using TalreBex;
using UnityEngine;
using TalreBex.AssetsManagment;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using UnityEngine.UI;
using Slotmachine.Logic.Models;
using AudioType = TalreBex.AssetsManagment.AudioType;

namespace Slotmachine.UI
{
	public class GoAgainAnimation :  SlotBaseAnimation
	{
		private Tween tween;
		private Sequence seq;
		private bool readyToHide;

		private SlotUIManager slotUIManager;

		/// <summary>
		/// Arrow images lit one after another in the show, jiggle and yes sequences; SetStartState
		/// makes them transparent first.
		/// </summary>
		[SerializeField] private Image[] arrows;


		[SerializeField] private RectTransform niddle;
		[SerializeField] private RectTransform logo;
		[SerializeField] private RectTransform yes;
		[SerializeField] private RectTransform no;
		[SerializeField] private RectTransform holder;
		[SerializeField] private RectTransform bg;
		[SerializeField] private RectTransform shine;
		[SerializeField] private RectTransform star;



		public override void Init(SlotUIManager manager)
		{
			slotUIManager = manager;
			
			SetStartState();
		}
		
		public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
		{
			bool isGoAgain = false;

			// With three spins and spinIndex 1, Spins[2] decides the outcome. With spinIndex 2
			// there is no next spin, so the needle lands on no.
			int nextSpinIndex = spinIndex + 1;

			if (spinResult.Spins.Count > nextSpinIndex && spinResult.Spins[nextSpinIndex].Type == SpinResultType.GoAgain)
			{
				isGoAgain = true;
			}

			var showTask = TaskBuilder.Tween2Task (ShowSequence ());
			// Each later sequence is built inside a lambda, so its tweens are created only when
			// that lambda runs rather than all at once here.
			var jiggleTask = TaskHelpersThen.OkTaskVoid (showTask, () => TaskBuilder.Tween2Task (JiggleSequence ()), null);
			var yesOrNoTask = TaskHelpersThen.OkTaskVoid (jiggleTask, () => TaskBuilder.Tween2Task (YesOrNoSequence (isGoAgain)), null);

			return TaskHelpersThen.OkTaskVoid (yesOrNoTask, () => TaskBuilder.Tween2Task (HideSequence ()), null);
		}

		private void SetStartState()
		{
			holder.gameObject.SetActive (true);
			
			niddle.rotation = Quaternion.identity;
			bg.rotation = Quaternion.identity;
			bg.localScale = Vector3.one;
			
			// Starts the holder below its shown height of -40; ShowSequence raises it and
			// HideSequence drops it to -288.
			holder.anchoredPosition = new Vector2(0f, -270f);
			
			foreach (Image image in arrows)
			{
				image.color = new Color(1, 1, 1, 0);
			}
			
			bg.sizeDelta = new Vector2(318f, 154f);
			
			// The shine starts at x -90 and ShowSequence sweeps it across to 90.
			shine.anchoredPosition = new Vector2 (-90, 0f);

			star.localScale = Vector3.one;

		}
		
		private DG.Tweening.Sequence ShowSequence()
		{
			var seq = DOTween.Sequence();
			
			// Resetting inside a callback makes the reset happen when the sequence plays, not when
			// it is built.
			seq.AppendCallback(() => 
			                   {
				SetStartState();
				
				PlayJiggleSound();
			});
			
			// The holder overshoots to -42 while the background stretches to 175 high, then
			// settles at -40 and 154, which gives a small bounce.
			seq.Append (holder.DOAnchorPosY (-42f, 0.4f));
			seq.Join (bg.DOSizeDelta (new Vector2 (318f, 175f), 0.4f));
			
			seq.Append(holder.DOAnchorPosY (-40f, 0.1f));
			seq.Join (bg.DOSizeDelta (new Vector2 (318f, 154f), 0.1f));
			
			float startFade = 0.5f;
			float fadeDuration = 0.1f;
			
			// Arrow chase at absolute times. Arrow i fades in over 0.05s at 0.5 + 0.1·i and fades
			// out at 0.6 + 0.1·i, so with three arrows the last one is dark by 0.85s.
			for (int i = 0; i < arrows.Length; i++)
			{
				float seqTime = startFade + fadeDuration * i;
				
				seq.Insert(seqTime, arrows[i].DOFade(1, fadeDuration / 2f));
				seq.Insert(seqTime + fadeDuration, arrows[i].DOFade(0, fadeDuration / 2f));
			}
			
			// Append places the logo pop after everything already in the sequence, including the
			// inserted arrow fades.
			seq.Append(logo.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
			seq.Join(logo.DORotate(new Vector3(0, 0, 5f), 0.3f));
			
			seq.Append(logo.DOScale(Vector3.one, 0.2f));
			seq.Join(logo.DORotate(Vector3.zero, 0.2f));

			// The shine sweep and the star pulse (to 1.7 at 0.9s, back at 1.2s) run at fixed
			// times, overlapping the rest.
			seq.Insert (0.8f, shine.DOAnchorPosX (90, 0.6f));

			seq.Insert (0.9f, star.DOScale (new Vector3 (1.7f, 1.7f, 1.7f), 0.3f));
			seq.Insert (1.2f, star.DOScale (Vector3.one, 0.3f));

			return seq;
		}
		
		private DG.Tweening.Sequence HideSequence()
		{
			var seq = DOTween.Sequence();
			
			seq.Append (holder.DOAnchorPosY (-288f, 0.5f));
			
			// When the slide-down ends, FinishAnimation deactivates the holder.
			seq.OnComplete(FinishAnimation);
			
			return seq;	
		}
		
		private DG.Tweening.Sequence JiggleSequence()
		{
			var seq = DOTween.Sequence();
			
			seq.AppendCallback (() => {

			});
			
			// 20 jiggles of two 0.0375s swings each (1.5 / 20 / 2) shake the needle between -16
			// and 16 degrees for 1.5s.
			int jiggles = 20;
			
			float jiggleTime = 1.5f / jiggles / 2;
			
			for (int i = 0; i < jiggles; i++)
			{
				int endValue = 16;
				int startValue = -16;
				
				seq.Append (niddle.DORotate (new Vector3 (0, 0, startValue), jiggleTime));
				seq.Append (niddle.DORotate (new Vector3 (0, 0, endValue), jiggleTime));
			}
			
			float startFade = 0.1f;
			float fadeDuration = 0.1f;
			for (int i = 0; i < arrows.Length; i++)
			{
				float seqTime = startFade + fadeDuration * i;
				
				seq.Insert(seqTime, arrows[i].DOFade(1, fadeDuration / 2f));
				seq.Insert(seqTime + fadeDuration, arrows[i].DOFade(0, fadeDuration / 2f));
			}
			
			return seq;
		}
		
		private DG.Tweening.Sequence YesSequence()
		{
			var _seq = DOTween.Sequence();
			
			// The needle swings to -75 and wobbles around it, ending at -75 after 0.5s, where the
			// appended callback plays the yes sound.
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, -75), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, -65), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, -75), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, -70), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, -75), 0.1f));
			
			_seq.AppendCallback (() => {
				
				PlayAnnouncementSound();
				
			});
			
			// The yes label pulses to 1.5 from 0.5s and back from 1s, and the logo is set back to
			// scale one from 0.7s.
			_seq.Insert(0.5f, yes.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f));
			_seq.Insert(0.7f, logo.DOScale(Vector3.one, 0.5f));
			_seq.Insert(1f, yes.DOScale(Vector3.one, 0.5f));
			
			float startFade = 0.1f;
			float fadeDuration = 0.1f;
			for (int i = 0; i < arrows.Length; i++)
			{
				float seqTime = startFade + fadeDuration * i;
				
				_seq.Insert(seqTime, arrows[i].DOFade(1, fadeDuration / 2f));
				_seq.Insert(seqTime + fadeDuration, arrows[i].DOFade(0, fadeDuration / 2f));
			}
			
			return _seq;
		}
		
		private DG.Tweening.Sequence NoSequence()
		{
			var _seq = DOTween.Sequence();
			
			// Mirrors YesSequence with positive angles. Here the no pulse is appended after the
			// sound callback, so the whole sequence runs 1.5s.
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, 75), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, 65), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, 75), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, 70), 0.1f));
			_seq.Append (niddle.DORotate (new Vector3 (0f, 0f, 75), 0.1f));
			
			_seq.AppendCallback (() => {	
				PlayNoSound();
				
			});
			
			_seq.Append(no.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f));
			_seq.Append(no.DOScale(Vector3.one, 0.5f));
			
			return _seq;
		}
		
		private DG.Tweening.Sequence YesOrNoSequence(bool isYes)
		{
			return isYes ? YesSequence () : NoSequence();
		}
		
		private void FinishAnimation()
		{
			readyToHide = true;
			// Deactivating the holder hides the panel between runs; SetStartState turns it back
			// on.
			holder.gameObject.SetActive (false);
		}
		
		/// <summary>
		/// Each of the three sound helpers resolves a clip path from a key and plays the clip on
		/// the same audio instance, slotmachine.goagain.
		/// </summary>
		private void PlayJiggleSound ()
		{
			string jigglePath = SoundManger.Instance.GetPath ("Slot.GoAgainAppear");
			AudioClip jiggleClip = LSingleton <AudioGlobalManager>.Instance.Audio.GetAudioClip (jigglePath, true);
			
			AudioGlobalManager.GetAudioInstance("slotmachine.goagain").Play (jiggleClip, AudioType.Effect);
		}
		
		private void PlayAnnouncementSound ()
		{
			string pathYes = SoundManger.Instance.GetPath ("Slot.GoAgainYes");
			AudioClip soundClipYes = LSingleton <AudioGlobalManager>.Instance.Audio.GetAudioClip (pathYes, true);
			
			AudioGlobalManager.GetAudioInstance("slotmachine.goagain").Play (soundClipYes, AudioType.Effect);
		}
		
		private void PlayNoSound ()
		{
			string pathNo = SoundManger.Instance.GetPath ("Slot.GoAgainNo");
			AudioClip soundClipNOo = LSingleton <AudioGlobalManager>.Instance.Audio.GetAudioClip (pathNo, true);
			
			AudioGlobalManager.GetAudioInstance("slotmachine.goagain").Play (soundClipNOo, AudioType.Effect);
		}
	}
}
