/*
 * Plays a looping SWF animation from bucket storage on this GameObject. SetAnimation records the
 * label and starts a coroutine that fetches the animation bytes and waits for the SWF cache to
 * register them under the data's Key. Only then does it add and start a player, because the player
 * looks up its data in the cache by that key.
 */
using System.Collections;
using TalreBex.UI;
using SWF = UnitySWF.SWF;
using UnityEngine;

namespace TalreBex.BucketStorageUI
{
	public class BucketAnimationSwf : MonoBehaviour
	{
		public string AnimationName;
		public string BucketName;

		private SWF.AnimationPlayer player;
		private string key;
		private string label;

		public void SetAnimation(string lb = null)
		{
			label = lb;
			StartCoroutine(PrepareData());
		}

		private IEnumerator PrepareData()
		{
			var animationData = BucketStorageManager.Instance.GetAnimation(AnimationName, BucketName);
			key = animationData.Key;

			yield return StartCoroutine(SWF.Cache.Instance.AddSWFDataAsync(animationData.Raw, key));
			CreateAnimation();
		}

		private void CreateAnimation()
		{
			player = gameObject.AddComponent<SWF.AnimationPlayer>();
			gameObject.AddComponent<MeshRendererToCanvasRenderer>();
			player.SetData(key, label);
			player.IsLooped = true;
			player.Play();
		}
	}
}
