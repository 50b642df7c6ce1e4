/*
 * Plays the jackpot celebration for a spin that wins the jackpot. SpinItemTask records the prize
 * in the shared slot state and builds a task from ShowSequence, MainCoroutine and HideSequence.
 * ShowSequence resets the widgets through SetStartState and scales them in. MainCoroutine loops
 * shines, rays and stars while winText counts up to winAmount, until canClose is set by
 * OnFaderPressed or a 7 s timeout. HideSequence scales everything out, stops the sound and hides
 * the panel; Init must run first because it supplies slotUIManager.
 */
namespace Slotmachine.UI
{
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.UI.Sound;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI;
using Slotmachine.Logic.Models;
using UnityEngine;
using UnityEngine.UI;
using AudioType = TalreBex.AssetsManagment.AudioType;
#endregion

	public class JackpotAnimation : SlotBaseAnimation
	{
		[SerializeField]
		private RectTransform[] stars;
		[SerializeField]
		private RectTransform starRect;
		[SerializeField]
		private RectTransform glowRect;
		[SerializeField]
		private RectTransform titleRect;
		[SerializeField]
		private RectTransform rayRect;
		[SerializeField]
		private RectTransform coinRect;
		[SerializeField]
		private RectTransform titleShine;
		[SerializeField]
		private RectTransform coinShine;
		[SerializeField]
		private RectTransform closeRect;
		[SerializeField]
		private Text winText;
		[SerializeField]
		private GameObject parent;
		[SerializeField]
		private GameObject coinFly;
		[SerializeField] private Image coinRotation;

		/// <summary>
		/// Current value of the count-up tween, read and written by GetJackpotValue and
		/// SetJackpotValue. SetMiddleState resets it to 0 so each show counts from zero.
		/// </summary>
		private int lastJackpotPrizeValue;
		private int winAmount;
		/// <summary>
		/// Set by OnFaderPressed or by the timeout in MainCoroutine, and ends the wait loop there.
		/// Both SetStartState and SetMiddleState reset it to false.
		/// </summary>
		private bool canClose;
		private SlotUIManager slotUIManager;

		void OnDestroy()
		{
			// The stop is skipped while the audio singleton reports that the application is
			// quitting.
			if (!LSingleton<AudioGlobalManager>.IsQuitting)
			{
				AudioGlobalManager.GetAudioInstance("slotmachine.jackpot_win").Stop();
			}
		}

		public void OnFaderPressed()
		{
			this.canClose = true;
		}

		public override void Init(SlotUIManager manager)
		{
			this.slotUIManager = manager;
			this.parent.SetActive(false);
		}

		public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
		{
			var item = spinResult.Spins[spinIndex];
			
			var isWinJackpot = item.IsWinJackpot;
			// Spins that are not jackpot wins get an already completed task, so the caller can
			// await every spin the same way.
			if (isWinJackpot)
			{
				var jackpotController = Assets.Scripts.GameLogic.Instance.SlotmachineController.JackpotController;
				var machineName = Assets.Scripts.GameLogic.Instance.SlotmachineController.ActiveSlotmachine.Alias;

				// The amount is read before WinCurrentJackpot and UpdateCurrentJackpot run, so the
				// figure shown is what the controller reported for this machine beforehand.
				winAmount = jackpotController.GetWinAmountForCurrentMachine(machineName);

				jackpotController.WinCurrentJackpot(machineName);
				jackpotController.UpdateCurrentJackpot(machineName);

				slotUIManager.SlotmahineState.JackpotWinAmount = winAmount;
				// The total adds the jackpot to the regular wins, e.g. a 5000 jackpot and 200 in
				// ClearWinAmount give 5200.
				slotUIManager.SlotmahineState.TotalWinAmount = slotUIManager.SlotmahineState.JackpotWinAmount + slotUIManager.SlotmahineState.ClearWinAmount;


				// After a 1 s delay, the nested OkTaskVoid calls combine the show tween, the main
				// coroutine and the hide tween. The sequences are built inside lambdas, so
				// SetStartState does not run when this method returns.
				return TaskHelpersThen.OkTaskVoid(
					TaskBuilder.DelayTask(1),
					() => TaskHelpersThen.OkTaskVoid(
						TaskHelpersThen.OkTaskVoid(TaskBuilder.Tween2Task(ShowSequence()), () => TaskBuilder.Enumerator2Task(MainCoroutine())),
						() => TaskBuilder.Tween2Task(HideSequence())));
			}

			return Task.FromResult<object>(null);
		}

        private void SetStartState()
		{
			this.parent.SetActive(true);
			this.winText.gameObject.SetActive(false);
			
			// Every animated rect starts at scale zero and the coin image at alpha zero, so
			// ShowSequence can grow and fade them in from nothing.
			this.glowRect.localScale = Vector2.zero;
			Color coinColor = coinRotation.color;
			coinColor.a = 0f;
			coinRotation.color = coinColor;
			this.coinFly.SetActive(false);
			this.titleRect.localScale = Vector2.zero;
			this.rayRect.localScale = Vector2.zero;
			this.starRect.localScale = Vector2.zero;
			this.glowRect.localScale = Vector2.zero;
			this.closeRect.localScale = Vector2.zero;

			// The shines start left of centre, and the looping tweens in MainCoroutine slide them
			// to the mirrored +280 and +60.
			this.titleShine.anchoredPosition = new Vector2(-280, 0);
			this.coinShine.anchoredPosition = new Vector2(-60, 0);

			this.canClose = false;

			var clipPath = LSingleton<SoundManger>.Instance.GetPath("Slot.JackpotWin");
			var clip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip(clipPath, true);
			AudioGlobalManager.GetAudioInstance("slotmachine.jackpot_win").Play(clip, AudioType.Effect);
		}

