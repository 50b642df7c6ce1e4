/*
 * Plays the large-win celebration on the last spin of a result, counting winText up to the
 * ClearWinAmount read from the shared slot state. SpinItemTask waits, mutes background audio and
 * starts the win sound, then nests ShowSequence, MainCoroutine and HideSequence in OkTaskVoid
 * calls. SetStartState and SetMiddleState prepare the widgets for each stage. MainCoroutine waits
 * on canClose, which OnPointerDown or a 12 s timeout sets, and SetHideState turns the object off
 * and restores background volume.
 */
namespace Slotmachine.UI
{
#region Using Directives

using System.Collections;
using System.Threading.Tasks;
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

	public class MegaBigWinSlotAnimation : SlotBaseAnimation
	{
		private SlotUIManager slotUIManager;

		[SerializeField]
		private Text winText;
		[SerializeField]
		private RectTransform rectTransform;
		[SerializeField]
		private RectTransform coinRotateRect;
		[SerializeField]
		private RectTransform titleShineRect;
		[SerializeField]
		private RectTransform rayRect;
		[SerializeField]
		private RectTransform closeRect;

		[SerializeField]
		private ImageAnimation coinRotateImageAnimation;
		[SerializeField]
		private Image coinRotateImage;
		[SerializeField]
		private GameObject[] coinsFly;
		[SerializeField]
		private RectTransform[] stars;

		private bool canClose;

		public override void Init(SlotUIManager slotUIManager)
		{
			this.slotUIManager = slotUIManager;
		}

		public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
		{
			// Only the final spin triggers the animation; with three spins only index 2 passes,
			// and earlier ones get an already completed task.
			var isLast = spinIndex == spinResult.Spins.Count - 1;
			if (!isLast)
			{
				return Task.FromResult<object>(null);
			}

			return TaskHelpersThen.OkTaskVoid(
					TaskBuilder.DelayTask(1.5f),
					() =>
					{
						var clip = AudioManagerSimple.Instance.GetCMSClip("mega_win");
						// The amount is read after the 1.5 s delay, so it is whatever
						// ClearWinAmount holds when the delay ends.
						var win_amount = this.slotUIManager.SlotmahineState.ClearWinAmount;
						// Background volume drops to 0 here and returns to 1 only in SetHideState,
						// so the two calls must stay paired.
						LSingleton<AudioGlobalManager>.Instance.SetLocalVolumeValue(AudioType.Background, 0);
						AudioGlobalManager.GetAudioInstance("slotmachine.mega_win").Play(clip, AudioType.Effect);
						return TaskHelpersThen.OkTaskVoid(
							TaskBuilder.DelayTask(0.1f),
							() => TaskHelpersThen.OkTaskVoid(
								TaskHelpersThen.OkTaskVoid(TaskBuilder.Tween2Task(ShowSequence()), () => TaskBuilder.Enumerator2Task(MainCoroutine(win_amount))),
								() => TaskBuilder.Tween2Task(HideSequence())));

					});
		}

        private void SetStartState()
		{
			this.gameObject.SetActive(true);

			this.winText.gameObject.SetActive(false);
			this.rectTransform.localScale = Vector3.zero;
			this.coinRotateRect.localScale = Vector3.zero;
			this.closeRect.localScale = Vector3.zero;
			var coinColor = this.coinRotateImage.color;
			coinColor.a = 0;
			this.coinRotateImage.color = coinColor;

			// The fly-in coins are switched off here because MainCoroutine turns them on and never
			// turns them off.
			foreach (var coin in this.coinsFly)
			{
				coin.SetActive(false);
			}

			this.coinRotateImageAnimation.enabled = false;

			foreach (var star in this.stars)
			{
				star.localScale = Vector3.zero;
			}

			this.titleShineRect.anchoredPosition = new Vector2(-280, 0);

			this.canClose = false;

			this.winText.gameObject.SetActive(false);
			this.rayRect.localScale = Vector2.zero;
		}

		private void SetMiddleState()
		{
			this.winText.gameObject.SetActive(true);
			this.coinRotateImageAnimation.enabled = true;
			this.canClose = false;

			this.winText.color = Color.white;
			this.winText.gameObject.SetActive(true);
			// The count-up tween in MainCoroutine parses this text as its start value, so it must
			// be a plain integer string when the tween starts.
			this.winText.text = "0";
		}

