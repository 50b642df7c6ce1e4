using System;
using System.Collections;
using System.Threading.Tasks;

using UnityEngine;
using SpicyPixel.Threading.Tasks;
using DG.Tweening;
using System.Collections.Generic;

namespace TalreBex
{
	public static class TaskBuilder
	{
		public static Task DelayTask(float delay)
		{
			return UnityThread.Factory.StartNew(DelayCoroutine(delay));
		}

		public static IEnumerator DelayCoroutine(float delay)
		{
			yield return new WaitForSeconds(delay);
		}

		public static IEnumerator Tween2Enumerator(Tween sequence)
		{
			yield return sequence.WaitForCompletion();
		}

		public static Task Tween2Task(Tween sequence)
		{
			return UnityThread.Factory.StartNew(Tween2Enumerator(sequence));
		}
		/// <summary>
		/// Convert IEnumerator to Task
		/// Because of method Enumerator2Task use UnityThread
		/// It's impossible to use this method in not Unity's main thread
		/// </summary>
		/// <param name="enumerator"> </param>
		/// <returns> new Task </returns>
		public static Task Enumerator2Task(IEnumerator enumerator)
		{
			return UnityThread.Factory.StartNew(enumerator);
		}

		public static Tween Enumerator2Tween(IEnumerator enumerator)
		{
			return Task2Tween(UnityThread.Factory.StartNew(enumerator));
		}

		public static readonly Task Ready = Task.FromResult<object>(null);

        public static Tween Task2Tween(Task task)
        {
            // Endless zero-length loop keeps the tween alive until the task ends.
            var tween = DOTween.To(() => { return 1;}, (i) => { }, 0, 0).SetLoops(-1);

            // Kill(true) completes the tween on finish, whether the task succeeded, faulted or was
            // cancelled.
            UnityThread.Factory.ContinueWhenAll(new[] { task }, (t) => {
                tween.Kill(true);
            });

            return tween;
        }
		/// <summary>
		/// Since task is not a UnityThread object it is safe to convert it to IEnumerator
		/// </summary>
		/// <param name="task">Completed task</param>
		/// <returns>IEnumerator</returns>
		public static IEnumerator Task2Enumerator(Task task)
		{
			// Polls once per frame; a faulted or cancelled task also ends the loop without
			// rethrowing.
			while (!task.IsCompleted)
			{
				yield return null;
			}
		}
   	}
}
