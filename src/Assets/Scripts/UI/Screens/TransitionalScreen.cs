/*
 * Displays a progress bar that follows an IProgress source and exposes a task that ends when the
 * bar is visually full. Showing stops background music and unloads unused assets.
 * SetDownloadProgress creates the task that CompleteAndWaitEnd returns.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Screens
{
	public class TransitionalScreen : BaseScreen
	{
		#region Properties
		private IProgress downloadProgress;

		[SerializeField] 
		private Slider progressBar;

		private const float Speed = 0.75f;

		private Task downloadingTask;

		private Tweener tweener;

		#endregion
		#region Showing
		protected override void OnShowing()
		{
			base.OnShowing();
			if(SoundManger.Instance != null)
				SoundManger.Instance.StopSoundBackgroundMusic();
			Resources.UnloadUnusedAssets();
		}

		#endregion
		/// <summary>
		/// Unhooks any earlier source, then resets the bar and the waiting task. It shows the new
		/// source's current value at once and then follows its Changed events, so progress must not
		/// be null.
		/// </summary>
		public void SetDownloadProgress(IProgress progress)
		{
			if (downloadProgress != null)
			{
				downloadProgress.Changed -= this.Progress_Changed;
				downloadProgress = null;
			}

			this.downloadProgress = progress;
			ResetAnimation();
            Progress_Changed(downloadProgress);
			downloadProgress.Changed += this.Progress_Changed;
		}

        public Task CompleteAndWaitEnd(bool waitAnimationEnd = true)
        {
            // Returns the task that ends when the bar visibly reaches 1, or an already finished
            // task when the caller does not wait.
            this.AnimateMoveTo(1);
            return waitAnimationEnd ? downloadingTask : TaskBuilder.Ready;
        }

		private void Progress_Changed(IProgress progress)
		{
			AnimateMoveTo(ProgressHelper.GetProgress(progress));
		}

		#region Progress Bar Animation
		private void ResetAnimation()
		{
			if (tweener != null)
				tweener.Complete();
			
			this.progressBar.value = 0;
			this.progressBar.minValue = 0;
			this.progressBar.maxValue = 1;
			// The coroutine polls once per frame and finishes only when the slider value reaches
			// 1.
			downloadingTask = TaskBuilder.Enumerator2Task(WaitEndCoroutine());
		}

		private void AnimateMoveTo(float value)
		{
			if (tweener != null)
				tweener.Complete();

			 // The tween is speed-based, so 0.75 is units per second: a move from 0 to 1 takes
			 // about 1.33 s. Completing the previous tween first snaps the bar to its last target
			 // before the new move starts.
			 this.tweener = progressBar.DOValue(value, Speed).SetSpeedBased().SetEase(Ease.Linear);
		}

		private IEnumerator WaitEndCoroutine()
		{
            while (this.progressBar.value < 1)
			{
				yield return 1;
			}
            yield return 0;
		}

		#endregion
	} 
}