		private void SetMiddleState()
		{
			this.lastJackpotPrizeValue = 0;
			this.canClose = false;

			this.winText.color = Color.white;
			this.winText.gameObject.SetActive(true);
			this.coinFly.SetActive(true);
			this.winText.text = "0";
		}

		private void SetHideState()
		{
			AudioGlobalManager.GetAudioInstance("slotmachine.jackpot_win").Stop();
			this.parent.SetActive(false);
		}

		private Sequence ShowSequence()
		{
			Sequence sequence = DOTween.Sequence();

			sequence.AppendCallback(() =>
			{
				this.SetStartState();
			});

			// Title, glow and rays pop in at 0.1 s with a strong overshoot (3), and stars, the
			// close button and the coin follow at 0.3 s with a milder one (2).
			sequence
				.Insert(0.1f, this.titleRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 3f))
				.Insert(0.1f, this.glowRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 3f))
				.Insert(0.1f, this.rayRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 3f))
				.Insert(0.3f, this.starRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 2f))
				.Insert(0.3f, this.closeRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 2f))
				.Insert(0.3f, this.coinRect.DOScale(1, 0.5f).SetEase(Ease.OutBack, 2f));

			sequence
				.Insert(0.3f, this.coinRotation.DOFade(1f, 0.3f));

			return sequence;
		}
		
		private Sequence HideSequence()
		{
			Sequence sequence = DOTween.Sequence();

			sequence
				.Insert(0f, this.coinRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 2f))
				.Insert(0f, this.coinRotation.DOFade(1f, 0.5f))
				.Insert(0.05f, this.starRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 2f))
				.Insert(0.05f, this.winText.DOFade(0f, 0.5f))
				.Insert(0.3f, this.glowRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 3f))
				.Insert(0.3f, this.rayRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 3f))
				.Insert(0.3f, this.titleRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 3f))
				.Insert(0.3f, this.closeRect.DOScale(0, 0.5f).SetEase(Ease.InBack, 2f))
				.AppendCallback(() =>
				{
					this.SetHideState();
				});

			return sequence;
		}

		/// <summary>
		/// Loops run until a tap or 7 s have passed. All of them are then stopped so the next
		/// show starts from a clean state.
		/// </summary>
		private IEnumerator MainCoroutine()
		{
			this.SetMiddleState();

			var titleShineSequence = DOTween.Sequence();
			titleShineSequence
				.Append(titleShine.DOAnchorPosX(280, 1))
				.AppendInterval(1.5f)
				.SetLoops(-1);

			var coinShineSequence = DOTween.Sequence();
			coinShineSequence
				.Append(coinShine.DOAnchorPosX(60, 1))
				.AppendInterval(1)
				.SetLoops(-1);

			var raySequence = DOTween.Sequence();
			raySequence
				.Append(this.rayRect.DORotate(new Vector3(0, 0, -360), 4, RotateMode.FastBeyond360).SetEase(Ease.Linear))
				.SetLoops(-1);

			var starSequence = DOTween.Sequence();

			// Star i grows at i*0.1 s and shrinks 0.5 s later. With five stars the last shrink
			// ends at 0.4+0.5+0.3 = 1.2 s, and a 1.2 s pause comes before each repeat.
			for (var i = 0; i < this.stars.Length; i++)
			{
				starSequence.Insert(i * 0.1f, this.stars[i].DOScale(1, 0.3f));
				starSequence.Insert(i * 0.1f + 0.5f, this.stars[i].DOScale(0, 0.3f));
			}

			starSequence
				.AppendInterval(1.2f)
				.SetLoops(-1);

			var textTween = DOTween.To(this.GetJackpotValue, this.SetJackpotValue, this.winAmount, 5).SetEase(Ease.Linear);
			var timer = 0f;
			while (!this.canClose)
			{
				timer += Time.deltaTime;

				if (timer > 7)
				{
					this.canClose = true;
				}
				
				yield return null;
			}

			// The loops are infinite (SetLoops(-1)) and would keep running after the panel hides,
			// so they are killed here. Complete snaps the counter to winAmount if the wait ended
			// before the 5 s count finished.
			starSequence.Kill();
			titleShineSequence.Kill();
			raySequence.Kill();
			coinShineSequence.Kill();
			textTween.Complete();
			coinFly.SetActive(false);
		}

		private int GetJackpotValue()
		{
			return this.lastJackpotPrizeValue;
		}

		private void SetJackpotValue(int value)
		{
			this.lastJackpotPrizeValue = value;
			this.winText.text = TextFormatUtils.FormatNumber(value);
		}
	}
}