		private void SetHideState()
		{
			this.gameObject.SetActive(false);
			AudioGlobalManager.GetAudioInstance("slotmachine.mega_win").Stop();
			LSingleton<AudioGlobalManager>.Instance.SetLocalVolumeValue(AudioType.Background, 1);
		}

		private Sequence ShowSequence()
		{
			var sequence = DOTween.Sequence();

			sequence.AppendCallback(() =>
			{
				this.SetStartState();
			});

			sequence
				.Insert(0.3f, this.coinRotateRect.DOScale(1, 0.3f).SetEase(Ease.OutBack))
				.Insert(0.1f, this.rayRect.DOScale(1, 0.5f))
				.Insert(0.3f, this.coinRotateImage.DOFade(1f, 0.3f))
				.Insert(0.1f, this.rectTransform.DOScale(1, 0.5f).SetEase(Ease.OutBack))
				.Insert(0.1f, this.closeRect.DOScale(1, 0.5f).SetEase(Ease.OutBack));

			return sequence;
		}

		private Sequence HideSequence()
		{
			var sequence = DOTween.Sequence();
			sequence
				.Insert(0.2f, this.rectTransform.DOScale(0, 0.2f))
				.Insert(0.2f, this.coinRotateRect.DOScale(0, 0.2f))
				.Insert(0.2f, this.coinRotateImage.DOFade(0f, 0.2f))
				.Insert(0.2f, this.closeRect.DOScale(0, 0.2f))
				.Insert(0.2f,  this.winText.DOFade(0f, 0.2f))
				.Insert(0.2f, this.rayRect.DOScale(0f, 0.2f))
				.AppendCallback(() =>
				{
					this.SetHideState();
				});

			return sequence;
		}

		private IEnumerator MainCoroutine(int winAmount)
		{
			this.SetMiddleState();

			// The count runs for 9 s, shorter than the 12 s timeout, so without a tap it finishes
			// before the panel closes.
			var textTween = DOTween.To(() => int.Parse(this.winText.text), (x) => { this.winText.text = TextFormatUtils.FormatNumber(x); }, winAmount, 9f);

			var showCoinsSequence = DOTween.Sequence();
			// Each coin turns on 0.2 s after the previous one, so four coins finish at 0.8 s. This
			// sequence does not loop and is not killed below.
			foreach (var coin in this.coinsFly)
			{
				showCoinsSequence.AppendInterval(0.2f);
				showCoinsSequence.AppendCallback(() => { coin.gameObject.SetActive(true); });
			}

			var titleShineSequence = DOTween.Sequence();
			titleShineSequence.Append(titleShineRect.DOAnchorPosX(280, 1)).AppendInterval(1.5f).SetLoops(-1);

			var starSequence = DOTween.Sequence();
			for (var i = 0; i < this.stars.Length; i++)
			{
				starSequence.Insert(i * 0.1f, this.stars[i].DOScale(1, 0.3f));
				starSequence.Insert(i * 0.1f + 0.5f, this.stars[i].DOScale(0, 0.3f));
			}
			var raySequence = DOTween.Sequence()
				.Append(this.rayRect
					.DORotate(new Vector3(0, 0, -360), 4, RotateMode.FastBeyond360).SetEase(Ease.Linear))
				.SetLoops(-1);

			starSequence.AppendInterval(1.2f).SetLoops(-1);

			var timer = 0f;
			while (!this.canClose)
			{
				timer += Time.deltaTime;

				if (timer > 12)
				{
					this.canClose = true;
				}

				yield return null;
			}

			// Kill(true) has each looping sequence complete before it is killed. Complete jumps
			// the counter to winAmount if the tap came early.
			starSequence.Kill(true);
			titleShineSequence.Kill(true);
			raySequence.Kill(true);
			textTween.Complete();
		}

		private void OnDestroy()
		{
			// The sound stop is skipped while the audio singleton reports that the application is
			// quitting.
			if (!LSingleton<AudioGlobalManager>.IsQuitting)
			{
				AudioGlobalManager.GetAudioInstance("slotmachine.mega_win").Stop();
			}
		}

		/// <summary>
		/// Setting canClose ends the MainCoroutine wait loop on its next frame.
		/// </summary>
		public void OnPointerDown()
		{
			this.canClose = true;
		}
	}
}
